/*
 * Records one value change made in a registration table cell: its old and new value, where it
 * happened, and whether it has been sent.
 */
using DormeTo.Coletor.Helpers;
using SQLite;

namespace DormeTo.Coletor.Model
{
    [Table("readlogs")]
    [Preserve(AllMembers = true)]
    public class ReadLog : Base
    {
        public ReadLog()
        {
            // Every new instance gets its own identifier at construction, before any insert.
            this.Identifier = Util.GetIdentifier();
        }

        public string CollectionIdentifier { get; set; }

        public string TableIdentifier { get; set; }

        /// <summary>
        /// Ignore keeps the column identifier out of the readlogs table. Only Header locates the
        /// column when the row is stored.
        /// </summary>
        [Ignore]
        public string ColumnIdentifier { get; set; }

        public int RowIndex { get; set; }

        public string Header { get; set; }

        public string Code { get; set; }

        public int RevisionNumber { get; set; }

        public int Sequence { get; set; }

        public string TableName { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }

        public bool Sended { get; set; }

        /// <summary>
        /// RowIndex is zero-based, so it is shown plus one. RevisionNumber is padded to two digits.
        /// For example, revision 3, sequence 5 and row 0 give ".03: 5 - … (linha 1, …".
        /// </summary>
        public string Description => $"{this.Code}.{this.RevisionNumber:00}: {this.Sequence} - {this.TableName} (linha {this.RowIndex + 1}, coluna {this.Header})";
    }
}
