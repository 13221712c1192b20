namespace cyviRix.FrameworkBO.FND.Documents.Models
{
    using System;
    using Neo.Core;

    /// <summary>
    /// Model containing arguments to get custom attachment group for visit.
    /// </summary>
    public class FndAttachmentPatientVisitAttachmentArgs
    {
        /// <summary>
        /// Database context.
        /// </summary>
        public ObjectContext ObjectContext { get; set; }

        /// <summary>
        /// Identifies current patient.
        /// </summary>
        public Guid PatientUid { get; set; }

        /// <summary>
        /// Identifies current visit.
        /// </summary>
        public Guid VisitUid { get; set; }
    }
}
