namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A lactation precaution for an ingredient (Description) of a screened drug.</summary>
    public class NDD_LactationPrecautions : NDD_SeverityRow
    {
        public string MedicationName { get; set; }
        public string Description { get; set; }
        public string SeverityLevelDescription { get; set; }
        public string EffectsOnInfant { get; set; }
        public string ExcretionPotential { get; set; }
    }
}
