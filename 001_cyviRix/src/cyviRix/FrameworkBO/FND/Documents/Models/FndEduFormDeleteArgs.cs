namespace cyviRix.FrameworkBO.FND.Documents.Models
{
    using System;
    using System.Collections.Generic;
    using Neo.Core;
    using cyviRix.Framework.Context;

    /// <summary>
    /// Model containing arguments to delete visit edu form.
    /// </summary>
    public class FndEduFormDeleteArgs
    {
        /// <summary>
        /// Database context.
        /// </summary>
        public ObjectContext ObjectContext { get; set; }

        /// <summary>
        /// Unique identifier of the patient.
        /// </summary>
        public Guid PatientUid { get; set; }

        /// <summary>
        /// Unique identifiers of visit edu forms to delete.
        /// </summary>
        public List<string> VisitEduFormIds { get; set; }

        /// <summary>
        /// Current user created this request.
        /// </summary>
        public CurrentUserDto CurrentUser { get; set; }
    }
}
