namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    /// <summary>
    /// Groups the identifiers by which a prescriber and the prescriber's organization are known.
    /// </summary>
    public class PrescriberIdentity
    {
        /// <summary>
        /// The ProviderID in Eeprixpert that uniquiely identifies a prescriber.
        /// For Neo Prescribers, this will be the same value as the Prescriber.ExternalID.
        /// </summary>
        public string ProviderId { get; set; }
        
        /// <summary>
        /// SPI:  SureScripts Provider Identity number
        /// </summary>
        public string SPI { get; set; }
        /// <summary>
        /// Stored as a string with no length check here.
        /// </summary>
        public string NPI { get; set; }
        
        /// <summary>
        /// The name of the organization of the prescriber.
        /// </summary>
        public string Organization_Name { get; set; }
        
        /// <summary>
        /// This is the SPI for the organization of the prescriber, and the ID that identifies the organization to Sure Scripts
        /// </summary>
        public string Organization_Id { get; set; }
    }
}
