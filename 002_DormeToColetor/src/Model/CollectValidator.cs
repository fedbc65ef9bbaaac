/*
 * Plain data holder that pairs a collection with instrument and customer identifiers, with no
 * behavior or table mapping.
 */
namespace DormeTo.Coletor.Model
{
    public class CollectValidator
    {
        public string Collection { get; set; }
        public string InstrumentCode { get; set; }
        public string InstrumentIdentifier { get; set; }
        public string CustomerIdentifier { get; set; }
    }
}
