namespace cyviRix.FrameworkBO.FND.History.MedicalDevice
{
    /// <summary>
    /// Contains data for a shared/similar device after scanning from a single barcode.
    /// </summary>
    public class MedicalDeviceData
    {
        /// <summary>
        /// Gets or sets the medical device brand name.
        /// </summary>
        public string BrandName { get; set; }

        /// <summary>
        /// Gets or sets the medical device company name.
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether contains natural rubber latex.
        /// </summary>
        public string ContainsNaturalRubberLatex { get; set; }

        /// <summary>
        /// Gets or sets the medical device description.
        /// </summary>
        public string DeviceDescription { get; set; }

        /// <summary>
        /// Gets or sets the health care professional status.
        /// </summary>
        public string DeviceHctp { get; set; }

        /// <summary>
        /// Gets or sets the name of the Device.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets the medical device model number.
        /// </summary>
        public string ModelNumber { get; set; }

        /// <summary>
        /// Gets or sets the MRI safety status.
        /// </summary>
        public string MriSafetyStatus { get; set; }
        
        /// <summary>
        /// Gets or sets the ExpirationDate.
        /// </summary>
        public string ExpirationDate { get; set; }
    }
}
