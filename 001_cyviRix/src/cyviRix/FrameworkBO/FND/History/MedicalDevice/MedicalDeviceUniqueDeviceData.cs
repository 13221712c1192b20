namespace cyviRix.FrameworkBO.FND.History.MedicalDevice
{
    /// <summary>
    /// Contains data for unique device after scanning from a single barcode.
    /// </summary>
    public class MedicalDeviceUniqueDeviceData
    {
        /// <summary>
        /// Gets or sets a non-serial number identifier. (e.g., -08)
        /// </summary>
        public string DeviceIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the DonationIdentificationNumber.
        /// </summary>
        public string DonationId { get; set; }

        /// <summary>
        /// Gets or sets the ExpirationDate.
        /// </summary>
        public string ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the IssuingAgency.
        /// </summary>
        public string IssuingAgency { get; set; }

        /// <summary>
        /// Gets or sets the LotOrBatchNumber.
        /// </summary>
        public string LotNumber { get; set; }

        /// <summary>
        /// Gets or sets the ManufactureDate.
        /// </summary>
        public string ManufacturingDate { get; set; }

        /// <summary>
        /// Gets or sets the SerialNumber.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the UniqueDeviceIdentifier.
        /// </summary>
        public string UniqueDeviceIdentifier { get; set; }
    }
}
