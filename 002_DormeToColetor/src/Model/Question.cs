/*
 * SQLite row for a question, holding codes for its type, response type and equipment type. Its
 * answer list, Tag and search title are kept in memory only.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace DormeTo.Coletor.Model
{
    public class Question
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long Code { get; set; }
        public long Type { get; set; }
        public string Description { get; set; }
        [Ignore]
        public object Tag { get; set; }

        [Ignore]
        public List<Answer> Answers { get; set; }

        private string _topAnswer;
        public long ResponseTypeCode { get; set; }
        public long EquipmentTypeCode { get; set; }
        public bool IsController { get; set; }
        public bool IsOperand { get; set; }
        /// <summary>
        /// An unset or empty value reads back as "SIM", and any other value passes through
        /// unchanged, so the getter never returns null or empty.
        /// </summary>
        public string TopAnswer
        {
            get
            {
                return string.IsNullOrEmpty(_topAnswer) ? "SIM" : _topAnswer;
            }
            set
            {
                _topAnswer = value;
            }
        }

        public string TitleText { get; set; }

        [Ignore]
        public string TitleSearchAnswer { get; set; }
    }

}
