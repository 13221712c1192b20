namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A geriatric precaution for a screened drug, with the lists (BEERS, HEDIS, STOPP) that name it ("Y").</summary>
    public class NDD_GeriatricPrecautions : NDD_SeverityRow
    {
        public string MedicationName { get; set; }
        public string Narrative { get; set; }
        public string BEERSIndicator { get; set; }
        public string HEDISIndicator { get; set; }
        public string STOPPIndicator { get; set; }
    }
}
