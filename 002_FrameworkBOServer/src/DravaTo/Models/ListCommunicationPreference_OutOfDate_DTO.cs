/*
 * Data holder for a person's communication preference: its id, opt-out flag, person id, patient
 * name and last modified date.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ListCommunicationPreference_OutOfDate_DTO
    {
        #region Public Properties
        public Guid CommunicationPreferenceUid { get; set; }
        public Boolean OptOut { get; set; }
        public Guid PersonUid { get; set; }
        public string PatientName { get; set; }
        public DateTime LastModifiedDate { get; set; }
        #endregion
    }
}
