namespace cyviRix.FrameworkBO.FND.History.MedicalDevice
{
    using System.Collections.Generic;

    using AppService.Core.Models.FND.History;
    using AppService.Core.Models.History;

    /// <summary>
    /// Groups individual values mapped from Xml file.
    /// </summary>
    public class MedicalDeviceMappingData
    {
        /// <summary>
        /// Gets or sets the medical device data.
        /// </summary>
        public MedicalDeviceData MedicalDeviceData { get; set; }

        /// <summary>
        /// Gets or sets the medical device entity.
        /// </summary>
        public MedicalDeviceEntityDto MedicalDeviceEntityDto { get; set; }

        /// <summary>
        /// Gets or sets the medical device statuses.
        /// </summary>
        public IList<MedicalDeviceStatusDto> MedicalDeviceStatuses { get; set; }

        /// <summary>
        /// Gets or sets the data unique to ScannedUdiRecord, like Lot/Batch number, Serial number, Expiration date, etc.
        /// </summary>
        public MedicalDeviceUniqueDeviceData MedicalDeviceUniqueDeviceData { get; set; }
    }
}
