/*
 * Holds one patient's name, birth date, address, phone, sex and driver's license as plain strings,
 * passed on exactly as the caller sets them.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO
{
    public class PatientDTO
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// A string, so no date format is imposed here; the caller chooses it.
        /// </summary>
        public string Birthdate { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Zip { get; set; }
        public string Street { get; set; }
        public string StateCode { get; set; }
        public string ZipCode { get; set; }
        public string Phone { get; set; }
        public string SexCode { get; set; }
        public string DriversLicenseNumber { get; set; }
        public string DriversLicenseState { get; set; }
    }
}
