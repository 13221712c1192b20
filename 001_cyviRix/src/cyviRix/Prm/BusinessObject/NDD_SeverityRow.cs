using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Medication;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// A drug database finding that carries the database's severity level ("1" the most severe): its severity on
    /// the normalized scale, and the highest of a list of them.
    /// </summary>
    public abstract class NDD_SeverityRow
    {
        public string SeverityLevel { get; set; }
        public string SeverityDescription { get; set; }

        /// <summary>The level as the database ranks it: 1 contraindicated, 2 severe, 3 moderate, anything else minor.</summary>
        protected virtual NormalizedSeverityLevel Normalized
        {
            get
            {
                switch ((SeverityLevel ?? string.Empty).Trim())
                {
                    case "1": return NormalizedSeverityLevel.Contraindicated;
                    case "2": return NormalizedSeverityLevel.Severe;
                    case "3": return NormalizedSeverityLevel.Moderate;
                    default: return NormalizedSeverityLevel.Minor;
                }
            }
        }

        public NddDrugScreeningResults.FindingSeverity GetSeverity()
        {
            NormalizedSeverityLevel level = Normalized;
            return new NddDrugScreeningResults.FindingSeverity
            {
                Description = SeverityDescription,
                NormalizedSeverity = level,
                Severity = level.ToString(),
                ShortDescription = level.ToString()
            };
        }

        /// <summary>The severity of the most severe row; null for no rows.</summary>
        public static NddDrugScreeningResults.FindingSeverity GetHighestSeverity<T>(IEnumerable<T> rows) where T : NDD_SeverityRow
        {
            return rows?.Select(r => r.GetSeverity()).OrderByDescending(s => s.NormalizedSeverity).FirstOrDefault();
        }
    }
}
