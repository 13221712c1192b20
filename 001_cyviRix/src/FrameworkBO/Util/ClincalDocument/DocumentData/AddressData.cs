namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>A postal address; Use is the HL7 address use ("H" home, "WP" work place).</summary>
    public class AddressData
    {
        public string StreetAddress1 { get; set; }
        public string StreetAddress2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string Country { get; set; }
        public string Use { get; set; }
    }
}
