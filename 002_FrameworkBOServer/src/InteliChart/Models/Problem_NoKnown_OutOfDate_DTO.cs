/*
 * A flat row for a patient's "no known problem" entry. The patient is identified by VendorPersonId
 * and by the name and external id kept for IHaveAPatient.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Problem_NoKnown_OutOfDate_DTO : IHaveAPatient
    {
        #region IHaveAPatient

        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }

        #endregion

        #region Properties

        public Guid VendorProblemId { get; set; }
        /// <summary>
        /// Both dates here are non-nullable, so missing values read as DateTime.MinValue. The
        /// provider and encounter ids may be null.
        /// </summary>
        public DateTime ReportedDate { get; set; }
        public Guid VendorPersonId { get; set; }
        public Guid? VendorProviderId { get; set; }
        public Guid? VendorEncounterId { get; set; }
        public DateTime VendorModifyDate { get; set; }

        #endregion
    }
}
