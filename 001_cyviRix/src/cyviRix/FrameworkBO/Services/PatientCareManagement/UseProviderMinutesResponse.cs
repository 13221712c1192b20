using System;

namespace cyviRix.FrameworkBO.Services.PatientCareManagement
{
    /// <summary>
    /// The superbill statuses care-management review gives auto-created superbills: valid, or with an
    /// inactive diagnosis.
    /// </summary>
    public class UseProviderMinutesResponse
    {
        public Guid? ValidSuperbillStatusUid { get; set; }
        public Guid? InactiveDiagnosisSuperbillStatusUid { get; set; }
    }
}
