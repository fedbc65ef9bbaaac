/*
 * SQLite row holding a Min–Max range tied to a question and a data collection. Validate is kept in
 * memory only.
 */
using System.Globalization;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace DormeTo.Coletor.Model
{
    public class RangeAnswers
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public long QuestionCode { get; set; }
        public long QuestionId { get; set; }
        public long DataCollectionCode { get; set; }

        [JsonIgnore]
        public string RangeFormated
        {
            get { 
                // Always uses a comma decimal separator and three decimals, whatever the device
                // culture; Min 1.5 and Max 2 show as "Min: 1,500 | Max: 2,000".
                var _format = new NumberFormatInfo { NumberDecimalSeparator = "," };
                return $"Min: {Min.ToString("0.000", _format)} | Max: {Max.ToString("0.000", _format)}";
            }
        }

        [Ignore]
        public bool Validate { get; set; }
    }

}
