/*
 * Gives the partial Conversions class a settable, initially null list of Measurement values.
 */
using System.Collections.Generic;

namespace DormeTo.Coletor.Helpers
{
    public partial class Conversions
    {
        public List<Measurement> Measurements { get; set; }
    }
}
