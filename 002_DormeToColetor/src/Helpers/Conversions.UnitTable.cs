/*
 * Supplies the data half of Conversions: the constructor fills Measurements, which GetMeasurement
 * searches and Convert, HasConversion and GetRelation then read. Every unit belongs to one EArea,
 * and every unit in an area gets a full Relations row keyed by each target Id, so a conversion is
 * a single lookup and multiplication rather than a chain through a base unit. Most entries are
 * decimal factors. Temperature rows hold formula strings, and the °C, mV and Ω rows hold
 * dictionaries keyed by sensor type for cross-area conversions. No row is computed from another,
 * so related rows are kept in step by hand.
 */
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Helpers
{
    public partial class Conversions
    {
        /// <summary>
        /// Builds the whole unit table once per instance and publishes it through Measurements at
        /// the end. Each Measurement is added first and gets its Relations afterwards, because
        /// every Relations block looks its unit up by Id in the list built so far.
        /// </summary>
        public Conversions()
        {
            // Ids are grouped by area in blocks: pressure 1–16, mass 50–56, distance 100–108,
            // temperature 150–152, force 200–210, current 250–254, voltage 300–304, resistance
            // 350–355, time 400–406, frequency 450–455, capacitance 500–502, power 600–603, volume
            // 700–703, torque 800–810, flow rate 900–924. Relations keys point at these Ids, so an
            // Id must never change once it is used as a key.
            var measures = new List<Measurement>();

            // The constructor arguments are Id, area, display name, a symbol array and an optional
            // alias array. The alias array may be null when a unit has no extra spellings.
            measures.Add(
                new Measurement(1, EArea.Pressure, "Pascal", new string[] { "Pa" }, null)
            );
            // The alias "Kilopascal" lets the spelling with "Kilo" find Id 2 in the exact pass,
            // since the display name uses "Quilo". The same pairing recurs for kN, km, kHz, kV and
            // other entries further down.
            measures.Add(
                new Measurement(2, EArea.Pressure, "Quilopascal", new string[] { "kPa" }, new string[] { "Kilopascal" })
            );
            // Case matters in the symbols here: "MPa" is mega and "mPa" would be milli. The same
            // holds for "MA"/"mA", "MV"/"mV" and "MΩ"/"mΩ" further down.
            measures.Add(
                new Measurement(3, EArea.Pressure, "Megapascal", new string[] { "MPa" }, null)
            );
            // "Torr" shares this entry with "mmHg", so both spellings resolve to the same Id 4.
            measures.Add(
                new Measurement(4, EArea.Pressure, "Milímetro de mercúrio", new string[] { "mmHg", "Torr" }, null)
            );
            // Only "cmHg" is a symbol here, so "CMHG" or "cmhg" reaches Id 5 only through the
            // case-insensitive second pass of GetMeasurement.
            measures.Add(
                new Measurement(5, EArea.Pressure, "Centímetro de mercúrio", new string[] { "cmHg" }, null)
            );
            // "lb/in²" and "lb/pol²" are listed as symbols here, while their ASCII and "lbf"
            // spellings are only aliases.
            measures.Add(
                new Measurement(6, EArea.Pressure, "Libra por polegada quadrada", new string[] { "psi", "lb/in²", "lb/pol²" }, new string[] { "lb/in", "lbf/in", "lb/pol", "lbf/pol", "lb/in2", "lbf/in2", "lb/pol2", "lbf/pol2", "lbf/in²", "lbf/pol²" })
            );
            // Aliases such as "kg/cm2" contain the mass symbol "kg", but they are compared as
            // whole strings. They match this pressure unit only as complete text, and a lookup for
            // "kg" alone still finds the mass entry Id 53.
            measures.Add(
                new Measurement(7, EArea.Pressure, "Quilogramaforça por centímetro quadrado", new string[] { "kgf/cm²" }, new string[] { "kgf/cm2", "kg/cm", "kg/cm2", "kg/cm²", "Kilogramaforça por centímetro quadrado" })
            );
            // The name "Bar" and the symbol "bar" both hit in the exact pass. "mbar" does not
            // match here, because comparisons are whole-string; it reaches Id 9 through the
            // case-insensitive match on "mBar".
            measures.Add(
                new Measurement(8, EArea.Pressure, "Bar", new string[] { "bar" }, null)
            );
            // Hectopascal and millibar are the same quantity, so one entry carries both symbols
            // instead of two Ids with a factor of 1 between them.
            measures.Add(
                new Measurement(9, EArea.Pressure, "Hectopascal, Milibar", new string[] { "mBar", "hPa" }, new string[] { "Milibar", "Hectopascal" })
            );
            // "cmca" and its dotted forms are the Portuguese way of writing centimetres of water
            // column. They map to the same Id as "cmH2O".
            measures.Add(
                new Measurement(10, EArea.Pressure, "Centímetro de água", new string[] { "cmH2O", "cmca" }, new string[] { "cmc.a.", "cmc.a" })
            );
            // "mmca", "cmca" (Id 10) and "mca" (Id 15) are distinct whole strings, so the shorter
            // one is never taken for a prefix of the longer.
            measures.Add(
                new Measurement(11, EArea.Pressure, "Milímetro de água", new string[] { "mmH2O", "mmca" }, new string[] { "mmc.a.", "mmc.a" })
            );
            // A single symbol with no aliases; "ATM" or "Atm" resolve in the second pass.
            measures.Add(
                new Measurement(12, EArea.Pressure, "Atmosfera", new string[] { "atm" }, null)
            );
            // "polHg" is a second symbol for the same Id 13. "pol" on its own is the inch symbol
            // of Id 105, which is a separate whole string.
            measures.Add(
                new Measurement(13, EArea.Pressure, "Polegada de mercúrio", new string[] { "inHg", "polHg" }, null)
            );
            // Like Id 13, this entry has a "pol" form of its symbol, "polH2O", and neither form
            // has an alias.
            measures.Add(
                new Measurement(14, EArea.Pressure, "Polegada de água", new string[] { "inH2O", "polH2O" }, null)
            );
            // The "mca" symbol and its dotted aliases follow the cm and mm water entries, giving
            // three sizes of water column at Ids 10, 11 and 15.
            measures.Add(
                new Measurement(15, EArea.Pressure, "Metro de água", new string[] { "mH2O", "mca" }, new string[] { "mc.a.", "mc.a" })
            );
            // The aliases "g/cm" and "g/cm²" belong to this pressure entry, not to the mass gram
            // Id 52, because only whole strings are compared.
            measures.Add(
                new Measurement(16, EArea.Pressure, "Gramaforça por centímetro quadrado", new string[] { "gf/cm²" }, new string[] { "gf/cm2", "g/cm", "g/cm2", "g/cm²", "Gramaforça por centímetro quadrado" })
            );


            // Relations map a target Id to the multiplier from this unit to that target: result =
            // value × factor. For example, 2500 Pa × 0.001 (key 2) = 2.5 kPa. The entry for the
            // unit's own Id is always 1.
            var p = measures.First(m => m.Id == 1);
            // Values are typed object, so one dictionary can hold decimal factors, formula strings
            // and nested per-sensor dictionaries. A reader has to check the runtime type before
            // using an entry.
            p.Relations = new Dictionary<int, object> {
                { 1, (decimal)1 },
                { 2, (decimal)0.001 },
                { 3, (decimal)0.000001 },
                { 4, (decimal)0.007500637554 },
                { 5, (decimal)0.0007500637554 },
                { 6, (decimal)0.0001450377439 },
                { 7, (decimal)0.0000101971621298 },
                { 8, (decimal)0.00001 },
                { 9, (decimal)0.01 },
                { 10, (decimal)0.0101971621298 },
                { 11, (decimal)0.101971621298 },
                { 12, (decimal)0.0000098692327 },
                { 13, (decimal)0.0002952998888 },
                { 14, (decimal)0.004014742 },
                { 15, (decimal)0.000101971621298 },
                { 16, 0.010197162129779282m },
            };

            // Every kPa factor is the Pa factor × 1000. For example, Pa→psi 0.0001450377439
            // becomes kPa→psi 0.1450377439. Keep the rows in step when correcting a constant.
            var kp = measures.First(m => m.Id == 2);
            // Assigning a new dictionary replaces the empty one the constructor created, so any
            // relation set on this unit before this line would be lost. Example: 100 kPa ×
            // 0.1450377439 (key 6) = 14.50377439 psi, the same figure the bar row gives for 1 bar,
            // since 1 bar = 100 kPa.
            kp.Relations = new Dictionary<int, object> {
                { 1, (decimal)1000 },
                { 2, (decimal)1 },
                { 3, (decimal)0.001 },
                { 4, (decimal)7.500637554 },
                { 5, (decimal)0.7500637554 },
                { 6, (decimal)0.1450377439 },
                { 7, (decimal)0.0101971621298 },
                { 8, (decimal)0.01 },
                { 9, (decimal)10 },
                { 10, (decimal)10.1971621298 },
                { 11, (decimal)101.971621298 },
                { 12, (decimal)0.0098692327 },
                { 13, (decimal)0.2952998888 },
                { 14, (decimal)4.0146307598 },
                { 15, (decimal)0.101971621298 },
                { 16, 10.197162129779281m },
            };

            // 1 MPa = 10 bar = 1000 kPa, so each factor here is the kPa one × 1000.
            var mp = measures.First(m => m.Id == 3);
            // There is no millipascal entry, so a lookup for "mPa" finds nothing in the exact pass
            // and reaches this Id 3 in the case-insensitive pass. Example: 0.6 MPa × 10 (key 8) =
            // 6 bar, and × 10000 (key 9) = 6000 mbar.
            mp.Relations = new Dictionary<int, object> {
                { 1, (decimal)1000000 },
                { 2, (decimal)1000 },
                { 3, (decimal)1 },
                { 4, (decimal)7500.637554 },
                { 5, (decimal)750.0637554 },
                { 6, (decimal)145.0377439 },
                { 7, (decimal)10.1971621298 },
                { 8, (decimal)10 },
                { 9, (decimal)10000 },
                { 10, (decimal)10197.1621298 },
                { 11, (decimal)101971.621298 },
                { 12, (decimal)9.8692327 },
                { 13, (decimal)295.2998888 },
                { 14, (decimal)4014.742 },
                { 15, (decimal)101.971621298 },
                { 16, 10197.162129779283m },
            };

            // Factors in this row are rounded to about 10 decimal places. A round trip through Pa
            // may differ in the last digits. For example, 1 mmHg → Pa → mmHg gives 133.32199208 ×
            // 0.007500637554 ≈ 1.0000000.
            var mmHg = measures.First(m => m.Id == 4);
            // Example: 760 mmHg × 0.0013157858 (key 12) = 0.999997208 atm, while the atm row gives
            // 760.00211972 mmHg for 1 atm, so the two directions are not exact inverses at the
            // sixth decimal.
            mmHg.Relations = new Dictionary<int, object> {
                { 1, (decimal)133.32199208 },
                { 2, (decimal)0.1333219921 },
                { 3, (decimal)0.000133322 },
                { 4, (decimal)1 },
                { 5, (decimal)0.1 },
                { 6, (decimal)0.0193367151 },
                { 7, (decimal)0.0013595057 },
                { 8, (decimal)0.0013332199 },
                { 9, (decimal)1.3332199208 },
                { 10, (decimal)1.3595430149 },
                { 11, (decimal)13.595430149 },
                { 12, (decimal)0.0013157858 },
                { 13, (decimal)0.0393700776 },
                { 14, (decimal)0.5352534011 },
                { 15, (decimal)0.0135954301 },
                { 16, 1.3595101283312852m }
            };

            // cmHg is exactly mmHg × 10, so every factor here is ten times the mmHg row.
            var cmHg = measures.First(m => m.Id == 5);
            // Example: 76 cmHg × 0.013157858 (key 12) = 0.999997208 atm, the same value the mmHg
            // row gives for 760 mmHg.
            cmHg.Relations = new Dictionary<int, object> {
                { 1, (decimal)1333.2199208 },
                { 2, (decimal)1.3332199208 },
                { 3, (decimal)0.0013332199 },
                { 4, (decimal)10 },
                { 5, (decimal)1 },
                { 6, (decimal)0.1933671509 },
                { 7, (decimal)0.0135950568 },
                { 8, (decimal)0.0133321992 },
                { 9, (decimal)13.332199208 },
                { 10, (decimal)13.595430149 },
                { 11, (decimal)135.95430149 },
                { 12, (decimal)0.013157858 },
                { 13, (decimal)0.3937007759 },
                { 14, (decimal)5.3525340111 },
                { 15, (decimal)0.1359543015 },
                { 16, 13.595101283312852m }
            };

            // One psi is 6894.757 Pa. Factors to every other unit are that figure times the Pa
            // row, to the shown precision.
            var psi = measures.First(m => m.Id == 6);
            // Example: 100 psi × 0.06894757 (key 8) = 6.894757 bar, and 100 psi × 0.0703069616
            // (key 7) = 7.03069616 kgf/cm².
            psi.Relations = new Dictionary<int, object> {
                { 1, (decimal)6894.757 },
                { 2, (decimal)6.894757 },
                { 3, (decimal)0.006894757 },
                { 4, (decimal)51.715092007 },
                { 5, (decimal)5.1715092007 },
                { 6, (decimal)1 },
                { 7, (decimal)0.0703069616 },
                { 8, (decimal)0.06894757 },
                { 9, (decimal)68.94757 },
                { 10, (decimal)70.30695497 },
                { 11, (decimal)703.0695497 },
                { 12, (decimal)0.0680459839 },
                { 13, (decimal)2.0360271847 },
                { 14, (decimal)27.680678886 },
                { 15, (decimal)0.703088921 },
                { 16, 70.30695497443061m }
            };

            // kgf/cm² is defined through standard gravity: 98066.5 Pa. This makes the water-column
            // entries exact powers of ten, with 10 m of water and 1000 cm of water per kgf/cm².
            var kgfcm = measures.First(m => m.Id == 7);
            // Example: 2 kgf/cm² × 0.980665 (key 8) = 1.96133 bar. Keys 10, 11, 15 and 16 are
            // exact powers of ten, so 2 kgf/cm² gives exactly 20 mH2O.
            kgfcm.Relations = new Dictionary<int, object> {
                { 1, (decimal)98066.5 },
                { 2, (decimal)98.0665 },
                { 3, (decimal)0.0980665 },
                { 4, (decimal)735.56147006 },
                { 5, (decimal)73.556147006 },
                { 6, (decimal)14.223342578 },
                { 7, (decimal)1 },
                { 8, (decimal)0.980665 },
                { 9, (decimal)980.665 },
                { 10, (decimal)1000 },
                { 11, (decimal)10000 },
                { 12, (decimal)0.9678413401 },
                { 13, (decimal)28.959112145 },
                { 14, (decimal)393.71177857 },
                { 15, (decimal)10 },
                { 16, (decimal)1000 },
            };

            // 1 bar = 100000 Pa exactly, so the SI columns are plain powers of ten.
            var bar = measures.First(m => m.Id == 8);
            // Example: 2.5 bar × 14.50377439 (key 6) = 36.259435975 psi. Key 9 is 1000 because the
            // Id 9 entry stands for both millibar and hectopascal.
            bar.Relations = new Dictionary<int, object> {
                { 1, (decimal)100000 },
                { 2, (decimal)100 },
                { 3, (decimal)0.1 },
                { 4, (decimal)750.0637554 },
                { 5, (decimal)75.00637554 },
                { 6, (decimal)14.50377439 },
                { 7, (decimal)1.01971621298 },
                { 8, (decimal)1 },
                { 9, (decimal)1000 },
                { 10, (decimal)1019.71621298 },
                { 11, (decimal)10197.1621298 },
                { 12, (decimal)0.98692327 },
                { 13, (decimal)29.52998888 },
                { 14, (decimal)401.4742 },
                { 15, (decimal)10.1971621298 },
                { 16, 1019.7162129779282m },
            };

            // This row is the bar row divided by 1000, because 1 mbar = 1 hPa = 100 Pa.
            var mbar = measures.First(m => m.Id == 9);
            // Example: 1013.25 hPa × 0.00098692327 (key 12) = 1.0000000033 atm. A reading reaches
            // this row through either symbol, "mBar" or "hPa", so both give the same results.
            mbar.Relations = new Dictionary<int, object> {
                { 1, (decimal)100 },
                { 2, (decimal)0.1 },
                { 3, (decimal)0.0001 },
                { 4, (decimal)0.7500637554 },
                { 5, (decimal)0.07500637554 },
                { 6, (decimal)0.01450377439 },
                { 7, (decimal)0.00101971621298 },
                { 8, (decimal)0.001 },
                { 9, (decimal)1 },
                { 10, (decimal)1.01971621298 },
                { 11, (decimal)10.1971621298 },
                { 12, (decimal)0.00098692327 },
                { 13, (decimal)0.02952998888 },
                { 14, (decimal)0.4014742 },
                { 15, (decimal)0.0101971621298 },
                { 16, 1.0197162129779282m }
            };

            // Water-column units here use 9.80665 Pa per mm, so cmH2O ↔ gf/cm² comes out at
            // exactly 1.
            var cmh2o = measures.First(m => m.Id == 10);
            // Example: 50 cmH2O × 0.980665 (key 9) = 49.03325 hPa, and 50 × 0.01 (key 15) = 0.5
            // mH2O.
            cmh2o.Relations = new Dictionary<int, object> {
                { 1, (decimal)98.0665 },
                { 2, (decimal)0.0980665 },
                { 3, (decimal)0.0000980665 },
                { 4, (decimal)0.7355412731 },
                { 5, (decimal)0.0735541273 },
                { 6, (decimal)0.014223343 },
                { 7, (decimal)0.001 },
                { 8, (decimal)0.000980665 },
                { 9, (decimal)0.980665 },
                { 10, (decimal)1 },
                { 11, (decimal)10 },
                { 12, (decimal)0.000967841 },
                { 13, (decimal)0.028958317 },
                { 14, (decimal)0.3937009681 },
                { 15, (decimal)0.01 },
                { 16, (decimal)1 },
            };

            // mmH2O is cmH2O ÷ 10 for every entry. For example, key 7: 0.001 → 0.0001.
            var mmh2o = measures.First(m => m.Id == 11);
            // Example: 250 mmH2O × 0.0980665 (key 9) = 24.516625 hPa, and 250 × 0.1 (key 10) = 25
            // cmH2O.
            mmh2o.Relations = new Dictionary<int, object> {
                { 1, (decimal)9.80665 },
                { 2, (decimal)0.00980665 },
                { 3, (decimal)0.00000980665 },
                { 4, (decimal)0.07355412731 },
                { 5, (decimal)0.00735541273 },
                { 6, (decimal)0.0014223343 },
                { 7, (decimal)0.0001 },
                { 8, (decimal)0.0000980665 },
                { 9, (decimal)0.0980665 },
                { 10, (decimal)0.1 },
                { 11, (decimal)1 },
                { 12, (decimal)0.0000967841 },
                { 13, (decimal)0.0028958317 },
                { 14, (decimal)0.03937009681 },
                { 15, (decimal)0.001 },
                { 16, (decimal)0.1 },
            };

            // One atmosphere is stored as 101324.99658 Pa, and the other entries follow from that
            // figure.
            var atm = measures.First(m => m.Id == 12);
            // Example: 2 atm × 1.0132499658 (key 8) = 2.0264999316 bar. Key 4 holds 760.00211972
            // mmHg per atm, not exactly 760.
            atm.Relations = new Dictionary<int, object> {
                { 1, (decimal)101324.99658 },
                { 2, (decimal)101.32499658 },
                { 3, (decimal)0.1013249966 },
                { 4, (decimal)760.00211972 },
                { 5, (decimal)76.000211972 },
                { 6, (decimal)14.695944457 },
                { 7, (decimal)1.0332272022 },
                { 8, (decimal)1.0132499658 },
                { 9, (decimal)1013.2499658 },
                { 10, (decimal)1033.22745 },
                { 11, (decimal)10332.2745 },
                { 12, (decimal)1 },
                { 13, (decimal)29.921342418 },
                { 14, (decimal)406.79371943 },
                { 15, (decimal)10.3322745 },
                { 16, 1033.2274527998857m },
            };

            // The factor to mmHg is 25.400000745, close to the 25.4 mm per inch, because both
            // columns are derived through Pa.
            var inHg = measures.First(m => m.Id == 13);
            // Example: 29.92 inHg × 33.863786981 (key 9) = 1013.20450647 hPa.
            inHg.Relations = new Dictionary<int, object> {
                { 1, (decimal)3386.3786981 },
                { 2, (decimal)3.3863786981 },
                { 3, (decimal)0.0033863786981 },
                { 4, (decimal)25.400000745 },
                { 5, (decimal)2.5400000745 },
                { 6, (decimal)0.4911525777 },
                { 7, (decimal)0.0345314454 },
                { 8, (decimal)0.033863787 },
                { 9, (decimal)33.863786981 },
                { 10, (decimal)34.53155 },
                { 11, (decimal)345.3155 },
                { 12, (decimal)0.0334209604 },
                { 13, (decimal)1 },
                { 14, (decimal)13.595436787 },
                { 15, (decimal)0.3453155 },
                { 16, 34.53155766750113m },
            };

            // inH2O → cmH2O is exactly 2.54, the length ratio, because both are water columns on
            // the same basis.
            var inH2O = measures.First(m => m.Id == 14);
            // Example: 10 inH2O × 2.4908200826 (key 9) = 24.908200826 hPa, and 10 × 25.4 (key 11)
            // = 254 mmH2O.
            inH2O.Relations = new Dictionary<int, object> {
                { 1, (decimal)249.08200826 },
                { 2, (decimal)0.2490820083 },
                { 3, (decimal)0.000249082 },
                { 4, (decimal)1.8682739763 },
                { 5, (decimal)0.1868273976 },
                { 6, (decimal)0.0361262816 },
                { 7, (decimal)0.0025399291 },
                { 8, (decimal)0.0024908201 },
                { 9, (decimal)2.4908200826 },
                { 10, (decimal)2.54 },
                { 11, (decimal)25.4 },
                { 12, (decimal)0.0024582484 },
                { 13, (decimal)0.0735540914 },
                { 14, (decimal)1 },
                { 15, (decimal)0.0254 },
                { 16, (decimal)2.54 },
            };

            // Id 15 is metres of water. It is 100 cmH2O and 1000 mmH2O, and equal to 0.1 kgf/cm².
            var mh2o = measures.First(m => m.Id == 15);
            // Example: 10 mH2O × 0.0980665 (key 8) = 0.980665 bar, which is exactly 1 kgf/cm²
            // through key 7 (10 × 0.1).
            mh2o.Relations = new Dictionary<int, object> {
                { 1, (decimal)9806.65 },
                { 2, (decimal)9.80665 },
                { 3, (decimal)0.00980665 },
                { 4, (decimal)73.556127270818 },
                { 5, (decimal)7.3556127270818 },
                { 6, (decimal)1.42233439119 },
                { 7, (decimal)0.1 },
                { 8, (decimal)0.0980665 },
                { 9, (decimal)98.0665 },
                { 10, (decimal)100 },
                { 11, (decimal)1000 },
                { 12, (decimal)0.0967841105 },
                { 13, (decimal)2.89590265498 },
                { 14, (decimal)39.37007874 },
                { 15, (decimal)1 },
                { 16, (decimal)100 },
            };

            // This is the row for Id 16 (gf/cm²). It equals cmH2O on every SI and water column and
            // is one thousandth of kgf/cm².
            var gfcm2 = measures.First(m => m.Id == 16);
            // Example: 500 gf/cm² × 0.001 (key 7) = 0.5 kgf/cm², and 500 × 0.980665 (key 9) =
            // 490.3325 hPa. The m-suffixed entries keep about 16 significant digits, while the
            // other entries in this row carry fewer.
            gfcm2.Relations = new Dictionary<int, object> {
                { 1, (decimal)98.0665 },
                { 2, (decimal)0.0980665 },
                { 3, (decimal)0.0000980665 },
                { 4, 0.7355590658433993m },
                { 5, 0.07355590658433991m },
                { 6, 0.014223343911902915m },
                { 7, (decimal)0.001 },
                { 8, (decimal)0.000980665 },
                { 9, (decimal)0.980665 },
                { 10, (decimal)1 },
                { 11, (decimal)10 },
                { 12, 0.0009678411053540588m },
                { 13, 0.028959017998227618m },
                { 14, 0.3937008032072084m },
                { 15, (decimal)0.01 },
                { 16, (decimal)1 },
            };


            //Measurement Mass Inicio

            measures.Add(
                new Measurement(50, EArea.Mass, "Micrograma", new string[] { "µg" }, new string[] { "ug" })
            );
            // A plain metric symbol with no alias. "MG" finds this entry in the case-insensitive
            // pass, since no other unit lowercases to "mg".
            measures.Add(
                new Measurement(51, EArea.Mass, "Miligrama", new string[] { "mg" }, null)
            );
            // The one-letter "g" is the only unit with that text, so "G" reaches it in the second
            // pass.
            measures.Add(
                new Measurement(52, EArea.Mass, "Grama", new string[] { "g" }, null)
            );
            // "Kilograma" sits among the symbols rather than the aliases. The lookup treats both
            // arrays alike, so the difference shows only in ToString, which prints Symbols when
            // they are present.
            measures.Add(
                new Measurement(53, EArea.Mass, "Quilograma", new string[] { "kg", "Kilograma" }, null)
            );
            // Both "ton" and "t" are symbols, so ToString lists both and either one matches in the
            // exact pass.
            measures.Add(
                new Measurement(54, EArea.Mass, "Tonelada", new string[] { "ton", "t" }, null)
            );
            // "lb" matches only as a whole string, so the pressure alias "lb/in" and the force
            // symbol "lbf" never resolve to this mass entry.
            measures.Add(
                new Measurement(55, EArea.Mass, "Libra", new string[] { "lb" }, null)
            );
            // Likewise, the force symbol "ozf" (Id 209) is a different whole string and never
            // lands here.
            measures.Add(
                new Measurement(56, EArea.Mass, "Onça", new string[] { "oz" }, null)
            );

            // Mass factors are multipliers from this unit to the target Id, like pressure. For
            // example, 500 µg × 0.001 (key 51) = 0.5 mg.
            var microgram = measures.First(m => m.Id == 50);
            // Example: 1000000 µg × 0.000000002204621 (key 55) = 0.002204621 lb, the same figure
            // the gram row gives for 1 g.
            microgram.Relations = new Dictionary<int, object> {
                { 50, (decimal)1 },
                { 51, (decimal)0.001 },
                { 52, (decimal)0.000001 },
                { 53, (decimal)0.000000001 },
                { 54, (decimal)0.000000000001 },
                { 55, (decimal)0.000000002204621 },
                { 56, (decimal)0.00000003527394 },

            };

            // The pound and ounce factors in this row carry fewer digits than the gram row.
            // Converting via grams and converting directly can disagree in the fifth significant
            // figure.
            var miligram = measures.First(m => m.Id == 51);
            // Example: 250 mg × 0.0000352739 (key 56) = 0.008818475 oz.
            miligram.Relations = new Dictionary<int, object> {
                { 50, (decimal)1000 },
                { 51, (decimal)1 },
                { 52, (decimal)0.001 },
                { 53, (decimal)0.000001 },
                { 54, (decimal)0.000000001 },
                { 55, (decimal)0.0000022046 },
                { 56, (decimal)0.0000352739 },

            };

            // The gram row is the reference the other metric mass rows scale from by powers of
            // ten.
            var gram = measures.First(m => m.Id == 52);
            // Example: 100 g × 0.03527394 (key 56) = 3.527394 oz.
            gram.Relations = new Dictionary<int, object> {
                { 50, (decimal)1000000 },
                { 51, (decimal)1000 },
                { 52, (decimal)1 },
                { 53, (decimal)0.001 },
                { 54, (decimal)0.000001 },
                { 55, (decimal)0.002204621 },
                { 56, (decimal)0.03527394 },

            };

            // 1 kg → 2.204621 lb and 35.27394 oz. The imperial factors in the other metric rows
            // are these scaled by powers of ten.
            var kg = measures.First(m => m.Id == 53);
            // Example: 2.5 kg × 2.204621 (key 55) = 5.5115525 lb.
            kg.Relations = new Dictionary<int, object> {
                { 50, (decimal)1000000000 },
                { 51, (decimal)1000000 },
                { 52, (decimal)1000 },
                { 53, (decimal)1 },
                { 54, (decimal)0.001 },
                { 55, (decimal)2.204621 },
                { 56, (decimal)35.27394 },

            };

            // Id 54 uses the metric tonne (1000 kg), not the short or long ton.
            var ton = measures.First(m => m.Id == 54);
            // Example: 1.5 t × 2204.621 (key 55) = 3306.9315 lb, and 1.5 t × 1000 (key 53) = 1500
            // kg.
            ton.Relations = new Dictionary<int, object> {
                { 50, (decimal)1000000000000 },
                { 51, (decimal)1000000000 },
                { 52, (decimal)1000000 },
                { 53, (decimal)1000 },
                { 54, (decimal)1 },
                { 55, (decimal)2204.621 },
                { 56, (decimal)35273.94 },

            };

            // 1 lb = 453.59270369 g here, and the other lb factors follow from that value.
            var lb = measures.First(m => m.Id == 55);
            // Example: 10 lb × 0.4535927037 (key 53) = 4.535927037 kg, and 10 lb × 16.000001814
            // (key 56) = 160.00001814 oz.
            lb.Relations = new Dictionary<int, object> {
                { 50, (decimal)453592703.69 },
                { 51, (decimal)453592.70369 },
                { 52, (decimal)453.59270369 },
                { 53, (decimal)0.4535927037 },
                { 54, (decimal)0.0004535927 },
                { 55, (decimal)1 },
                { 56, (decimal)16.000001814 },

            };

            // oz → lb is stored as 0.0624999929 rather than 1/16. The lb → oz entry is likewise
            // 16.000001814.
            var oz = measures.First(m => m.Id == 56);
            // Example: 16 oz × 0.0624999929 (key 55) = 0.9999998864 lb, so sixteen ounces fall
            // just short of one pound.
            oz.Relations = new Dictionary<int, object> {
                { 50, (decimal)28349540.766 },
                { 51, (decimal)28349.540766 },
                { 52, (decimal)28.349540766 },
                { 53, (decimal)0.0283495408 },
                { 54, (decimal)0.0000283495 },
                { 55, (decimal)0.0624999929 },
                { 56, (decimal)1 },
            };

            //Measurement Mass Fim

            //Measurement Distance Inicio

            measures.Add(
                new Measurement(100, EArea.Distance, "Micrômetro", new string[] { "µm" }, new string[] { "um" })
            );
            // "mm" is a whole string of its own. The pressure symbols "mmHg" and "mmH2O" begin
            // with it but never match it.
            measures.Add(
                new Measurement(101, EArea.Distance, "Milímetro", new string[] { "mm" }, null)
            );
            // Only the symbol "cm" is given. The volume "cm³" and the flow "cm³/s" family are
            // separate whole strings.
            measures.Add(
                new Measurement(102, EArea.Distance, "Centímetro", new string[] { "cm" }, null)
            );
            // The one-letter "m" belongs to this unit alone, so "M" reaches it in the
            // case-insensitive pass, since no unit has "M" or "m" as another spelling.
            measures.Add(
                new Measurement(103, EArea.Distance, "Metro", new string[] { "m" }, null)
            );
            // The alias "Kilômetro" carries the same accent as the name "Quilômetro", and both
            // match in the exact pass.
            measures.Add(
                new Measurement(104, EArea.Distance, "Quilômetro", new string[] { "km" }, new string[] { "Kilômetro" })
            );
            // "in" and "pol" are both symbols. "pol" also appears inside pressure symbols such as
            // "lb/pol²" and the torque alias "lbf.pol", which are separate whole strings.
            measures.Add(
                new Measurement(105, EArea.Distance, "Polegada", new string[] { "in", "pol" }, null)
            );
            // "pés" is the only alias. The name "Pé" and the symbol "pé" each match exactly, so
            // either capitalization resolves in the first pass.
            measures.Add(
                new Measurement(106, EArea.Distance, "Pé", new string[] { "ft", "pé" }, new string[] { "pés" })
            );
            // A single symbol, "yd", with no aliases.
            measures.Add(
                new Measurement(107, EArea.Distance, "Jarda", new string[] { "yd" }, null)
            );
            // "mi" is a whole string, so it never matches the time symbol "min" or the force
            // symbol "mN".
            measures.Add(
                new Measurement(108, EArea.Distance, "Milha", new string[] { "mi" }, null)
            );

            // Distance factors are multipliers to the target Id. For example, 2500 µm × 0.001 (key
            // 101) = 2.5 mm.
            var um = measures.First(m => m.Id == 100);
            // Example: 1000 µm × 0.0000393701 (key 105) = 0.0393701 in, a shorter figure than the
            // mm row's 0.0393700787.
            um.Relations = new Dictionary<int, object> {
                { 100, (decimal)1 },
                { 101, (decimal)0.001 },
                { 102, (decimal)0.0001 },
                { 103, (decimal)0.000001 },
                { 104, (decimal)0.000000001 },
                { 105, (decimal)0.0000393701 },
                { 106, (decimal)0.0000032808 },
                { 107, (decimal)0.0000010936 },
                { 108, (decimal)0.000000000621371192 },
            };

            // The mm → in factor 0.0393700787 is 1/25.4 rounded. The inch row uses the exact 25.4.
            var mm = measures.First(m => m.Id == 101);
            // Example: 100 mm × 0.0393700787 (key 105) = 3.93700787 in.
            mm.Relations = new Dictionary<int, object> {
                { 100, (decimal)1000 },
                { 101, (decimal)1 },
                { 102, (decimal)0.1 },
                { 103, (decimal)0.001 },
                { 104, (decimal)0.000001 },
                { 105, (decimal)0.0393700787 },
                { 106, (decimal)0.0032808399 },
                { 107, (decimal)0.0010936133 },
                { 108, (decimal)0.0000006213711922 },
            };

            // cm → mile is kept to only 5 significant digits (0.0000062137). Large cm values lose
            // precision on that path.
            var cm = measures.First(m => m.Id == 102);
            // Example: 160934.4 cm is exactly one mile, but × 0.0000062137 (key 108) it gives
            // 0.99999808 mi.
            cm.Relations = new Dictionary<int, object> {
                { 100, (decimal)10000 },
                { 101, (decimal)10 },
                { 102, (decimal)1 },
                { 103, (decimal)0.01 },
                { 104, (decimal)0.00001 },
                { 105, (decimal)0.3937007874 },
                { 106, (decimal)0.032808399 },
                { 107, (decimal)0.010936133 },
                { 108, (decimal)0.0000062137 },
            };

            // Metre factors to imperial units come from 1 in = 0.0254 m. For example, 39.37007874
            // ≈ 1/0.0254.
            var meter = measures.First(m => m.Id == 103);
            // Example: 100 m × 3.280839895 (key 106) = 328.0839895 ft.
            meter.Relations = new Dictionary<int, object> {
                { 100, (decimal)1000000 },
                { 101, (decimal)1000 },
                { 102, (decimal)100 },
                { 103, (decimal)1 },
                { 104, (decimal)0.001 },
                { 105, (decimal)39.37007874 },
                { 106, (decimal)3.280839895 },
                { 107, (decimal)1.0936132983 },
                { 108, (decimal)0.0006213712 },
            };

            // km → mi 0.6213711922 is the inverse of the 1.609344 km mile.
            var km = measures.First(m => m.Id == 104);
            // Example: 5 km × 0.6213711922 (key 108) = 3.106855961 mi.
            km.Relations = new Dictionary<int, object> {
                { 100, (decimal)1000000000 },
                { 101, (decimal)1000000 },
                { 102, (decimal)100000 },
                { 103, (decimal)1000 },
                { 104, (decimal)1 },
                { 105, (decimal)39370.07874 },
                { 106, (decimal)3280.839895 },
                { 107, (decimal)1093.6132983 },
                { 108, (decimal)0.6213711922 },
            };

            // The inch row is exact on the metric side because an inch is 25.4 mm by definition.
            // Fractions toward ft, yd and mi are rounded.
            var inch = measures.First(m => m.Id == 105);
            // Example: 6 in × 0.0833333333 (key 106) = 0.4999999998 ft; the shortfall comes from
            // rounding 1/12 to ten places.
            inch.Relations = new Dictionary<int, object> {
                { 100, (decimal)25400 },
                { 101, (decimal)25.4 },
                { 102, (decimal)2.54 },
                { 103, (decimal)0.0254 },
                { 104, (decimal)0.0000254 },
                { 105, (decimal)1 },
                { 106, (decimal)0.0833333333 },
                { 107, (decimal)0.0277777778 },
                { 108, (decimal)0.0000157828 },
            };

            // 1 ft = 12 in = 0.3048 m exactly. The yard and mile factors here are rounded
            // fractions.
            var ft = measures.First(m => m.Id == 106);
            // Example: 3 ft × 0.3333333333 (key 107) = 0.9999999999 yd.
            ft.Relations = new Dictionary<int, object> {
                { 100, (decimal)304800 },
                { 101, (decimal)304.8 },
                { 102, (decimal)30.48 },
                { 103, (decimal)0.3048 },
                { 104, (decimal)0.0003048 },
                { 105, (decimal)12 },
                { 106, (decimal)1 },
                { 107, (decimal)0.3333333333 },
                { 108, (decimal)0.0001893939 },
            };

            // 1 yd = 3 ft = 36 in = 0.9144 m exactly.
            var yd = measures.First(m => m.Id == 107);
            // Example: 1760 yd × 0.0005681818 (key 108) = 0.999999968 mi, just under the exact
            // mile.
            yd.Relations = new Dictionary<int, object> {
                { 100, (decimal)914400 },
                { 101, (decimal)914.4 },
                { 102, (decimal)91.44 },
                { 103, (decimal)0.9144 },
                { 104, (decimal)0.0009144 },
                { 105, (decimal)36 },
                { 106, (decimal)3 },
                { 107, (decimal)1 },
                { 108, (decimal)0.0005681818 },
            };

            // 1 mi = 5280 ft = 1760 yd = 1609.344 m exactly, so this row has no rounded factors.
            var mi = measures.First(m => m.Id == 108);
            // Example: 2 mi × 1.609344 (key 104) = 3.218688 km, exact in decimal.
            mi.Relations = new Dictionary<int, object> {
                { 100, (decimal)1609344000 },
                { 101, (decimal)1609344 },
                { 102, (decimal)160934.4 },
                { 103, (decimal)1609.344 },
                { 104, (decimal)1.609344 },
                { 105, (decimal)63360 },
                { 106, (decimal)5280 },
                { 107, (decimal)1760 },
                { 108, (decimal)1 },
            };

            //Measurement Distance Fim

            //Measurement Temperature Inicio

            measures.Add(
                new Measurement(150, EArea.Temperature, "Celsius", new string[] { "°C" }, new string[] { "C", "ºC" })
            );

            // "F" as an alias is also a capital single letter. A lookup by symbol has to take the
            // area into account if other units share it.
            measures.Add(
             new Measurement(151, EArea.Temperature, "Fahrenheit", new string[] { "°F" }, new string[] { "F" })
            );

            // Only the bare "K" is listed. A lowercase "k" also reaches this entry in the second
            // pass, since no other unit's name, symbol or alias lowercases to "k".
            measures.Add(
             new Measurement(152, EArea.Temperature, "Kelvin", new string[] { "K" }, null)
            );


            // Temperature entries mix decimal factors with formula strings. A string is an
            // expression that assigns the converted result to rs from the input named value, so it
            // has to be evaluated, not multiplied.
            var cel = measures.First(m => m.Id == 150);
            // Keys 301 (mV) and 352 (Ω) cross into other areas. Their values are dictionaries
            // keyed by sensor type instead of a factor, so the caller must pick a sensor before a
            // result exists.
            cel.Relations = new Dictionary<int, object> {
                { 150, (decimal)1 },
                { 151, "rs = value * (9 / 5) + 32" },
                { 152, "rs = value + 273.15" },
                { 301, new Dictionary<string, object> {
                    { "b", "rs = temptomv(value,'b')" },
                    { "e", "rs = temptomv(value,'e')" },
                    { "j", "rs = temptomv(value,'j')" },
                    { "k", "rs = temptomv(value,'k')" },
                    { "n", "rs = temptomv(value,'n')" },
                    { "r", "rs = temptomv(value,'r')" },
                    { "s", "rs = temptomv(value,'s')" },
                    { "t", "rs = temptomv(value,'t')" },
                } },
                { 352, new Dictionary<string, object> {
                    { "PT-100", "rs = temptoohm(value,100)" },
                } },
            };

            // Fahrenheit has no cross-area entries. A °F reading reaches mV or Ω only by
            // converting to °C first.
            var fah = measures.First(m => m.Id == 151);
            // Example, if 9 / 5 evaluates to 1.8: 212 °F gives (212 − 32) / 1.8 = 100 °C, and 32
            // °F gives (32 + 459.67) / 1.8 = 273.15 K.
            fah.Relations = new Dictionary<int, object> {
                { 150, "rs = (value - 32) / (9 / 5)" },
                { 151, (decimal)1 },
                { 152, "rs = (value + 459.67) / (9 / 5)" },
            };

            // Kelvin has no mV or Ω keys either, so among the temperature units only Celsius
            // readings convert directly to thermocouple or resistance values.
            var kel = measures.First(m => m.Id == 152);
            // Kelvin → Fahrenheit is written as "/ 5 * 9" rather than "* (9 / 5)". The two forms
            // give the same result only if the evaluator does not truncate 9 / 5.
            kel.Relations = new Dictionary<int, object> {
                { 150, "rs = value - 273.15" },
                { 151, "rs = (value - 273.15) / 5 * 9 + 32" },
                { 152, (decimal)1 },
            };

            //Measurement Temperature Fim

            //Measurement Force Inicio

            measures.Add(
                new Measurement(200, EArea.Force, "Milinewton", new string[] { "mN" }, null)
            );
            // The single capital "N" is unique, so a lowercase "n" reaches it only in the
            // case-insensitive pass. The thermocouple key "n" in the °C row is a relation key and
            // is never matched as a unit.
            measures.Add(
                new Measurement(201, EArea.Force, "Newton", new string[] { "N" }, null)
            );
            // The symbol "daN" is also the first part of the torque symbols "daN.m" and "daN.cm",
            // which match only as whole strings.
            measures.Add(
                new Measurement(202, EArea.Force, "Decanewton", new string[] { "daN" }, null)
            );
            // The Adds are not in size order (mN, N, daN, cN). Relations are linked by Id, not by
            // position in the list, so the order does not affect any factor.
            measures.Add(
                new Measurement(203, EArea.Force, "Centinewton", new string[] { "cN" }, null)
            );
            // The alias "Kilonewton" pairs with the name "Quilonewton", the same pattern as kPa
            // and km.
            measures.Add(
                new Measurement(204, EArea.Force, "Quilonewton", new string[] { "kN" }, new string[] { "Kilonewton" })
            );
            // The force "gf" and the pressure "gf/cm²" are different whole strings, so a lookup
            // for one never lands on the other.
            measures.Add(
                new Measurement(205, EArea.Force, "Grama força", new string[] { "gf" }, null)
            );
            // Here the display name uses "Kilo" and the alias "Quilo", the reverse of entries such
            // as Id 204.
            measures.Add(
                new Measurement(206, EArea.Force, "Kilograma força", new string[] { "kgf" }, new string[] { "Quilograma força" })
            );
            // The symbol is "tnf" and the alias "tf"; the mass ton "t" is a separate whole string.
            measures.Add(
                new Measurement(207, EArea.Force, "Tonelada força", new string[] { "tnf" }, new string[] { "tf" })
            );
            // "lbf" also begins the pressure alias "lbf/in" and the torque symbols "lbf.ft" and
            // "lbf.in", each a separate whole string.
            measures.Add(
                new Measurement(208, EArea.Force, "Libra força", new string[] { "lbf" }, null)
            );
            // A single symbol, "ozf", with no aliases.
            measures.Add(
                new Measurement(209, EArea.Force, "Onça força", new string[] { "ozf" }, null)
            );
            measures.Add(
                new Measurement(210, EArea.Force, "Dina", new string[] { "dyn" }, null)
            );

            // Force factors are multipliers to the target Id. For example, 2000 mN × 0.001 (key
            // 201) = 2 N.
            var mN = measures.First(m => m.Id == 200);
            // Example: 5000 mN × 0.0002248089 (key 208) = 1.1240445 lbf.
            mN.Relations = new Dictionary<int, object> {
                { 200, (decimal)1 },
                { 201, (decimal)0.001 },
                { 202, (decimal)0.0001 },
                { 203, (decimal)0.1 },
                { 204, (decimal)0.000001 },
                { 205, (decimal)0.10197162 },
                { 206, (decimal)0.0001019716 },
                { 207, (decimal)0.0000001019716213 },
                { 208, (decimal)0.0002248089 },
                { 209, (decimal)0.0035969431 },
                { 210, (decimal)100 },
            };

            // 1 N = 0.1019716213 kgf, which is 1/9.80665. The gram-force and ton-force columns
            // scale that value by powers of ten.
            var N = measures.First(m => m.Id == 201);
            // Example: 10 N × 0.1019716213 (key 206) = 1.019716213 kgf.
            N.Relations = new Dictionary<int, object> {
                { 200, (decimal)1000 },
                { 201, (decimal)1 },
                { 202, (decimal)0.1 },
                { 203, (decimal)100 },
                { 204, (decimal)0.001 },
                { 205, (decimal)101.9716213 },
                { 206, (decimal)0.1019716213 },
                { 207, (decimal)0.0001019716 },
                { 208, (decimal)0.2248089431 },
                { 209, (decimal)3.5969430896 },
                { 210, (decimal)100000 },
            };

            // 1 daN = 10 N, so this row is the N row × 10 on every column.
            var daN = measures.First(m => m.Id == 202);
            // Example: 50 daN × 1.019716213 (key 206) = 50.98581065 kgf.
            daN.Relations = new Dictionary<int, object> {
                { 200, (decimal)10000 },
                { 201, (decimal)10 },
                { 202, (decimal)1 },
                { 203, (decimal)1000 },
                { 204, (decimal)0.01 },
                { 205, (decimal)1019.71621298 },
                { 206, (decimal)1.019716213 },
                { 207, (decimal)0.001019716213 },
                { 208, (decimal)2.248089431 },
                { 209, (decimal)35.969430896 },
                { 210, (decimal)1000000 },
            };

            // The key 201 entry here reads 0.01, while 203 → 201 is computed by the consumer as
            // value × 0.01.
            var cN = measures.First(m => m.Id == 203);
            // Example: 500 cN × 1.019716213 (key 205) = 509.8581065 gf.
            cN.Relations = new Dictionary<int, object> {
                { 200, (decimal)10 },
                { 201, (decimal)0.01 },
                { 202, (decimal)0.001 },
                { 203, (decimal)1 },
                { 204, (decimal)0.00001 },
                { 205, (decimal)1.019716213 },
                { 206, (decimal)0.001019716213 },
                { 207, (decimal)0.000001019716213 },
                { 208, (decimal)0.002248089431 },
                { 209, (decimal)0.035969430896 },
                { 210, (decimal)1000 },
            };

            // 1 kN = 1000 N. The imperial columns are the N row × 1000. For example, 0.2248089431
            // becomes 224.8089431 lbf.
            var kN = measures.First(m => m.Id == 204);
            // Example: 2 kN × 101.9716213 (key 206) = 203.9432426 kgf.
            kN.Relations = new Dictionary<int, object> {
                { 200, (decimal)1000000 },
                { 201, (decimal)1000 },
                { 202, (decimal)100 },
                { 203, (decimal)100000 },
                { 204, (decimal)1 },
                { 205, (decimal)101971.62129779 },
                { 206, (decimal)101.9716213 },
                { 207, (decimal)0.1019716213 },
                { 208, (decimal)224.8089431 },
                { 209, (decimal)3596.9430896 },
                { 210, (decimal)100000000 },
            };

            // Gram-force is 9.80665 mN by the same standard gravity used for kgf.
            var gf = measures.First(m => m.Id == 205);
            // Example: 1000 gf × 0.0022046226218 (key 208) = 2.2046226218 lbf, the figure the kgf
            // row gives for 1 kgf.
            gf.Relations = new Dictionary<int, object> {
                { 200, (decimal)9.80665 },
                { 201, (decimal)0.00980665 },
                { 202, (decimal)0.000980665 },
                { 203, (decimal)0.980665 },
                { 204, (decimal)0.00000980665 },
                { 205, (decimal)1 },
                { 206, (decimal)0.001 },
                { 207, (decimal)0.000001 },
                { 208, (decimal)0.0022046226218 },
                { 209, (decimal)0.03527396195 },
                { 210, (decimal)980.665 },
            };

            // 1 kgf = 9.80665 N exactly. The lbf and ozf entries come from 1 lb = 0.45359237 kg.
            var kgf = measures.First(m => m.Id == 206);
            // Example: 5 kgf × 9.80665 (key 201) = 49.03325 N.
            kgf.Relations = new Dictionary<int, object> {
                { 200, (decimal)9806.65 },
                { 201, (decimal)9.80665 },
                { 202, (decimal)0.980665 },
                { 203, (decimal)980.665 },
                { 204, (decimal)0.00980665 },
                { 205, (decimal)1000 },
                { 206, (decimal)1 },
                { 207, (decimal)0.001 },
                { 208, (decimal)2.2046226218 },
                { 209, (decimal)35.27396195 },
                { 210, (decimal)980665 },
            };

            // Id 207 is the metric tonne-force, 1000 kgf = 9806.65 N.
            var tf = measures.First(m => m.Id == 207);
            // Example: 2 tf × 2204.6226218 (key 208) = 4409.2452436 lbf.
            tf.Relations = new Dictionary<int, object> {
                { 200, (decimal)9806650 },
                { 201, (decimal)9806.65 },
                { 202, (decimal)980.665 },
                { 203, (decimal)980665 },
                { 204, (decimal)9.80665 },
                { 205, (decimal)1000000 },
                { 206, (decimal)1000 },
                { 207, (decimal)1 },
                { 208, (decimal)2204.6226218 },
                { 209, (decimal)35273.96195 },
                { 210, (decimal)980665000 },
            };

            // 1 lbf = 4.4482216153 N and 16 ozf exactly. The kgf entry 0.45359237 is the exact
            // kilograms per pound.
            var lbf = measures.First(m => m.Id == 208);
            // Example: 10 lbf × 4.4482216153 (key 201) = 44.482216153 N.
            lbf.Relations = new Dictionary<int, object> {
                { 200, (decimal)4448.2216153 },
                { 201, (decimal)4.4482216153 },
                { 202, (decimal)0.44482216 },
                { 203, (decimal)444.82216153 },
                { 204, (decimal)0.0044482216 },
                { 205, (decimal)453.59237 },
                { 206, (decimal)0.45359237 },
                { 207, (decimal)0.0004535924 },
                { 208, (decimal)1 },
                { 209, (decimal)16 },
                { 210, (decimal)444822.16153 },
            };

            // ozf is lbf ÷ 16 for every column. For example, 4.4482216153 N / 16 ≈ 0.278013851 N.
            var ozf = measures.First(m => m.Id == 209);
            // Example: 16 ozf × 0.0625 (key 208) = 1 lbf exactly, because 0.0625 is a finite
            // decimal.
            ozf.Relations = new Dictionary<int, object> {
                { 200, (decimal)278.01385095 },
                { 201, (decimal)0.278013851 },
                { 202, (decimal)0.02780139 },
                { 203, (decimal)27.8013851 },
                { 204, (decimal)0.0002780139 },
                { 205, (decimal)28.3495231 },
                { 206, (decimal)0.0283495231 },
                { 207, (decimal)0.0000283495 },
                { 208, (decimal)0.0625 },
                { 209, (decimal)1 },
                { 210, (decimal)27801.385095 },
            };

            // 1 dyn = 10⁻⁵ N, so the SI entries are exact powers of ten.
            var dyn = measures.First(m => m.Id == 210);
            // Example: 100000 dyn × 0.00001 (key 201) = 1 N.
            dyn.Relations = new Dictionary<int, object> {
                { 200, (decimal)0.01 },
                { 201, (decimal)0.00001 },
                { 202, (decimal)0.000001 },
                { 203, (decimal)0.001 },
                { 204, (decimal)0.00000001 },
                { 205, (decimal)0.001019716213 },
                { 206, (decimal)0.000001019716213 },
                { 207, (decimal)0.000000001019716213 },
                { 208, (decimal)0.0000022481 },
                { 209, (decimal)0.0000359694 },
                { 210, (decimal)1 }
            };

            //Measurement Force Fim


            //Measurement Electric Current Inicio

            measures.Add(
               new Measurement(250, EArea.ElectricCurrent, "Microampère", new string[] { "µA" }, new string[] { "uA", "Microampere", "µAdc", "µAac", "uAdc", "uAac" })
           );
            // The "dc" and "ac" aliases resolve to the same Id as the plain symbol, so a converted
            // value keeps no record of which was written.
            measures.Add(
               new Measurement(251, EArea.ElectricCurrent, "Miliampère", new string[] { "mA" }, new string[] { "Miliampere", "mAdc", "mAac" })
           );
            // The single capital "A" is unique, so a lowercase "a" reaches this entry in the
            // second pass.
            measures.Add(
               new Measurement(252, EArea.ElectricCurrent, "Ampère", new string[] { "A" }, new string[] { "Ampere", "Adc", "Aac" })
           );
            // This entry lists both "Quilo" and "Kilo" spellings, with and without the accent, as
            // aliases.
            measures.Add(
               new Measurement(253, EArea.ElectricCurrent, "Quiloampère", new string[] { "kA" }, new string[] { "Quiloampere", "Kiloampère", "Kiloampere", "kAdc", "kAac" })
           );
            // Exact matching keeps "MA" apart from "mA", but "ma" or "Ma" falls to the
            // case-insensitive pass, which takes the first match in list order: Id 251 (mA),
            // because it was added earlier.
            measures.Add(
               new Measurement(254, EArea.ElectricCurrent, "Megaampère", new string[] { "MA" }, new string[] { "Megaampere", "MAdc", "MAac" })
           );

            // Current, voltage and resistance use only decimal multipliers in SI steps of 1000.
            // For example, 2500 µA × 0.001 (key 251) = 2.5 mA.
            var uA = measures.First(m => m.Id == 250);
            // Every factor in these current rows is a power of ten, so a round trip such as 2500
            // µA × 0.000001 = 0.0025 A, then × 1000000 = 2500 µA, returns the input unchanged in
            // decimal.
            uA.Relations = new Dictionary<int, object> {
                { 250, (decimal)1 },
                { 251, (decimal)0.001 },
                { 252, (decimal)0.000001 },
                { 253, (decimal)0.000000001 },
                { 254, (decimal)0.000000000001 },
            };

            // Each First call scans the list from the start. A duplicate Id would give these
            // Relations to the earlier entry and leave the later one with the empty dictionary its
            // constructor made.
            var mA = measures.First(m => m.Id == 251);
            // Example: 20 mA × 0.001 (key 252) = 0.02 A.
            mA.Relations = new Dictionary<int, object> {
                { 250, (decimal)1000 },
                { 251, (decimal)1 },
                { 252, (decimal)0.001 },
                { 253, (decimal)0.000001 },
                { 254, (decimal)0.000000001 },
            };

            // First throws InvalidOperationException when no entry with that Id was added above,
            // so a Relations block placed before its Add fails as soon as Conversions is
            // constructed.
            var A = measures.First(m => m.Id == 252);
            // Example: 0.5 A × 1000 (key 251) = 500 mA.
            A.Relations = new Dictionary<int, object> {
                { 250, (decimal)1000000 },
                { 251, (decimal)1000 },
                { 252, (decimal)1 },
                { 253, (decimal)0.001 },
                { 254, (decimal)0.000001 },
            };

            var kA = measures.First(m => m.Id == 253);
            // Example: 1.2 kA × 1000 (key 252) = 1200 A.
            kA.Relations = new Dictionary<int, object> {
                { 250, (decimal)1000000000 },
                { 251, (decimal)1000000 },
                { 252, (decimal)1000 },
                { 253, (decimal)1 },
                { 254, (decimal)0.001 },
            };

            var MA = measures.First(m => m.Id == 254);
            // Example: 0.002 MA × 1000 (key 253) = 2 kA.
            MA.Relations = new Dictionary<int, object> {
                { 250, (decimal)1000000000000 },
                { 251, (decimal)1000000000 },
                { 252, (decimal)1000000 },
                { 253, (decimal)1000 },
                { 254, (decimal)1 },
            };

            //Measurement Electric Current Fim

            //Measurement Electric Voltage Inicio

            measures.Add(
               new Measurement(300, EArea.ElectricVoltage, "Microvolt", new string[] { "µV" }, new string[] { "uV", "µVdc", "µVac", "uVdc", "uVac" })
           );
            // The °C row's key 301 targets this Id, which makes mV the voltage end of every
            // thermocouple conversion.
            measures.Add(
               new Measurement(301, EArea.ElectricVoltage, "Milivolt", new string[] { "mV" }, new string[] { "mVdc", "mVac" })
           );
            // Like "A", the capital "V" is unique, so a lowercase "v" reaches it in the second
            // pass.
            measures.Add(
               new Measurement(302, EArea.ElectricVoltage, "Volt", new string[] { "V" }, new string[] { "Vdc", "Vac" })
           );
            // The alias "Kilovolt" pairs with the name "Quilovolt", the same pattern as kPa.
            measures.Add(
               new Measurement(303, EArea.ElectricVoltage, "Quilovolt", new string[] { "kV" }, new string[] { "Kilovolt", "kVdc", "kVac" })
           );
            // As with current, "mv" or "Mv" lands on Id 301 in the second pass, because mV is
            // added before MV.
            measures.Add(
               new Measurement(304, EArea.ElectricVoltage, "Megavolt", new string[] { "MV" }, new string[] { "MVdc", "MVac" })
           );

            // Voltage factors follow the same 1000-step pattern as current.
            var uV = measures.First(m => m.Id == 300);
            // Example: 2500 µV × 0.001 (key 301) = 2.5 mV.
            uV.Relations = new Dictionary<int, object> {
                { 300, (decimal)1 },
                { 301, (decimal)0.001 },
                { 302, (decimal)0.000001 },
                { 303, (decimal)0.000000001 },
                { 304, (decimal)0.000000000001 },
            };

            // Only the mV row has a temperature entry. Readings in µV, V, kV or MV must be brought
            // to mV first to reach °C.
            var mV = measures.First(m => m.Id == 301);
            // Example: 1500 mV × 0.001 (key 302) = 1.5 V. Key 150 holds a dictionary, so an mV →
            // °C call without a relationKey returns the input unchanged, and a key outside the
            // lowercase letters listed, such as "K", throws KeyNotFoundException.
            mV.Relations = new Dictionary<int, object> {
                { 300, (decimal)1000 },
                { 301, (decimal)1 },
                { 302, (decimal)0.001 },
                { 303, (decimal)0.000001 },
                { 304, (decimal)0.000000001 },
                { 150, new Dictionary<string, object> {
                    { "b", "rs = mvtotemp(value,'b')" },
                    { "e", "rs = mvtotemp(value,'e')" },
                    { "j", "rs = mvtotemp(value,'j')" },
                    { "k", "rs = mvtotemp(value,'k')" },
                    { "n", "rs = mvtotemp(value,'n')" },
                    { "r", "rs = mvtotemp(value,'r')" },
                    { "s", "rs = mvtotemp(value,'s')" },
                    { "t", "rs = mvtotemp(value,'t')" },
                } },
            };

            var V = measures.First(m => m.Id == 302);
            // Example: 12 V × 1000 (key 301) = 12000 mV.
            V.Relations = new Dictionary<int, object> {
                { 300, (decimal)1000000 },
                { 301, (decimal)1000 },
                { 302, (decimal)1 },
                { 303, (decimal)0.001 },
                { 304, (decimal)0.000001 },
            };

            var kV = measures.First(m => m.Id == 303);
            // Example: 13.8 kV × 1000 (key 302) = 13800 V.
            kV.Relations = new Dictionary<int, object> {
                { 300, (decimal)1000000000 },
                { 301, (decimal)1000000 },
                { 302, (decimal)1000 },
                { 303, (decimal)1 },
                { 304, (decimal)0.001 },
            };

            var MV = measures.First(m => m.Id == 304);
            // Example: 0.5 MV × 1000 (key 303) = 500 kV.
            MV.Relations = new Dictionary<int, object> {
                { 300, (decimal)1000000000000 },
                { 301, (decimal)1000000000 },
                { 302, (decimal)1000000 },
                { 303, (decimal)1000 },
                { 304, (decimal)1 },
            };

            //Measurement Electric Voltage Fim

            //Measurement Electric Resistance Inicio

            measures.Add(
               new Measurement(350, EArea.ElectricResistance, "Microohm", new string[] { "µΩ" }, new string[] { "uΩ", "µω", "uω", "µohm", "uohm" })
           );
            // The lowercase-omega aliases let "mω" match in the exact pass, and "mohm" gives a
            // spelling without Greek letters.
            measures.Add(
               new Measurement(351, EArea.ElectricResistance, "Miliohm", new string[] { "mΩ" }, new string[] { "mω", "mohm" })
           );
            // There is no "ohm" alias, but the name "Ohm" matches that spelling exactly, and "ohm"
            // resolves in the second pass.
            measures.Add(
               new Measurement(352, EArea.ElectricResistance, "Ohm", new string[] { "Ω" }, new string[] { "ω" })
           );
            // The aliases "kohm" and "Kiloohm" give ASCII spellings, the second pairing with the
            // name "Quiloohm".
            measures.Add(
               new Measurement(353, EArea.ElectricResistance, "Quiloohm", new string[] { "kΩ" }, new string[] { "kω", "kohm", "Kiloohm" })
           );
            // The alias "Mohm" lowercases to "mohm", the same text as the mΩ alias, so a lookup
            // for "MOHM" reaches Id 351 first in the second pass; "Mω" and "mω" behave the same
            // way.
            measures.Add(
               new Measurement(354, EArea.ElectricResistance, "Megaohm", new string[] { "MΩ" }, new string[] { "Mω", "Mohm" })
           );
            // The aliases "Gω" and "Gohm" are the only spellings besides "GΩ" and the name.
            measures.Add(
               new Measurement(355, EArea.ElectricResistance, "Gigaohm", new string[] { "GΩ" }, new string[] { "Gω", "Gohm" })
           );

            // Resistance follows the same 1000-step pattern, extended up to GΩ.
            var uO = measures.First(m => m.Id == 350);
            // Example: 5000 µΩ × 0.001 (key 351) = 5 mΩ.
            uO.Relations = new Dictionary<int, object> {
                { 350, (decimal)1 },
                { 351, (decimal)0.001 },
                { 352, (decimal)0.000001 },
                { 353, (decimal)0.000000001 },
                { 354, (decimal)0.000000000001 },
                { 355, (decimal)0.000000000000001 },
            };

            var mO = measures.First(m => m.Id == 351);
            // Example: 250 mΩ × 0.001 (key 352) = 0.25 Ω.
            mO.Relations = new Dictionary<int, object> {
                { 350, (decimal)1000 },
                { 351, (decimal)1 },
                { 352, (decimal)0.001 },
                { 353, (decimal)0.000001 },
                { 354, (decimal)0.000000001 },
                { 355, (decimal)0.000000000001 },
            };

            // Only the ohm row maps to temperature. A kΩ reading has to be converted to Ω before
            // ohmtotemp applies.
            var O = measures.First(m => m.Id == 352);
            // Example: 100 Ω × 0.001 (key 353) = 0.1 kΩ. The key 150 dictionary holds only
            // "PT-100", and its default string comparer is case-sensitive, so a relationKey of
            // "pt-100" throws KeyNotFoundException.
            O.Relations = new Dictionary<int, object> {
                { 350, (decimal)1000000 },
                { 351, (decimal)1000 },
                { 352, (decimal)1 },
                { 353, (decimal)0.001 },
                { 354, (decimal)0.000001 },
                { 355, (decimal)0.000000001 },
                { 150, new Dictionary<string, object> {
                    { "PT-100", "rs = ohmtotemp(value,100)" },
                } },
            };

            var kO = measures.First(m => m.Id == 353);
            // Example: 4.7 kΩ × 1000 (key 352) = 4700 Ω.
            kO.Relations = new Dictionary<int, object> {
                { 350, (decimal)1000000000 },
                { 351, (decimal)1000000 },
                { 352, (decimal)1000 },
                { 353, (decimal)1 },
                { 354, (decimal)0.001 },
                { 355, (decimal)0.000001 },
            };

            var MO = measures.First(m => m.Id == 354);
            // Example: 2.2 MΩ × 1000 (key 353) = 2200 kΩ.
            MO.Relations = new Dictionary<int, object> {
                { 350, (decimal)1000000000000 },
                { 351, (decimal)1000000000 },
                { 352, (decimal)1000000 },
                { 353, (decimal)1000 },
                { 354, (decimal)1 },
                { 355, (decimal)0.001 },
            };

            var GO = measures.First(m => m.Id == 355);
            // Key 350 is 10¹⁵, well within decimal range, so 1 GΩ converts to 1000000000000000 µΩ
            // without overflow.
            GO.Relations = new Dictionary<int, object> {
                { 350, (decimal)1000000000000000 },
                { 351, (decimal)1000000000000 },
                { 352, (decimal)1000000000 },
                { 353, (decimal)1000000 },
                { 354, (decimal)1000 },
                { 355, (decimal)1 },
            };

            //Measurement Electric Resistance Fim

            //Measurement Time Inicio

            measures.Add(
                new Measurement(400, EArea.Time, "Milisegundo", new string[] { "ms" }, null)
            );
            // The bare "s" is unique as a whole string, so "S" reaches it in the second pass.
            measures.Add(
                new Measurement(401, EArea.Time, "Segundo", new string[] { "s" }, null)
            );
            // "min" is a whole string, so it never collides with the mile "mi" or the force "mN".
            measures.Add(
                new Measurement(402, EArea.Time, "Minuto", new string[] { "min" }, null)
            );
            // The one-letter "h" is unique, so "H" reaches it in the second pass.
            measures.Add(
                new Measurement(403, EArea.Time, "Hora", new string[] { "h" }, null)
            );
            // The symbol "dia" equals the name "Dia" lowercased, so both spellings match in the
            // exact pass.
            measures.Add(
                new Measurement(404, EArea.Time, "Dia", new string[] { "dia" }, null)
            );
            // The trailing comma in the alias array is legal C# and adds no empty entry; "us" is
            // the only alias.
            measures.Add(
               new Measurement(405, EArea.Time, "Microsegundo", new string[] { "µs" }, new string[] { "us", })
           );
            // No alias is given, so only "ns", the name, or their case variants resolve here.
            measures.Add(
               new Measurement(406, EArea.Time, "Nanosegundo", new string[] { "ns" }, null)
           );

            // Repeating fractions such as 1/60000 are m-suffixed literals with 28 digits, so they
            // keep the full decimal precision.
            var ms = measures.First(m => m.Id == 400);
            // Keys 405 and 406 in this row are plain int literals, so they are boxed as int, not
            // decimal. A reader casting the object straight to decimal gets an int here.
            ms.Relations = new Dictionary<int, object> {
                { 400, (decimal)1 },
                { 401, (decimal)0.001 },
                { 402, 0.0000166666666666666666666667m },
                { 403, 0.0000002777777777777777777778m },
                { 404, 0.0000000115740740740740740741m },
                { 405, 1000 },
                { 406, 1000000 },
            };

            // The µs and ns entries here are also int literals boxed as int.
            var s = measures.First(m => m.Id == 401);
            // Example: 45 s × 0.0166666666666666666666666667 (key 402) ≈ 0.75 min, off by about
            // 1.5×10⁻²⁷.
            s.Relations = new Dictionary<int, object> {
                { 400, (decimal)1000 },
                { 401, (decimal)1 },
                { 402, 0.0166666666666666666666666667m },
                { 403, 0.0002777777777777777777777778m },
                { 404, 0.0000115740740740740740740741m },
                { 405, 1000000 },
                { 406, 1000000000 },
            };

            // 6000000000 exceeds int range, which is why this row casts it to decimal.
            var min = measures.First(m => m.Id == 402);
            // Example: 90 min × 0.0166666666666666666666666667 (key 403) = 1.5 h, off by about
            // 3×10⁻²⁷.
            min.Relations = new Dictionary<int, object> {
                { 400, (decimal)60000 },
                { 401, (decimal)60 },
                { 402, (decimal)1 },
                { 403, 0.0166666666666666666666666667m },
                { 404, 0.0006944444444444444444444444m },
                { 405, (decimal)60000000 },
                { 406, (decimal)6000000000 },
            };

            var h = measures.First(m => m.Id == 403);
            // Example: 36 h × 0.0416666666666666666666666667 (key 404) ≈ 1.5 d; key 406 holds
            // 3.6×10¹² ns per hour.
            h.Relations = new Dictionary<int, object> {
                { 400, (decimal)3600000 },
                { 401, (decimal)3600 },
                { 402, (decimal)60 },
                { 403, (decimal)1 },
                { 404, 0.0416666666666666666666666667m },
                { 405, (decimal)3600000000 },
                { 406, (decimal)3600000000000 },
            };

            // Id 404 is a fixed 24-hour day (86400 s).
            var d = measures.First(m => m.Id == 404);
            // Example: 2 d × 1440 (key 402) = 2880 min.
            d.Relations = new Dictionary<int, object> {
                { 400, (decimal)86400000 },
                { 401, (decimal)86400 },
                { 402, (decimal)1440  },
                { 403, (decimal)24  },
                { 404, (decimal)1  },
                { 405, (decimal)86400000000 },
                { 406, (decimal)86400000000000 },
            };

            // Key 405 (value 1) and key 406 (value 1000) are int literals here.
            var us = measures.First(m => m.Id == 405);
            // Example: 2500 µs × 0.001 (key 400) = 2.5 ms.
            us.Relations = new Dictionary<int, object> {
                { 400, (decimal)0.001 },
                { 401, (decimal)0.000001 },
                { 402, 0.0000000166666666666666666667m },
                { 403, 0.0000000002777777777777777778m },
                { 404, 0.0000000000115740740740740741m },
                { 405, 1 },
                { 406, 1000 },
            };

            // Key 406 is an int literal here.
            var ns = measures.First(m => m.Id == 406);
            // Example: 500 ns × 0.001 (key 405) = 0.5 µs.
            ns.Relations = new Dictionary<int, object> {
                { 400, (decimal)0.000001 },
                { 401, (decimal)0.000000001 },
                { 402, 0.0000000000166666666666666667m },
                { 403, 0.0000000000002777777777777778m },
                { 404, 0.0000000000000115740740740741m },
                { 405, (decimal)0.001 },
                { 406, 1 },
            };

            //Measurement Time Fim

            //Measurement Frequence Inicio

            measures.Add(
                new Measurement(450, EArea.Frequence, "Milihertz", new string[] { "mHz" }, null)
            );
            // The aliases "cps" and "Ciclos por segundo" resolve to the same Id as "Hz".
            measures.Add(
                new Measurement(451, EArea.Frequence, "Hertz", new string[] { "Hz" }, new string[] { "cps", "Ciclos por segundo" })
            );
            // The alias "Kilohertz" pairs with the name "Quilohertz", the same pattern as kPa.
            measures.Add(
                new Measurement(452, EArea.Frequence, "Quilohertz", new string[] { "kHz" }, new string[] { "Kilohertz" })
            );
            // As with current and voltage, "mhz" or "Mhz" lands on Id 450 (mHz) in the second
            // pass, because mHz is added first.
            measures.Add(
                new Measurement(453, EArea.Frequence, "Megahertz", new string[] { "MHz" }, null)
            );
            // A single symbol, "GHz", with no aliases.
            measures.Add(
                new Measurement(454, EArea.Frequence, "Gigahertz", new string[] { "GHz" }, null)
            );
            // rpm belongs to the frequency area, and its aliases "BPM" and "Batidas por minuto"
            // share the same Id, so both spellings convert alike.
            measures.Add(
                new Measurement(455, EArea.Frequence, "Rotações por minuto", new string[] { "rpm" }, new string[] { "BPM", "Batidas por minuto" })
            );

            // Frequency factors are multipliers to the target Id. rpm is treated as 1/60 Hz, so 1
            // Hz × 60 = 60 rpm.
            var mileHertz = measures.First(m => m.Id == 450);
            // Example: 500 mHz × 0.06 (key 455) = 30 rpm.
            mileHertz.Relations = new Dictionary<int, object> {
                { 450, (decimal)1 },
                { 451, (decimal)0.001 },
                { 452, (decimal)0.000001 },
                { 453, (decimal)0.000000001 },
                { 454, (decimal)0.000000000001 },
                { 455, (decimal)0.06 },
            };

            var hertz = measures.First(m => m.Id == 451);
            // Example: 50 Hz × 60 (key 455) = 3000 rpm.
            hertz.Relations = new Dictionary<int, object> {
                { 450, (decimal)1000 },
                { 451, (decimal)1 },
                { 452, (decimal)0.001 },
                { 453, (decimal)0.000001 },
                { 454, (decimal)0.000000001 },
                { 455, (decimal)60 },
            };

            var kiloHertz = measures.First(m => m.Id == 452);
            // Example: 2.4 kHz × 60000 (key 455) = 144000 rpm.
            kiloHertz.Relations = new Dictionary<int, object> {
                { 450, (decimal)1000000 },
                { 451, (decimal)1000 },
                { 452, (decimal)1 },
                { 453, (decimal)0.001 },
                { 454, (decimal)0.000001 },
                { 455, (decimal)60000 },
            };

            var megaHertz = measures.First(m => m.Id == 453);
            // Example: 1.5 MHz × 1000 (key 452) = 1500 kHz.
            megaHertz.Relations = new Dictionary<int, object> {
                { 450, (decimal)1000000000 },
                { 451, (decimal)1000000 },
                { 452, (decimal)1000 },
                { 453, (decimal)1 },
                { 454, (decimal)0.001 },
                { 455, (decimal)60000000 },
            };

            var gigaHertz = measures.First(m => m.Id == 454);
            // Key 455 is 6×10¹⁰, so 1 GHz gives 60000000000 rpm.
            gigaHertz.Relations = new Dictionary<int, object> {
                { 450, (decimal)1000000000000 },
                { 451, (decimal)1000000000 },
                { 452, (decimal)1000000 },
                { 453, (decimal)1000 },
                { 454, (decimal)1 },
                { 455, (decimal)60000000000 },
            };

            // The rpm row is rounded to a few significant digits. For example, 1 rpm → Hz gives
            // 0.0166666667, not exactly 1/60.
            var rpm = measures.First(m => m.Id == 455);
            // Example: 1500 rpm × 0.0166666667 (key 451) = 25.00000005 Hz.
            rpm.Relations = new Dictionary<int, object> {
                { 450, (decimal)16.6666666667 },
                { 451, (decimal)0.0166666667 },
                { 452, (decimal)0.0000166667 },
                { 453, (decimal)0.0000000166667 },
                { 454, (decimal)0.00000000001667 },
                { 455, (decimal)1 },
            };

            //Measurement Frequence Fim

            //Measurement ElectricCharge Inicio

            measures.Add(
                new Measurement(500, EArea.ElectricCharge, "Milifaraday", new string[] { "mF" }, null)
            );
            // The alias "uF" gives an ASCII spelling for "µF".
            measures.Add(
                new Measurement(501, EArea.ElectricCharge, "Microfaraday", new string[] { "µF" }, new string[] { "uF" })
            );
            // A single symbol, "nF", with no aliases.
            measures.Add(
                new Measurement(502, EArea.ElectricCharge, "Nanofaraday", new string[] { "nF" }, null)
            );

            // These three units are listed under EArea.ElectricCharge, and each factor is a power
            // of 1000.
            var milifaraday = measures.First(m => m.Id == 500);
            // Example: 2 mF × 1000 (key 501) = 2000 µF.
            milifaraday.Relations = new Dictionary<int, object> {
                { 500, (decimal)1 },
                { 501, (decimal)1000 },
                { 502, (decimal)1000000 },
            };

            var microfaraday = measures.First(m => m.Id == 501);
            // Example: 4700 µF × 0.001 (key 500) = 4.7 mF.
            microfaraday.Relations = new Dictionary<int, object> {
                { 500, (decimal)0.001 },
                { 501, (decimal)1 },
                { 502, (decimal)1000 },
            };

            var nanofaraday = measures.First(m => m.Id == 502);
            // Example: 470 nF × 0.001 (key 501) = 0.47 µF.
            nanofaraday.Relations = new Dictionary<int, object> {
                { 500, (decimal)0.000001 },
                { 501, (decimal)0.001 },
                { 502, (decimal)1 },
            };

            //Measurement ElectricCharge Fim

            //Measurement EnergyPower Inicio

            measures.Add(
                new Measurement(600, EArea.EnergyPower, "Miliwatt", new string[] { "mW" }, null)
            );
            // The capital "W" is unique, so "w" reaches it in the second pass.
            measures.Add(
                new Measurement(601, EArea.EnergyPower, "Watt", new string[] { "W" }, null)
            );
            // The name here is "Kilowatt" and there is no "Quilo" alias, unlike most kilo entries
            // above.
            measures.Add(
                new Measurement(602, EArea.EnergyPower, "Kilowatt", new string[] { "kW" }, null)
            );
            // As with current and voltage, "mw" or "Mw" lands on Id 600 (mW) in the second pass,
            // because mW is added first.
            measures.Add(
                new Measurement(603, EArea.EnergyPower, "Megawatt", new string[] { "MW" }, null)
            );

            // Power factors are plain SI powers of 1000.
            var miliwatt = measures.First(m => m.Id == 600);
            // Example: 2500 mW × 0.001 (key 601) = 2.5 W.
            miliwatt.Relations = new Dictionary<int, object> {
                { 600, (decimal)1 },
                { 601, (decimal)0.001 },
                { 602, (decimal)0.000001 },
                { 603, (decimal)0.000000001 },
            };

            var watt = measures.First(m => m.Id == 601);
            // Example: 1500 W × 0.001 (key 602) = 1.5 kW.
            watt.Relations = new Dictionary<int, object> {
                { 600, (decimal)1000 },
                { 601, (decimal)1 },
                { 602, (decimal)0.001 },
                { 603, (decimal)0.000001 },
            };

            var kw = measures.First(m => m.Id == 602);
            // Example: 3.2 kW × 1000 (key 601) = 3200 W.
            kw.Relations = new Dictionary<int, object> {
                { 600, (decimal)1000000 },
                { 601, (decimal)1000 },
                { 602, (decimal)1 },
                { 603, (decimal)0.001 },
            };

            var megaw = measures.First(m => m.Id == 603);
            // Example: 0.75 MW × 1000 (key 602) = 750 kW.
            megaw.Relations = new Dictionary<int, object> {
                { 600, (decimal)1000000000 },
                { 601, (decimal)1000000 },
                { 602, (decimal)1000 },
                { 603, (decimal)1 },
            };

            //Measurement EnergyPower Fim

            //Measurement Volume Inicio

            measures.Add(
                new Measurement(700, EArea.Volume, "Centímetro cúbico", new string[] { "cm³" }, new string[] { "cm3" })
            );
            // The aliases cover "µL", "ul" and "uL", so all four spellings match in the exact
            // pass.
            measures.Add(
                new Measurement(701, EArea.Volume, "Microlitro", new string[] { "µl" }, new string[] { "µL", "ul", "uL" })
            );
            // Here the lowercase "ml" is the symbol and "mL" the alias; the flow entries use the
            // reverse.
            measures.Add(
                new Measurement(702, EArea.Volume, "Mililitro", new string[] { "ml" }, new string[] { "mL" })
            );
            // "l" and "L" are both listed, and no other unit has a bare "l" or "L".
            measures.Add(
                new Measurement(703, EArea.Volume, "Litro", new string[] { "l" }, new string[] { "L" })
            );

            // 1 cm³ and 1 mL are the same volume, so the factor between Ids 700 and 702 is 1 in
            // both directions.
            var cm3 = measures.First(m => m.Id == 700);
            // Example: 250 cm³ × 0.001 (key 703) = 0.25 L.
            cm3.Relations = new Dictionary<int, object> {
                { 700, (decimal)1 },
                { 701, (decimal)1000 },
                { 702, (decimal)1 },
                { 703, (decimal)0.001 },
            };

            var ul = measures.First(m => m.Id == 701);
            // Example: 1000 µL × 0.001 (key 700) = 1 cm³.
            ul.Relations = new Dictionary<int, object> {
                { 700, (decimal)0.001 },
                { 701, (decimal)1 },
                { 702, (decimal)0.001 },
                { 703, (decimal)0.000001 },
            };

            var ml = measures.First(m => m.Id == 702);
            // Example: 750 mL × 0.001 (key 703) = 0.75 L. This row repeats the cm³ row entry for
            // entry.
            ml.Relations = new Dictionary<int, object> {
                { 700, (decimal)1 },
                { 701, (decimal)1000 },
                { 702, (decimal)1 },
                { 703, (decimal)0.001 },
            };

            var L = measures.First(m => m.Id == 703);
            // Example: 1.5 L × 1000 (key 702) = 1500 mL.
            L.Relations = new Dictionary<int, object> {
                { 700, (decimal)1000 },
                { 701, (decimal)1000000 },
                { 702, (decimal)1000 },
                { 703, (decimal)1 },
            };

            //Measurement Volume Fim

            //Measurement Torque Inicio

            measures.Add(
                new Measurement(800, EArea.Torque, "Newton metro", new string[] { "N.m" }, null)
            );
            // Torque symbols put a dot between force and length, so the exact pass treats "N.cm"
            // and "Ncm" as different strings.
            measures.Add(
                new Measurement(801, EArea.Torque, "Newton centímetro", new string[] { "N.cm" }, null)
            );
            // The symbol "cN.m" stands for the same quantity as "N.cm", but it has its own Id,
            // 802.
            measures.Add(
                new Measurement(802, EArea.Torque, "Centinewton metro", new string[] { "cN.m" }, null)
            );
            // The symbol "daN.m" has no aliases; the force "daN" alone resolves to Id 202.
            measures.Add(
                new Measurement(803, EArea.Torque, "Decanewton metro", new string[] { "daN.m" }, null)
            );
            // The symbol "daN.cm" names Id 804, whose factors equal those of Id 805.
            measures.Add(
                new Measurement(804, EArea.Torque, "Decanewton centímetro", new string[] { "daN.cm" }, null)
            );
            // "dN.m" and "daN.cm" are distinct Ids (805 and 804) even though their rows hold the
            // same factors.
            measures.Add(
                new Measurement(805, EArea.Torque, "Decinewton metro", new string[] { "dN.m" }, null)
            );
            // The alias "kp.m" resolves to the same Id as "kgf.m".
            measures.Add(
                new Measurement(806, EArea.Torque, "Quilograma-força metro", new string[] { "kgf.m" }, new string[] { "kp.m" })
            );
            // The torque "kgf.cm" differs from the pressure "kgf/cm²" by its separator and
            // exponent, so each resolves to its own area.
            measures.Add(
                new Measurement(807, EArea.Torque, "Quilograma-força centímetro", new string[] { "kgf.cm" }, null)
            );
            // The symbol "lbf.ft" has no aliases.
            measures.Add(
                new Measurement(808, EArea.Torque, "Libra-força pé", new string[] { "lbf.ft" }, null)
            );
            // The alias "lbf.pol" uses the same "pol" as the inch symbol of Id 105.
            measures.Add(
                new Measurement(809, EArea.Torque, "Libra-força polegada", new string[] { "lbf.in" }, new string[] { "lbf.pol" })
            );
            // Id 810 is added last although it is the smallest torque unit, so its column sits at
            // the end of every torque row.
            measures.Add(
                new Measurement(810, EArea.Torque, "Decinewton centímetro", new string[] { "dN.cm" }, null)
            );

            // Torque factors are multipliers to the target Id. N.cm and cN.m are the same
            // quantity, so keys 801 and 802 both carry 100.
            var nm = measures.First(m => m.Id == 800);
            // Example: 10 N.m × 0.7375621212 (key 808) = 7.375621212 lbf.ft.
            nm.Relations = new Dictionary<int, object> {
                { 800, (decimal)1 },
                { 801, (decimal)100 },
                { 802, (decimal)100 },
                { 803, (decimal)0.1 },
                { 804, (decimal)10 },
                { 805, (decimal)10 },
                { 806, (decimal)0.1019716213 },
                { 807, (decimal)10.19716213 },
                { 808, (decimal)0.7375621212 },
                { 809, (decimal)8.8507480652 },
                { 810, (decimal)1000 },
            };

            // Rows 801 and 802 are identical because N.cm and cN.m are equal units.
            var ncm = measures.First(m => m.Id == 801);
            // Example: 500 N.cm × 0.01 (key 800) = 5 N.m.
            ncm.Relations = new Dictionary<int, object> {
                { 800, (decimal)0.01 },
                { 801, (decimal)1 },
                { 802, (decimal)1 },
                { 803, (decimal)0.001 },
                { 804, (decimal)0.1 },
                { 805, (decimal)0.1 },
                { 806, (decimal)0.00101971621 },
                { 807, (decimal)0.1019716213 },
                { 808, (decimal)0.00737562121 },
                { 809, (decimal)0.08850748065 },
                { 810, (decimal)10 },
            };

            var cnm = measures.First(m => m.Id == 802);
            // Example: 250 cN.m × 0.1019716213 (key 807) = 25.492905325 kgf.cm.
            cnm.Relations = new Dictionary<int, object> {
                { 800, (decimal)0.01 },
                { 801, (decimal)1 },
                { 802, (decimal)1 },
                { 803, (decimal)0.001 },
                { 804, (decimal)0.1 },
                { 805, (decimal)0.1 },
                { 806, (decimal)0.00101971621 },
                { 807, (decimal)0.1019716213 },
                { 808, (decimal)0.00737562121 },
                { 809, (decimal)0.08850748065 },
                { 810, (decimal)10 },
            };

            var danm = measures.First(m => m.Id == 803);
            // Example: 3 daN.m × 10 (key 800) = 30 N.m.
            danm.Relations = new Dictionary<int, object> {
                { 800, (decimal)10 },
                { 801, (decimal)1000 },
                { 802, (decimal)1000 },
                { 803, (decimal)1 },
                { 804, (decimal)100 },
                { 805, (decimal)100 },
                { 806, (decimal)1.019716213 },
                { 807, (decimal)101.9716213 },
                { 808, (decimal)7.375621212 },
                { 809, (decimal)88.507480652 },
                { 810, (decimal)10000 },
            };

            // daN.cm and dN.m are equal units, so rows 804 and 805 carry the same numbers.
            var danc = measures.First(m => m.Id == 804);
            // Example: 40 daN.cm × 0.1 (key 800) = 4 N.m.
            danc.Relations = new Dictionary<int, object> {
                { 800, (decimal)0.1 },
                { 801, (decimal)10 },
                { 802, (decimal)10 },
                { 803, (decimal)0.01 },
                { 804, (decimal)1 },
                { 805, (decimal)1 },
                { 806, (decimal)0.01019716213 },
                { 807, (decimal)1.019716213 },
                { 808, (decimal)0.07375621212 },
                { 809, (decimal)0.88507480652 },
                { 810, (decimal)100 },
            };

            var dinm = measures.First(m => m.Id == 805);
            // Example: 15 dN.m × 0.1 (key 800) = 1.5 N.m.
            dinm.Relations = new Dictionary<int, object> {
                { 800, (decimal)0.1 },
                { 801, (decimal)10 },
                { 802, (decimal)10 },
                { 803, (decimal)0.01 },
                { 804, (decimal)1 },
                { 805, (decimal)1 },
                { 806, (decimal)0.01019716213 },
                { 807, (decimal)1.019716213 },
                { 808, (decimal)0.07375621212 },
                { 809, (decimal)0.88507480652 },
                { 810, (decimal)100 },
            };

            // 1 kgf.m = 9.80665 N.m, and the kgf.cm entries scale that by 100.
            var kgfm = measures.First(m => m.Id == 806);
            // Example: 2 kgf.m × 9.80665 (key 800) = 19.6133 N.m.
            kgfm.Relations = new Dictionary<int, object> {
                { 800, (decimal)9.80665 },
                { 801, (decimal)980.665 },
                { 802, (decimal)980.665 },
                { 803, (decimal)0.980665 },
                { 804, (decimal)98.0665 },
                { 805, (decimal)98.0665 },
                { 806, (decimal)1 },
                { 807, (decimal)100 },
                { 808, (decimal)7.2330135759 },
                { 809, (decimal)86.7961885136 },
                { 810, (decimal)9806.65 },
            };

            var kgfcmTorque = measures.First(m => m.Id == 807);
            // Example: 100 kgf.cm × 0.0980665 (key 800) = 9.80665 N.m.
            kgfcmTorque.Relations = new Dictionary<int, object> {
                { 800, (decimal)0.0980665 },
                { 801, (decimal)9.80665 },
                { 802, (decimal)9.80665 },
                { 803, (decimal)0.00980665 },
                { 804, (decimal)0.980665 },
                { 805, (decimal)0.980665 },
                { 806, (decimal)0.01 },
                { 807, (decimal)1 },
                { 808, (decimal)0.07233013576 },
                { 809, (decimal)0.86796188514 },
                { 810, (decimal)98.0665 },
            };

            // 1 lbf.ft = 1.355818 N.m, and lbf.in is that ÷ 12.
            var lbfft = measures.First(m => m.Id == 808);
            // Example: 50 lbf.ft × 1.355818 (key 800) = 67.7909 N.m.
            lbfft.Relations = new Dictionary<int, object> {
                { 800, (decimal)1.355818 },
                { 801, (decimal)135.5818 },
                { 802, (decimal)135.5818 },
                { 803, (decimal)0.1355818 },
                { 804, (decimal)13.55818 },
                { 805, (decimal)13.55818 },
                { 806, (decimal)0.1382549596 },
                { 807, (decimal)13.8254959 },
                { 808, (decimal)1 },
                { 809, (decimal)12 },
                { 810, (decimal)1355.818 },
            };

            // 1.355818 ÷ 12 ≈ 0.1129848, which is the key 800 figure in this row.
            var lbfin = measures.First(m => m.Id == 809);
            // Example: 120 lbf.in × 0.0833333333 (key 808) = 9.999999996 lbf.ft.
            lbfin.Relations = new Dictionary<int, object> {
                { 800, (decimal)0.1129848 },
                { 801, (decimal)11.29848 },
                { 802, (decimal)11.29848 },
                { 803, (decimal)0.01129848 },
                { 804, (decimal)1.129848 },
                { 805, (decimal)1.129848 },
                { 806, (decimal)0.0115212466 },
                { 807, (decimal)1.15212466 },
                { 808, (decimal)0.0833333333 },
                { 809, (decimal)1 },
                { 810, (decimal)112.9848 },
            };

            var dNcm = measures.First(m => m.Id == 810);
            // Example: 1000 dN.cm × 0.001 (key 800) = 1 N.m.
            dNcm.Relations = new Dictionary<int, object> {
                { 800, (decimal)0.001 },
                { 801, (decimal)0.1 },
                { 802, (decimal)0.1 },
                { 803, (decimal)0.0001 },
                { 804, (decimal)0.01 },
                { 805, (decimal)0.01 },
                { 806, (decimal)0.0001019716213 },
                { 807, (decimal)0.01019716213 },
                { 808, (decimal)0.0007375621212 },
                { 809, (decimal)0.0088507480652 },
                { 810, (decimal)1 },
            };

            //Measurement Torque Fim

            //Measurement FlowRate Inicio

            measures.Add(
                new Measurement(900, EArea.FlowRate, "Metro cúbico por segundo", new string[] { "m³/s" }, new string[] { "m3/s" })
            );
            // Each cubic flow unit has an alias with the digit 3 in place of the superscript ³, so
            // keyboard input such as "m3/min" matches in the exact pass.
            measures.Add(
                new Measurement(901, EArea.FlowRate, "Metro cúbico por minuto", new string[] { "m³/min" }, new string[] { "m3/min" })
            );
            // The symbol "m³/h" and alias "m3/h" follow the same pattern as Ids 900 and 901.
            measures.Add(
                new Measurement(902, EArea.FlowRate, "Metro cúbico por hora", new string[] { "m³/h" }, new string[] { "m3/h" })
            );
            // "cm³/s" differs from the volume "cm³" as a whole string, so the two areas never
            // share a match.
            measures.Add(
                new Measurement(903, EArea.FlowRate, "Centímetro cúbico por segundo", new string[] { "cm³/s" }, new string[] { "cm3/s" })
            );
            // "ccm" is an alias of the per-minute cm³ unit only.
            measures.Add(
                new Measurement(904, EArea.FlowRate, "Centímetro cúbico por minuto", new string[] { "cm³/min" }, new string[] { "cm3/min", "ccm" })
            );
            // The symbol "cm³/h" and alias "cm3/h" follow the same pattern.
            measures.Add(
                new Measurement(905, EArea.FlowRate, "Centímetro cúbico por hora", new string[] { "cm³/h" }, new string[] { "cm3/h" })
            );
            // Litre flow symbols use a capital L, with the lowercase form as alias; the volume Ids
            // 702 and 703 do the reverse.
            measures.Add(
                new Measurement(906, EArea.FlowRate, "Litro por segundo", new string[] { "L/s" }, new string[] { "l/s" })
            );
            // The symbol "L/min" and alias "l/min" follow the same pattern.
            measures.Add(
                new Measurement(907, EArea.FlowRate, "Litro por minuto", new string[] { "L/min" }, new string[] { "l/min" })
            );
            // The symbol "L/h" and alias "l/h" follow the same pattern.
            measures.Add(
                new Measurement(908, EArea.FlowRate, "Litro por hora", new string[] { "L/h" }, new string[] { "l/h" })
            );
            // As with litres, the capital "mL/s" is the symbol and "ml/s" the alias.
            measures.Add(
                new Measurement(909, EArea.FlowRate, "Mililitro por segundo", new string[] { "mL/s" }, new string[] { "ml/s" })
            );
            // The symbol "mL/min" and alias "ml/min" follow the same pattern.
            measures.Add(
                new Measurement(910, EArea.FlowRate, "Mililitro por minuto", new string[] { "mL/min" }, new string[] { "ml/min" })
            );
            // The symbol "mL/h" and alias "ml/h" follow the same pattern.
            measures.Add(
                new Measurement(911, EArea.FlowRate, "Mililitro por hora", new string[] { "mL/h" }, new string[] { "ml/h" })
            );
            // The symbol "ft³/s" and alias "ft3/s" follow the superscript/digit pattern.
            measures.Add(
                new Measurement(912, EArea.FlowRate, "Pé cúbico por segundo", new string[] { "ft³/s" }, new string[] { "ft3/s" })
            );
            // The symbol "ft³/min" and alias "ft3/min" follow the same pattern.
            measures.Add(
                new Measurement(913, EArea.FlowRate, "Pé cúbico por minuto", new string[] { "ft³/min" }, new string[] { "ft3/min" })
            );
            // The symbol "ft³/h" and alias "ft3/h" follow the same pattern.
            measures.Add(
                new Measurement(914, EArea.FlowRate, "Pé cúbico por hora", new string[] { "ft³/h" }, new string[] { "ft3/h" })
            );
            // "in³/s" has the ASCII alias "in3/s" like the other cubic units.
            measures.Add(
                new Measurement(915, EArea.FlowRate, "Polegada cúbica por segundo", new string[] { "in³/s" }, new string[] { "in3/s" })
            );
            // The symbol "in³/min" and alias "in3/min" follow the same pattern.
            measures.Add(
                new Measurement(916, EArea.FlowRate, "Polegada cúbica por minuto", new string[] { "in³/min" }, new string[] { "in3/min" })
            );
            // The symbol "in³/h" and alias "in3/h" follow the same pattern.
            measures.Add(
                new Measurement(917, EArea.FlowRate, "Polegada cúbica por hora", new string[] { "in³/h" }, new string[] { "in3/h" })
            );
            // The gallon symbols have no superscript, so they need no ASCII alias. "gpm" on Id 919
            // is the only gallon abbreviation.
            measures.Add(
                new Measurement(918, EArea.FlowRate, "Galão por segundo", new string[] { "gal/s" }, null)
            );
            // The alias "gpm" resolves to the same Id as "gal/min".
            measures.Add(
                new Measurement(919, EArea.FlowRate, "Galão por minuto", new string[] { "gal/min" }, new string[] { "gpm" })
            );
            // The symbol "gal/h" has no aliases.
            measures.Add(
                new Measurement(920, EArea.FlowRate, "Galão por hora", new string[] { "gal/h" }, null)
            );
            // The symbol "gal/d" has no aliases.
            measures.Add(
                new Measurement(921, EArea.FlowRate, "Galão por dia", new string[] { "gal/d" }, null)
            );
            // The symbol "yd³/s" and alias "yd3/s" follow the superscript/digit pattern.
            measures.Add(
                new Measurement(922, EArea.FlowRate, "Jarda cúbica por segundo", new string[] { "yd³/s" }, new string[] { "yd3/s" })
            );
            // The symbol "yd³/min" and alias "yd3/min" follow the same pattern.
            measures.Add(
                new Measurement(923, EArea.FlowRate, "Jarda cúbica por minuto", new string[] { "yd³/min" }, new string[] { "yd3/min" })
            );
            // The symbol "yd³/h" and alias "yd3/h" follow the same pattern.
            measures.Add(
                new Measurement(924, EArea.FlowRate, "Jarda cúbica por hora", new string[] { "yd³/h" }, new string[] { "yd3/h" })
            );

            // Flow factors are multipliers to the target Id. For example, 0.5 m³/s × 3600 (key
            // 902) = 1800 m³/h. Per-second, per-minute and per-hour columns differ by 60 and 3600.
            var m3bys = measures.First(m => m.Id == 900);
            // cm³ and mL are the same volume, so columns 903–905 always equal 909–911 in every
            // flow row.
            m3bys.Relations = new Dictionary<int, object> {
                { 900, (decimal)1 },
                { 901, (decimal)60  },
                { 902, (decimal)3600  },
                { 903, (decimal)1000000  },
                { 904, (decimal)60000000  },
                { 905, (decimal)3600000000  },
                { 906, (decimal)1000  },
                { 907, (decimal)60000  },
                { 908, (decimal)3600000  },
                { 909, (decimal)1000000  },
                { 910, (decimal)60000000  },
                { 911, (decimal)3600000000  },
                { 912, (decimal)35.3146624713 },
                { 913, (decimal)2118.8801972423 },
                { 914, 127132.7795090437m },
                { 915, (decimal)61023.7589903253 },
                { 916, 3661425.092551672m },
                { 917, 219685537.72758597m },
                { 918, (decimal)264.1720372842 },
                { 919, (decimal)15850.3222370511 },
                { 920, 951019.6357024182m },
                { 921, 22824463.44251339m },
                { 922, (decimal)1.3079505474 },
                { 923, (decimal)78.4770431106 },
                { 924, (decimal)4708.6211085601 },
            };

            // Key 924 is a double literal without a decimal cast or m suffix, so it is boxed as
            // double, not decimal.
            var m3bm = measures.First(m => m.Id == 901);
            // Example: 2 m³/min × 1000 (key 907) = 2000 L/min.
            m3bm.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0166666667 },
                { 901, (decimal)1 },
                { 902, (decimal)60 },
                { 903, (decimal)16666.6666666667 },
                { 904, (decimal)1000000 },
                { 905, (decimal)60000000 },
                { 906, (decimal)16.6666666667 },
                { 907, (decimal)1000 },
                { 908, (decimal)60000 },
                { 909, (decimal)16666.6666666667 },
                { 910, (decimal)1000000 },
                { 911, (decimal)60000000 },
                { 912, (decimal)0.5885777079 },
                { 913, (decimal)35.3146624713 },
                { 914, (decimal)2118.8796584841 },
                { 915, (decimal)1017.0626498388 },
                { 916, (decimal)61023.7515425279 },
                { 917, 3661425.6287930994m },
                { 918, (decimal)4.4028672881 },
                { 919, (decimal)264.1720372842 },
                { 920, (decimal)15850.327261707 },
                { 921, 380407.7240418899m },
                { 922, (decimal)0.0217991758 },
                { 923, (decimal)1.3079507185 },
                { 924, 78.477018476 },
            };

            // Factors to the /min and /s columns are rounded to 10 decimal places. For example,
            // 1/3600 is stored as 0.0002777778.
            var m3bh = measures.First(m => m.Id == 902);
            // Example: 36 m³/h × 0.2777777778 (key 906) = 10.0000000008 L/s.
            m3bh.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0002777778 },
                { 901, (decimal)0.0166666667 },
                { 902, (decimal)1 },
                { 903, (decimal)277.7777777778 },
                { 904, (decimal)16666.6666666667 },
                { 905, (decimal)1000000 },
                { 906, (decimal)0.2777777778 },
                { 907, (decimal)16.6666666667 },
                { 908, (decimal)1000 },
                { 909, (decimal)277.7777777778 },
                { 910, (decimal)16666.6666666667 },
                { 911, (decimal)1000000 },
                { 912, (decimal)0.0098096285 },
                { 913, (decimal)0.5885778326 },
                { 914, (decimal)35.3146624713 },
                { 915, (decimal)16.951044164 },
                { 916, (decimal)1017.0625257088 },
                { 917, (decimal)61023.760479885 },
                { 918, (decimal)0.0733811215 },
                { 919, (decimal)4.4028672881 },
                { 920, (decimal)264.1721210284 },
                { 921, (decimal)6340.1287340315 },
                { 922, (decimal)0.0003633196 },
                { 923, (decimal)0.0217991786 },
                { 924, (decimal)1.3079503079 },
            };

            // Rows 903 and 909 hold the same 25 numbers, as do 904 with 910 and 905 with 911, so a
            // correction to one row of a pair has to be copied to the other.
            var cm3bs = measures.First(m => m.Id == 903);
            // Example: 500 cm³/s × 0.06 (key 907) = 30 L/min.
            cm3bs.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.000001 },
                { 901, (decimal)0.00006 },
                { 902, (decimal)0.0036 },
                { 903, (decimal)1 },
                { 904, (decimal)60},
                { 905, (decimal)3600 },
                { 906, (decimal)0.001 },
                { 907, (decimal)0.06 },
                { 908, (decimal)3.6 },
                { 909, (decimal)1 },
                { 910, (decimal)60 },
                { 911, (decimal)3600 },
                { 912, (decimal)0.0000353147 },
                { 913, (decimal)0.0021188802 },
                { 914, (decimal)0.1271327795 },
                { 915, (decimal)0.061023759 },
                { 916, (decimal)3.6614250926 },
                { 917, (decimal)219.6855377276 },
                { 918, (decimal)0.000264172 },
                { 919, (decimal)0.0158503222 },
                { 920, (decimal)0.9510196357 },
                { 921, (decimal)22.8244634425 },
                { 922, (decimal)0.000001308 },
                { 923, (decimal)0.000078477 },
                { 924, (decimal)0.0047086211 },
            };

            var cm3bmt = measures.First(m => m.Id == 904);
            // Example: 1000000 cm³/min × 0.0000000167 (key 900) = 0.0167 m³/s against a true
            // 0.01666…, an error of about 0.2%.
            cm3bmt.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000000167 },
                { 901, (decimal)0.000001 },
                { 902, (decimal)0.00006 },
                { 903, (decimal)0.0166666667 },
                { 904, (decimal)1 },
                { 905, (decimal)60 },
                { 906, (decimal)0.0000166667 },
                { 907, (decimal)0.001 },
                { 908, (decimal)0.06 },
                { 909, (decimal)0.0166666667 },
                { 910, (decimal)1 },
                { 911, (decimal)60 },
                { 912, (decimal)0.0000005886 },
                { 913, (decimal)0.0000353147 },
                { 914, (decimal)0.0021188797 },
                { 915, (decimal)0.0010170626 },
                { 916, (decimal)0.0610237515 },
                { 917, (decimal)3.6614256288 },
                { 918, (decimal)0.0000044029 },
                { 919, (decimal)0.000264172 },
                { 920, (decimal)0.0158503273 },
                { 921, (decimal)0.380407724 },
                { 922, (decimal)0.0000000218 },
                { 923, (decimal)0.000001308 },
                { 924, (decimal)0.000078477 },
            };

            // At this scale, rounding to 10 decimal places leaves one significant digit. For
            // example, key 900 is 0.0000000003 for a true 2.78×10⁻¹⁰.
            var cm3bh = measures.First(m => m.Id == 905);
            // Example: 3600 cm³/h × 0.0002777778 (key 903) = 1.00000008 cm³/s.
            cm3bh.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000000003 },
                { 901, (decimal)0.0000000167 },
                { 902, (decimal)0.000001 },
                { 903, (decimal)0.0002777778 },
                { 904, (decimal)0.0166666667 },
                { 905, (decimal)1 },
                { 906, (decimal)0.0000002778 },
                { 907, (decimal)0.0000166667 },
                { 908, (decimal)0.001 },
                { 909, (decimal)0.0002777778 },
                { 910, (decimal)0.0166666667 },
                { 911, (decimal)1 },
                { 912, (decimal)0.0000000098 },
                { 913, (decimal)0.0000005886 },
                { 914, (decimal)0.0000353147 },
                { 915, (decimal)0.000016951 },
                { 916, (decimal)0.0010170625 },
                { 917, (decimal)0.0610237605 },
                { 918, (decimal)0.0000000734 },
                { 919, (decimal)0.0000044029 },
                { 920, (decimal)0.0002641721 },
                { 921, (decimal)0.0063401287 },
                { 922, (decimal)0.0000000004 },
                { 923, (decimal)0.0000000218 },
                { 924, (decimal)0.000001308 },
            };

            // One litre is 1000 cm³, so keys 903 and 909 in this row are both 1000.
            var ls = measures.First(m => m.Id == 906);
            // Example: 2 L/s × 3.6 (key 902) = 7.2 m³/h.
            ls.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.001 },
                { 901, (decimal)0.06 },
                { 902, (decimal)3.6 },
                { 903, (decimal)1000 },
                { 904, (decimal)60000},
                { 905, (decimal)3600000 },
                { 906, (decimal)1 },
                { 907, (decimal)60 },
                { 908, (decimal)3600 },
                { 909, (decimal)1000 },
                { 910, (decimal)60000 },
                { 911, (decimal)3600000 },
                { 912, (decimal)0.0353146625 },
                { 913, (decimal)2.1188801972 },
                { 914, (decimal)127.132779509 },
                { 915, (decimal)61.0237589903 },
                { 916, (decimal)3661.4250925517 },
                { 917, (decimal)219685.537727586 },
                { 918, (decimal)0.2641720373 },
                { 919, (decimal)15.8503222371 },
                { 920, (decimal)951.0196357024 },
                { 921, (decimal)22824.4634425134 },
                { 922, (decimal)0.0013079505 },
                { 923, (decimal)0.0784770431 },
                { 924, (decimal)4.7086211086 },
            };

            var lmin = measures.First(m => m.Id == 907);
            // Example: 60 L/min × 16.66667 (key 903) = 1000.0002 cm³/s. Keys 903 and 909 carry
            // only five decimals here, against ten in the m³/min row.
            lmin.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000166667 },
                { 901, (decimal)0.001 },
                { 902, (decimal)0.06 },
                { 903, (decimal)16.66667 },
                { 904, (decimal)1000 },
                { 905, (decimal)60000 },
                { 906, (decimal)0.01666667 },
                { 907, (decimal)1 },
                { 908, (decimal)60 },
                { 909, (decimal)16.66667 },
                { 910, (decimal)1000 },
                { 911, (decimal)60000 },
                { 912, (decimal)0.0005885778 },
                { 913, (decimal)0.035314677 },
                { 914, (decimal)2.1188800823 },
                { 915, (decimal)1.0170628533 },
                { 916, (decimal)61.0237637473 },
                { 917, (decimal)3661.4263610782 },
                { 918, (decimal)0.0044028682 },
                { 919, (decimal)0.2641720901 },
                { 920, (decimal)15.8503304318 },
                { 921, (decimal)380.4078001234 },
                { 922, (decimal)0.0000217992 },
                { 923, (decimal)0.001307951 },
                { 924, (decimal)0.0784770342 },
            };

            // Several factors in this row stop at seven decimals, for example 0.2777778 for key
            // 903, where the m³/h row carries ten.
            var lh = measures.First(m => m.Id == 908);
            // Example: 1000 L/h × 0.001 (key 902) = 1 m³/h.
            lh.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000002778 },
                { 901, (decimal)0.0000166667 },
                { 902, (decimal)0.001 },
                { 903, (decimal)0.2777778 },
                { 904, (decimal)16.666667 },
                { 905, (decimal)1000 },
                { 906, (decimal)0.0002777778 },
                { 907, (decimal)0.016666667 },
                { 908, (decimal)1 },
                { 909, (decimal)0.2777778 },
                { 910, (decimal)16.666667 },
                { 911, (decimal)1000 },
                { 912, (decimal)0.0000098096 },
                { 913, (decimal)0.0005885779 },
                { 914, (decimal)0.0353146638 },
                { 915, (decimal)0.0169510455 },
                { 916, (decimal)1.0170626071 },
                { 917, (decimal)61.0237653618 },
                { 918, (decimal)0.0000733811 },
                { 919, (decimal)0.0044028676 },
                { 920, (decimal)0.2641721422 },
                { 921, (decimal)6.3401292412 },
                { 922, (decimal)0.0000003633 },
                { 923, (decimal)0.0000217992 },
                { 924, (decimal)0.0013079504 },
            };

            var mlS = measures.First(m => m.Id == 909);
            // Example: 5 mL/s × 0.06 (key 907) = 0.3 L/min.
            mlS.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.000001 },
                { 901, (decimal)0.00006 },
                { 902, (decimal)0.0036 },
                { 903, (decimal)1 },
                { 904, (decimal)60},
                { 905, (decimal)3600 },
                { 906, (decimal)0.001 },
                { 907, (decimal)0.06 },
                { 908, (decimal)3.6 },
                { 909, (decimal)1 },
                { 910, (decimal)60 },
                { 911, (decimal)3600 },
                { 912, (decimal)0.0000353147 },
                { 913, (decimal)0.0021188802 },
                { 914, (decimal)0.1271327795 },
                { 915, (decimal)0.061023759 },
                { 916, (decimal)3.6614250926 },
                { 917, (decimal)219.6855377276 },
                { 918, (decimal)0.000264172 },
                { 919, (decimal)0.0158503222 },
                { 920, (decimal)0.9510196357 },
                { 921, (decimal)22.8244634425 },
                { 922, (decimal)0.000001308 },
                { 923, (decimal)0.000078477 },
                { 924, (decimal)0.0047086211 },
            };

            var mlMin = measures.First(m => m.Id == 910);
            // Example: 120 mL/min × 0.0166666667 (key 909) = 2.000000004 mL/s.
            mlMin.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000000167 },
                { 901, (decimal)0.000001 },
                { 902, (decimal)0.00006 },
                { 903, (decimal)0.0166666667 },
                { 904, (decimal)1 },
                { 905, (decimal)60 },
                { 906, (decimal)0.0000166667 },
                { 907, (decimal)0.001 },
                { 908, (decimal)0.06 },
                { 909, (decimal)0.0166666667 },
                { 910, (decimal)1 },
                { 911, (decimal)60 },
                { 912, (decimal)0.0000005886 },
                { 913, (decimal)0.0000353147 },
                { 914, (decimal)0.0021188797 },
                { 915, (decimal)0.0010170626 },
                { 916, (decimal)0.0610237515 },
                { 917, (decimal)3.6614256288 },
                { 918, (decimal)0.0000044029 },
                { 919, (decimal)0.000264172 },
                { 920, (decimal)0.0158503273 },
                { 921, (decimal)0.380407724 },
                { 922, (decimal)0.0000000218 },
                { 923, (decimal)0.000001308 },
                { 924, (decimal)0.000078477 },
            };

            var mlH = measures.First(m => m.Id == 911);
            // Example: 1000 mL/h × 0.001 (key 908) = 1 L/h.
            mlH.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000000003 },
                { 901, (decimal)0.0000000167 },
                { 902, (decimal)0.000001 },
                { 903, (decimal)0.0002777778 },
                { 904, (decimal)0.0166666667 },
                { 905, (decimal)1 },
                { 906, (decimal)0.0000002778 },
                { 907, (decimal)0.0000166667 },
                { 908, (decimal)0.001 },
                { 909, (decimal)0.0002777778 },
                { 910, (decimal)0.0166666667 },
                { 911, (decimal)1 },
                { 912, (decimal)0.0000000098 },
                { 913, (decimal)0.0000005886 },
                { 914, (decimal)0.0000353147 },
                { 915, (decimal)0.000016951 },
                { 916, (decimal)0.0010170625 },
                { 917, (decimal)0.0610237605 },
                { 918, (decimal)0.0000000734 },
                { 919, (decimal)0.0000044029 },
                { 920, (decimal)0.0002641721 },
                { 921, (decimal)0.0063401287 },
                { 922, (decimal)0.0000000004 },
                { 923, (decimal)0.0000000218 },
                { 924, (decimal)0.000001308 },
            };

            // 1 ft³ = 28.31685 L and 1728 in³. The gallon entries use 7.480519954 gallons per
            // cubic foot.
            var ft3S = measures.First(m => m.Id == 912);
            // Example: 2 ft³/s × 28.31685 (key 906) = 56.6337 L/s.
            ft3S.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.02831685 },
                { 901, (decimal)1.699011 },
                { 902, (decimal)101.94066 },
                { 903, (decimal)28316.85 },
                { 904, (decimal)1699011 },
                { 905, (decimal)101940660 },
                { 906, (decimal)28.31685 },
                { 907, (decimal)1699.011 },
                { 908, (decimal)101940.66 },
                { 909, (decimal)28316.85 },
                { 910, (decimal)1699011 },
                { 911, (decimal)101940660 },
                { 912, (decimal)1 },
                { 913, (decimal)60 },
                { 914, (decimal)3600 },
                { 915, (decimal)1728 },
                { 916, (decimal)103680 },
                { 917, 6220802.418001393m },
                { 918, (decimal)7.480519954 },
                { 919, (decimal)448.8311972382 },
                { 920, (decimal)26929.88037124 },
                { 921, 646316.9076321353m },
                { 922, (decimal)0.0370370395 },
                { 923, (decimal)2.2222226582 },
                { 924, (decimal)133.3333176379 },
            };

            var ft3Min = measures.First(m => m.Id == 913);
            // Example: 100 ft³/min × 28.31685 (key 907) = 2831.685 L/min.
            ft3Min.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0004719474 },
                { 901, (decimal)0.02831685 },
                { 902, (decimal)1.699011 },
                { 903, (decimal)471.9475 },
                { 904, (decimal)28316.85 },
                { 905, (decimal)1699011 },
                { 906, (decimal)0.4719475 },
                { 907, (decimal)28.31685 },
                { 908, (decimal)1699.011 },
                { 909, (decimal)471.9475 },
                { 910, (decimal)28316.85 },
                { 911, (decimal)1699011 },
                { 912, (decimal)0.0166666667 },
                { 913, (decimal)1 },
                { 914, (decimal)60 },
                { 915, (decimal)28.8 },
                { 916, (decimal)1728 },
                { 917, 103680.0403166899m },
                { 918, (decimal)0.1246753326 },
                { 919, (decimal)7.480519954 },
                { 920, (decimal)448.8313395207 },
                { 921, (decimal)10771.9484605356 },
                { 922, (decimal)0.000617284 },
                { 923, (decimal)0.0370370443 },
                { 924, (decimal)2.2222219606 },
            };

            // Key 903 is 28316.85 ÷ 3600 ≈ 7.865792 cm³/s for one ft³/h.
            var ft3H = measures.First(m => m.Id == 914);
            // Example: 50 ft³/h × 0.02831685 (key 902) = 1.4158425 m³/h.
            ft3H.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000078658 },
                { 901, (decimal)0.0004719475 },
                { 902, (decimal)0.02831685 },
                { 903, (decimal)7.865792 },
                { 904, (decimal)471.9475 },
                { 905, (decimal)28316.85 },
                { 906, (decimal)0.007865792 },
                { 907, (decimal)0.4719475 },
                { 908, (decimal)28.31685 },
                { 909, (decimal)7.865792 },
                { 910, (decimal)471.9475 },
                { 911, (decimal)28316.85 },
                { 912, (decimal)0.0002777778 },
                { 913, (decimal)0.0166666667 },
                { 914, (decimal)1 },
                { 915, (decimal)0.48 },
                { 916, (decimal)28.8 },
                { 917, (decimal)1728 },
                { 918, (decimal)0.0020779222 },
                { 919, (decimal)0.1246753326 },
                { 920, (decimal)7.4805223253 },
                { 921, (decimal)179.5324743423 },
                { 922, (decimal)0.0000102881 },
                { 923, (decimal)0.0006172841 },
                { 924, (decimal)0.0370370327 },
            };

            // This row is based on 1 in³ = 16.38706 cm³, and key 912 is 1/1728 rounded to ten
            // places.
            var in3S = measures.First(m => m.Id == 915);
            // Example: 231 in³/s × 0.004329003 (key 918) = 0.999999693 gal/s.
            in3S.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000163871 },
                { 901, (decimal)0.0009832236 },
                { 902, (decimal)0.058993416 },
                { 903, (decimal)16.38706 },
                { 904, (decimal)983.2236 },
                { 905, (decimal)58993.416 },
                { 906, (decimal)0.01638706 },
                { 907, (decimal)0.9832236 },
                { 908, (decimal)58.993416 },
                { 909, (decimal)16.38706 },
                { 910, (decimal)983.2236 },
                { 911, (decimal)58993.416 },
                { 912, (decimal)0.0005787035 },
                { 913, (decimal)0.0347222169 },
                { 914, (decimal)2.0833324858 },
                { 915, (decimal)1 },
                { 916, (decimal)60 },
                { 917, (decimal)3600 },
                { 918, (decimal)0.004329003 },
                { 919, (decimal)0.2597401815 },
                { 920, (decimal)15.5844158314 },
                { 921, (decimal)374.0258519003 },
                { 922, (decimal)0.0000214335 },
                { 923, (decimal)0.001286008 },
                { 924, (decimal)0.0771604566 },
            };

            // Key 915 is 1/60 rounded to 0.0166666667, the usual minute-to-second step.
            var in3Min = measures.First(m => m.Id == 916);
            // Example: 1728 in³/min × 0.0005787036 (key 913) = 0.9999998208 ft³/min.
            in3Min.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000002731 },
                { 901, (decimal)0.0000163871 },
                { 902, (decimal)0.0009832236 },
                { 903, (decimal)0.2731177 },
                { 904, (decimal)16.38706 },
                { 905, (decimal)983.2236 },
                { 906, (decimal)0.0002731177 },
                { 907, (decimal)0.01638706 },
                { 908, (decimal)0.9832236 },
                { 909, (decimal)0.2731177 },
                { 910, (decimal)16.38706 },
                { 911, (decimal)983.2236 },
                { 912, (decimal)0.0000096451 },
                { 913, (decimal)0.0005787036 },
                { 914, (decimal)0.0347222081 },
                { 915, (decimal)0.0166666667 },
                { 916, (decimal)1 },
                { 917, (decimal)60 },
                { 918, (decimal)0.0000721501 },
                { 919, (decimal)0.004329003 },
                { 920, (decimal)0.2597402639 },
                { 921, (decimal)6.2337641983 },
                { 922, (decimal)0.0000003572 },
                { 923, (decimal)0.0000214335 },
                { 924, (decimal)0.0012860076 },
            };

            // Key 900 keeps only two significant digits (0.0000000046) of one in³/h expressed in
            // m³/s.
            var in3H = measures.First(m => m.Id == 917);
            // Example: 3600 in³/h × 0.0002777778 (key 915) = 1.00000008 in³/s.
            in3H.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000000046 },
                { 901, (decimal)0.0000002731 },
                { 902, (decimal)0.0000163871 },
                { 903, (decimal)0.004551961 },
                { 904, (decimal)0.2731177 },
                { 905, (decimal)16.38706 },
                { 906, (decimal)0.000004552 },
                { 907, (decimal)0.0002731177 },
                { 908, (decimal)0.01638706 },
                { 909, (decimal)0.004551961 },
                { 910, (decimal)0.2731177 },
                { 911, (decimal)16.38706 },
                { 912, (decimal)0.0000001608 },
                { 913, (decimal)0.0000096451 },
                { 914, (decimal)0.0005787035 },
                { 915, (decimal)0.0002777778 },
                { 916, (decimal)0.0166666667 },
                { 917, (decimal)1 },
                { 918, (decimal)0.0000012025 },
                { 919, (decimal)0.0000721501 },
                { 920, (decimal)0.0043290044 },
                { 921, (decimal)0.10389607 },
                { 922, (decimal)0.000000006 },
                { 923, (decimal)0.0000003572 },
                { 924, (decimal)0.0000214335 },
            };

            // The gallon here is 231 in³ (3.785412 L), as the key 915 entry shows.
            var galS = measures.First(m => m.Id == 918);
            // Example: 0.5 gal/s × 13.6274832 (key 902) = 6.8137416 m³/h.
            galS.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.003785412 },
                { 901, (decimal)0.22712472 },
                { 902, (decimal)13.6274832 },
                { 903, (decimal)3785.412 },
                { 904, (decimal)227124.72 },
                { 905, (decimal)13627483.2 },
                { 906, (decimal)3.785412 },
                { 907, (decimal)227.12472 },
                { 908, (decimal)13627.4832 },
                { 909, (decimal)3785.412 },
                { 910, (decimal)227124.72 },
                { 911, (decimal)13627483.2 },
                { 912, (decimal)0.1336805471 },
                { 913, (decimal)8.0208345252 },
                { 914, (decimal)481.2499491469 },
                { 915, (decimal)231 },
                { 916, (decimal)13860 },
                { 917, (decimal)831600 },
                { 918, (decimal)1 },
                { 919, (decimal)60 },
                { 920, (decimal)3600 },
                { 921, (decimal)86400 },
                { 922, (decimal)0.0049511317 },
                { 923, (decimal)0.2970679407 },
                { 924, (decimal)17.8240708478 },
            };

            // Key 915 is 3.85 because 231 in³ per gallon ÷ 60 s per minute = 3.85 in³/s.
            var galMin = measures.First(m => m.Id == 919);
            // Example: 10 gal/min × 3.785412 (key 907) = 37.85412 L/min.
            galMin.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000630902 },
                { 901, (decimal)0.003785412 },
                { 902, (decimal)0.22712472 },
                { 903, (decimal)63.0902 },
                { 904, (decimal)3785.412 },
                { 905, (decimal)227124.72 },
                { 906, (decimal)0.0630902 },
                { 907, (decimal)3.785412 },
                { 908, (decimal)227.12472 },
                { 909, (decimal)63.0902 },
                { 910, (decimal)3785.412 },
                { 911, (decimal)227124.72 },
                { 912, (decimal)0.0022280091 },
                { 913, (decimal)0.1336805754 },
                { 914, (decimal)8.0208324858 },
                { 915, (decimal)3.85 },
                { 916, (decimal)231 },
                { 917, (decimal)13860 },
                { 918, (decimal)0.0166666667 },
                { 919, (decimal)1 },
                { 920, (decimal)60 },
                { 921, (decimal)1440 },
                { 922, (decimal)0.0000825189 },
                { 923, (decimal)0.0049511323 },
                { 924, (decimal)0.2970678475 },
            };

            // Key 917 is 231 because one gallon per hour moves 231 cubic inches per hour.
            var galH = measures.First(m => m.Id == 920);
            // Example: 48 gal/h × 24 (key 921) = 1152 gal/d.
            galH.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000010515 },
                { 901, (decimal)0.0000630902 },
                { 902, (decimal)0.003785412 },
                { 903, (decimal)1.051503 },
                { 904, (decimal)63.0902 },
                { 905, (decimal)3785.412 },
                { 906, (decimal)0.001051503 },
                { 907, (decimal)0.0630902 },
                { 908, (decimal)3.785412 },
                { 909, (decimal)1.051503 },
                { 910, (decimal)63.0902 },
                { 911, (decimal)3785.412 },
                { 912, (decimal)0.0000371335 },
                { 913, (decimal)0.0022280096 },
                { 914, (decimal)0.1336805414 },
                { 915, (decimal)0.06416667 },
                { 916, (decimal)3.85 },
                { 917, (decimal)231 },
                { 918, (decimal)0.0002777778 },
                { 919, (decimal)0.0166666667 },
                { 920, (decimal)1 },
                { 921, (decimal)24 },
                { 922, (decimal)0.0000013753 },
                { 923, (decimal)0.0000825189 },
                { 924, (decimal)0.0049511308 },
            };

            // A gallon per day is gallon per hour ÷ 24. For example, 231 in³/h ÷ 24 = 9.625 in³/h.
            var galD = measures.First(m => m.Id == 921);
            // Example: 1440 gal/d × 0.0006944444 (key 919) = 0.999999936 gal/min.
            galD.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0000000438 },
                { 901, (decimal)0.0000026288 },
                { 902, (decimal)0.0001577255 },
                { 903, (decimal)0.043812625 },
                { 904, (decimal)2.6287583 },
                { 905, (decimal)157.7255 },
                { 906, (decimal)0.0000438126 },
                { 907, (decimal)0.0026287583 },
                { 908, (decimal)0.1577255 },
                { 909, (decimal)0.043812625 },
                { 910, (decimal)2.6287583 },
                { 911, (decimal)157.7255 },
                { 912, (decimal)0.0000015472 },
                { 913, (decimal)0.0000928337 },
                { 914, (decimal)0.0055700226 },
                { 915, (decimal)0.0026736113 },
                { 916, (decimal)0.16041667 },
                { 917, (decimal)9.625 },
                { 918, (decimal)0.0000115741 },
                { 919, (decimal)0.0006944444 },
                { 920, (decimal)0.04166667 },
                { 921, (decimal)1 },
                { 922, (decimal)0.0000000573 },
                { 923, (decimal)0.0000034383 },
                { 924, (decimal)0.0002062971 },
            };

            // 1 yd³ = 27 ft³ = 46656 in³ exactly. The metric columns use 0.7645549 m³.
            var ydVs = measures.First(m => m.Id == 922);
            // Example: 0.1 yd³/s × 27 (key 912) = 2.7 ft³/s.
            ydVs.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.7645549 },
                { 901, (decimal)45.873294 },
                { 902, (decimal)2752.39764 },
                { 903, (decimal)764554.9 },
                { 904, (decimal)45873294 },
                { 905, (decimal)2752397640 },
                { 906, (decimal)764.5549 },
                { 907, (decimal)45873.294 },
                { 908, (decimal)2752397.64 },
                { 909, (decimal)764554.9 },
                { 910, (decimal)45873294 },
                { 911, (decimal)2752397640 },
                { 912, (decimal)27 },
                { 913, (decimal)1620 },
                { 914, (decimal)97200 },
                { 915, (decimal)46656 },
                { 916, (decimal)2799360 },
                { 917, (decimal)167961600 },
                { 918, (decimal)201.9740255486 },
                { 919, (decimal)12118.4415329164 },
                { 920, 727106.7224724989m },
                { 921, 17450555.364844482m },
                { 922, (decimal)1 },
                { 923, (decimal)60 },
                { 924, (decimal)3600 },
            };

            // Key 915 is 46656 ÷ 60 = 777.6 in³/s for one yd³/min.
            var ydVm = measures.First(m => m.Id == 923);
            // Example: 2 yd³/min × 764.5549 (key 907) = 1529.1098 L/min.
            ydVm.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.01274258 },
                { 901, (decimal)0.7645549 },
                { 902, (decimal)45.873294 },
                { 903, (decimal)12742.58 },
                { 904, (decimal)764554.9 },
                { 905, (decimal)45873294 },
                { 906, (decimal)12.74258 },
                { 907, (decimal)764.5549 },
                { 908, (decimal)45873.294 },
                { 909, (decimal)12742.58 },
                { 910, (decimal)764554.9 },
                { 911, (decimal)45873294 },
                { 912, (decimal)0.45 },
                { 913, (decimal)27 },
                { 914, (decimal)1620 },
                { 915, (decimal)777.6 },
                { 916, (decimal)46656 },
                { 917, (decimal)2799360 },
                { 918, (decimal)3.3662337591 },
                { 919, (decimal)201.9740255486 },
                { 920, (decimal)12118.4453745416 },
                { 921, 290842.5894140748m },
                { 922, (decimal)0.0166666667 },
                { 923, (decimal)1 },
                { 924, (decimal)60 },
            };

            // Key 912 is 27 ÷ 3600 = 0.0075 ft³/s, exact in decimal.
            var ydVh = measures.First(m => m.Id == 924);
            // Example: 10 yd³/h × 0.7645549 (key 902) = 7.645549 m³/h.
            ydVh.Relations = new Dictionary<int, object> {
                { 900, (decimal)0.0002123764 },
                { 901, (decimal)0.0127425817 },
                { 902, (decimal)0.7645549 },
                { 903, (decimal)212.3764 },
                { 904, (decimal)12742.5817 },
                { 905, (decimal)764554.9 },
                { 906, (decimal)0.2123764 },
                { 907, (decimal)12.7425817 },
                { 908, (decimal)764.5549 },
                { 909, (decimal)212.3764 },
                { 910, (decimal)12742.5817 },
                { 911, (decimal)764554.9 },
                { 912, (decimal)0.0075 },
                { 913, (decimal)0.45 },
                { 914, (decimal)27 },
                { 915, (decimal)12.96 },
                { 916, (decimal)777.6 },
                { 917, (decimal)46656 },
                { 918, (decimal)0.056103896 },
                { 919, (decimal)3.3662337591 },
                { 920, (decimal)201.9740895757 },
                { 921, (decimal)4847.3764902346 },
                { 922, (decimal)0.0002777778 },
                { 923, (decimal)0.0166666667 },
                { 924, (decimal)1 },
            };

            //Measurement FlowRate Fim
            
            Measurements = measures;
        }
    }
}
