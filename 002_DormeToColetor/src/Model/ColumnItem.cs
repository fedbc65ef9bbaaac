using DormeTo.Coletor.Enums;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// One cell of a collection table as the values list shows it (built by CalRegRow.ColumnItems).
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ColumnItem
    {
        public EColumnType Type { get; set; }
        public string ReferenceId { get; set; }
        public string Reference { get; set; }
        public int ColumnIndex { get; set; }
        public int RowIndex { get; set; }
        public string Title { get; set; }
        public string ColummType { get; set; }
        public string Value { get; set; }
        public string StandardCountText { get; set; }
        public string StandardImage { get; set; }
        public bool IsFirst { get; set; }
        public bool IsLast { get; set; }
    }
}
