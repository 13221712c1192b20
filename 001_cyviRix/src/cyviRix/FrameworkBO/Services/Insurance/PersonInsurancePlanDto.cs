namespace cyviRix.FrameworkBO.Services.Insurance
{
    /// <summary>
    /// A person's insurance plan as the appointment service reads it (the copays by column type).
    /// </summary>
    public class PersonInsurancePlanDto
    {
        public decimal? CopayPrimary { get; set; }
        public decimal? CopaySpecialist { get; set; }
        public decimal? CopayOther { get; set; }
    }
}
