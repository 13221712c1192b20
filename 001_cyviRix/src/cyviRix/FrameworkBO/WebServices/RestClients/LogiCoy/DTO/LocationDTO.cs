/*
 * Holds one location's identifiers and address as plain strings, none checked or formatted here,
 * so each value is passed on exactly as set.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO
{
    public class LocationDTO
    {
        public string Name { get; set; }
        public string NPI { get; set; }
        public string DEA_Number { get; set; }
        public string NCPDPNumber { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Zip { get; set; }
        /// <summary>
        /// Set separately from Address1, State and Zip; nothing here copies between them.
        /// </summary>
        public string Street { get; set; }
        public string StateCode { get; set; }
        public string ZipCode { get; set; }
    }
}
