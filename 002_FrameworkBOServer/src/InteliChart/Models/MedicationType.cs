namespace FrameworkBO.Server.InteliChart.Models
{
    // these are lined up with RelPatientMedication.Status db seeded values
    public enum MedicationType
    {
        /// <summary>
        /// Must match the seeded medication status values.
        /// </summary>
        OTC = 1,
        Prescription = 2,
        Unknown = 3
    }
}
