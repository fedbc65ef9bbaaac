/*
 * Holds a menu entry's title, icon source and target type.
 */
using System;

namespace DormeTo.Coletor.Helpers
{
    public class MasterPageItem
    {
        public string Title { get; set; }

        public string IconSource { get; set; }

        public Type TargetType { get; set; }
    }
}
