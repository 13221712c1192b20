namespace cyviRix.FrameworkBO.FND.History.MedicalDevice
{
    using System;
    using System.Collections.Generic;

    using cyviRix.FrameworkBO.Repositories.Models;

    /// <summary>
    /// The medical device entity mapping data.
    /// </summary>
    public class MedicalDeviceEntityMappingData
    {
        /// <summary>
        /// The medical device record to retrieve items from DAL.
        /// </summary>
        public PatientMedicalDeviceHistoryDto PatientMedicalDeviceHistoryDto { get; set; }

        /// <summary>
        /// The visit date of the requested device add.
        /// </summary>
        public DateTime? VisitDate { get; set; }

        /// <summary>
        /// The dictionary of Group UID and first created on dates.
        /// </summary>
        public Dictionary<Guid, DateTime> GroupCreatedDates { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MedicalDeviceEntityMappingData"/> class.
        /// </summary>
        public MedicalDeviceEntityMappingData()
        {
            // Starts empty rather than null so callers can add or look up group creation dates
            // without a null check; entries are keyed by group UID, one date per group.
            this.GroupCreatedDates = new Dictionary<Guid, DateTime>();
        }
    }
}
