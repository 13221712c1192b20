/*
 * A flat row for a patient's practice-level data, with separate person and patient modification
 * stamps. The first region carries the IHaveAPatient name, but the class implements no interface
 * and uses FirstName, LastName and ExternalID.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Patient_PracticeSettings_OutOfDate_DTO
    {
        #region IHaveAPatient

        public Guid PersonUid { get; set; }
        public bool PersonInacitve { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ExternalID { get; set; }

        #endregion

        public DateTime PersonLastModifiedDate { get; set; }
        public DateTime PatientLastModifiedDate { get; set; }
        public Guid? PatientLastModifiedByUid { get; set; }
        public Guid? PersonLastModifiedByUid { get; set; }

        #region RCopia

        /// <summary>
        /// Non-nullable, so a patient with no recorded transmission reads as DateTime.MinValue.
        /// </summary>
        public DateTime SuccessfulTransmissionTimestamp { get; set; }

        #endregion
    }
}
