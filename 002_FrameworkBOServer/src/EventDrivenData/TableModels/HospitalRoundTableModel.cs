/*
 * Plain data holder for one hospital round row: its id, links to a service site, patient and
 * external type, stay dates, location, notes, inactive flag and last change time.
 */
using System;

namespace FrameworkBO.Server.EventDrivenData.TableModels
{
    public class HospitalRoundTableModel
    {
        public Guid HospitalRoundUid { get; set; }

        public Guid ServiceSiteUid { get; set; }

        public Guid PatientUid { get; set; }

        public string Location { get; set; }

        public DateTime AdmitDate { get; set; }

        public DateTime DischargeDate { get; set; }

        public Guid ExternalTypeUid { get; set; }

        public bool Inactive { get; set; }

        public string Notes { get; set; }

        public DateTime LastModifiedDate { get; set; }
    }
}
