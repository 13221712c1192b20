namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// A portal account a patient registered by themselves, with the details they entered (birth date as text).
    /// </summary>
    public class IcInteliChartAccountDto
    {
        public string VendorPracticeId { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string BirthDate { get; set; }
        public string Gender { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
    }
}
