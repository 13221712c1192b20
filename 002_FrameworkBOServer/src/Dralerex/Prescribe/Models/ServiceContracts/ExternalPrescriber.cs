namespace Dralerex.Prescribe.Models.ServiceContracts
{
    /// <summary>
    /// Represents basic information about an external prescriber. If
    /// a prescriber's full details are needed, then first try to load
    /// the prescriber using one of the available methods in the
    /// PrescriberV2Client. If the prescriber is not found, then this
    /// external information can be used.
    /// </summary>
    public class ExternalPrescriber
    {
        /// <summary>
        /// All values are plain strings with no length or format checks, unlike the validated
        /// prescriber contracts.
        /// </summary>
        public string FirstName { get; set; }
        
        public string LastName { get; set; }
        
        public string NPI { get; set; }
        
        public string AddressLine1 { get; set; }
        
        public string AddressLine2 { get; set; }
        
        public string City { get; set; }
        
        public string State { get; set; }
        
        public string Zip { get; set; }
        
        public string Phone { get; set; }
        
        public string Fax { get; set; }
    }
}
