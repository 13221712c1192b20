using AppService.Core.Models.Medication;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A pregnancy precaution for a screened drug, with the FDA-assigned severity level (a letter, X the most severe).</summary>
    public class NDD_PregnancyPrecautions : NDD_SeverityRow
    {
        public string MedicationName { get; set; }
        public string Narrative { get; set; }
        public string Severity_Level { get; set; }

        protected override NormalizedSeverityLevel Normalized
        {
            get
            {
                switch ((Severity_Level ?? string.Empty).Trim().ToUpperInvariant())
                {
                    case "X": return NormalizedSeverityLevel.Contraindicated;
                    case "D": return NormalizedSeverityLevel.Severe;
                    case "C": return NormalizedSeverityLevel.Moderate;
                    default: return NormalizedSeverityLevel.Minor;
                }
            }
        }
    }
}
