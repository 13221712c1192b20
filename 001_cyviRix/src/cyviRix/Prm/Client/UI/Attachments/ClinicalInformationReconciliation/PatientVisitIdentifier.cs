/*
 * Holds the patient, visit, provider and visit date that identify one visit during reconciliation.
 * The setters are protected, so only this class and its subclasses can change the values. A null
 * visitDate leaves VisitDate at default(DateTime), which is DateTime.MinValue.
 */
using System;
using Neo.Core;

namespace cyviRix.Prm.Client.UI.Attachments.ClinicalInformationReconciliation
{
    public class PatientVisitIdentifier
    {
        public Guid PatientUid { get; protected set; }
        public DateTime VisitDate { get; protected set; }
        public Guid VisitUid { get; protected set; }
        public Guid ProviderUid { get; protected set; }

        public PatientVisitIdentifier(Guid patientUid, DateTime? visitDate, Guid visitUid, Guid providerUid)
        {
            PatientUid = patientUid;
            if (visitDate.HasValue)
            {
                VisitDate = visitDate.Value;
            }
            VisitUid = visitUid;
            ProviderUid = providerUid;
        }
    }
}
