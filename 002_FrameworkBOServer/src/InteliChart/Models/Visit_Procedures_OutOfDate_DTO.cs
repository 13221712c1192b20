/*
 * A flat row for one procedure on a visit. It carries the patient and provider identity, the
 * procedure code and description, the associated diagnosis, modifiers, the service date and a
 * last-modified date. Implements IHaveAPatient.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Visit_Procedures_OutOfDate_DTO : IHaveAPatient
    {
        public Guid VisitProcedureUid { get; set; }

        #region IHaveAPatient

        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }

        #endregion

        public Guid ProviderUid { get; set; }
        public string ProviderFirstName { get; set; }
        public string ProviderLastName { get; set; }
        /// <summary>
        /// This is the same as the vendor encounter id
        /// </summary>
        public Guid VisitUid { get; set; }
        /// <summary>
        /// Code, descriptions, modifiers and ServiceDate are all strings, so no format is enforced
        /// here.
        /// </summary>
        public string Code { get; set; }
        public string SourceCodeType { get; set; }
        public string SourceCodeDescription { get; set; }
        public string AssociatedDxCode { get; set; }
        public string AssociatedDxDescDescription { get; set; }
        public string ProcedureModifers { get; set; }
        public string ServiceDate { get; set; }
        /// <summary>
        /// Non-nullable, so a missing date reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastModifiedDate { get; set; }
    }
}
