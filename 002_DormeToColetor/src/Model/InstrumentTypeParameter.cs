/*
 * Maps the configurable parameters of an instrument type to instrument_types_parameters. Each one
 * has a field type, a solicitation mode, optional typed defaults and an optional customer
 * restriction. GetParameters returns the parameters that apply to one type and customer.
 */
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table("instrument_types_parameters")]
    [Preserve(AllMembers = true)]
    public class InstrumentTypeParameter : Base
    {
        public string InstrumentTypeIdentifier { get; set; }
		[Ignore]
        public InstrumentType InstrumentType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Sequence { get; set; }
        public EFieldType ParameterType { get; set; }
        public EParameterSolicitation Solicitation { get; set; }
		public decimal? DefaultNumeric { get; set; }
		public string DefaultText { get; set; }
		public DateTime? DefaultDate { get; set; }
		public string Items { get; set; }
        public decimal? DefaultAngle { get; set; }
		public string CustomerIdentifier { get; set; }
		
		public static List<InstrumentTypeParameter> GetParameters(SQLiteConnection conn, string instrumentType, string customerIdentifier)
        {
            // A null CustomerIdentifier makes the parameter apply to every customer. Otherwise the
            // customer matches by a substring test, so the stored value can hold several
            // identifiers. Removed rows are skipped, and results are ordered by Sequence.
            return conn.Table<InstrumentTypeParameter>().Where(p => !p.Removed && p.InstrumentTypeIdentifier == instrumentType && (p.CustomerIdentifier == null || p.CustomerIdentifier.Contains(customerIdentifier))).OrderBy(p => p.Sequence).ToList();
        }		
    }
}
