namespace cyviRix.FrameworkBO.FND.Documents.Models
{
    using System;
    using Neo.Core;

    /// <summary>
    /// Model containing arguments to get visit edu forms.
    /// </summary>
    public class FndEduFormGetArgs
    {
        /// <summary>
        /// Database context.
        /// </summary>
        public ObjectContext ObjectContext { get; set; }

        /// <summary>
        /// Identifies current patient UID.
        /// </summary>
        public Guid PatientUid { get; set; }

        /// <summary>
        /// Identifies current visit.
        /// </summary>
        public Guid VisitUid { get; set; }
    }
}
