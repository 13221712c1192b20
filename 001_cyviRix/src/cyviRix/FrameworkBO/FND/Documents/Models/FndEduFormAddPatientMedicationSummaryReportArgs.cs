namespace cyviRix.FrameworkBO.FND.Documents.Models
{
    using System;
    using Neo.Core;
    using cyviRix.Prm.BusinessObject;

    /// <summary>
    /// Model containing arguments to add patient medication summary report.
    /// </summary>
    public class FndEduFormAddPatientMedicationSummaryReportArgs
    {
        /// <summary>
        /// Database context.
        /// </summary>
        public ObjectContext ObjectContext { get; set; }

        /// <summary>
        /// Provider kdb model.
        /// </summary>
        public Provider ProviderKdb { get; set; }

        /// <summary>
        /// Unique identifier of the visit, that report will be added to.
        /// </summary>
        public Guid VisitUid { get; set; }
    }
}
