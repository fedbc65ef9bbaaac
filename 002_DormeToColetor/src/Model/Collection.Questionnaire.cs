/*
 * Adds to Collection its server codes, the questionnaire's questions and answers, and the
 * concluded and canceled flags. Properties marked [Ignore] live only in memory and SQLite-net does
 * not store them; the others are columns of the collection's table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace DormeTo.Coletor.Model
{
    public partial class Collection
    {
        public long Id { get; set; }
        public long CodeInstrument { get; set; }
        public DateTime DataLong { get; set; }

        /// <summary>
        /// Built anew on each read from Questions: the divergent answers of every question, in
        /// question order. An empty Questions list gives an empty list.
        /// </summary>
        public List<Answer> Divergence
        {
            get
            {
                return Questions
                       .SelectMany(x => x.Answers.Where(a => a.IsDivergent)).ToList();
            }
        }

        public bool IsConcluded { get; set; } = false;
        public bool IsCanceled { get; set; } = false;
        [Ignore]
        public List<ChooseAnswer> ChooseAnswer { get; set; }
        [Ignore]
        public List<MultChooseAnswer> MultChooseAnswer { get; set; }
        [Ignore]
        public List<RangeAnswers> RangeAnswers { get; set; }
        [Ignore]
        public List<Question> Questions { get; set; } = new List<Question>();
        [Ignore]
        public List<Question> AllQuestions { get; set; }
        [Ignore]
        public Attachment Attachment { get; set; }

        [Ignore]
        public bool HasError { get; set; }

        [Ignore]
        public DateTime StartCollectionTime { get; set; }

        /// <summary>
        /// Holds the time the object was created; a row read from the database replaces it with the
        /// stored value.
        /// </summary>
        public DateTime EndDate { get; set; } = DateTime.Now;

        [Ignore]
        public LoadCollection LoadCollection { get; set; }
        
        public string Shift { get; set; }
        
        public long SignatureType { get; set; }
    }
}
