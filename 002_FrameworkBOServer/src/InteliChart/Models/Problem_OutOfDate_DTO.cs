/*
 * A flat row for one patient problem or diagnosis. It carries the patient identity, the provider
 * and visit ids, diagnosis codes and text, status and deletion flags, and the problem's
 * last-modified date. Implements IHaveAPatient.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Problem_OutOfDate_DTO : IHaveAPatient
    {
        #region IHaveAPatient

        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }

        #endregion

        #region Properties

        public Guid PatientProblemDiagnosisHistoryUid { get; set; }
        public Guid GroupingUid { get; set; }
        /// <summary>
        /// Null when the problem has no provider or visit attached.
        /// </summary>
        public Guid? ProviderUid { get; set; }
        public Guid? VisitUid { get; set; }

        public string SNOMEDProblemStatusTypeCtCode { get; set; }
        public string FromChargePrimaryDxDescription { get; set; }
        public string PrimaryDxCode { get; set; }
        public string ObservationValueCodeSystem { get; set; }
        public string PrimaryDxSnomed { get; set; }
        public DateTime ReportedDate { get; set; }
        /// <summary>
        /// AgeAtOnset and EndDate are strings, not numbers or dates, so no parsing happens here.
        /// </summary>
        public string AgeAtOnset { get; set; }
        public string EndDate { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// RCopia Active = 1, Inactive = 2, Resolved = 3
        /// </summary>
        public int ProblemStatus { get; set; }

        public DateTime ProblemLastModifiedDateTime { get; set; }

        #endregion
    }
}
