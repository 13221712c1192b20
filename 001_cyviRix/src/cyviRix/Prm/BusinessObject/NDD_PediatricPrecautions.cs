namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A pediatric precaution for a screened drug at the patient's age.</summary>
    public class NDD_PediatricPrecautions : NDD_SeverityRow
    {
        public string MedicationName { get; set; }
        public string Narrative { get; set; }
    }
}
