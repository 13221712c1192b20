/*
 * Records an incoming medical-history item as a new diagnosis row for the person and saves it with
 * an audit entry. ApplyChanges rejects a missing person, a missing update or a blank disease name,
 * and any exception becomes false.
 */
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using log4net.Core;
using Neo.Core;
using Neo.Framework;
using System;
using System.Security.Authentication;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public class IcMessageUpdatlanleRialHistory : IIcMessageUpdate<MedicalHistoryUpdateDto>
    {
        public bool ApplyChanges(ObjectContext objectContext, Person localPerson, MedicalHistoryUpdateDto updateDto)
        {
            try
            {
                if (localPerson == null || updateDto == null || String.IsNullOrWhiteSpace(updateDto.SourceDisease))
                    return false;

                ApplyPatientMedicalHistoryChanges(objectContext, localPerson, updateDto);

                // The new row is persisted only by this save.
                objectContext.SaveChangesWithAudit("IcPolling", "Patient Medical History Update");
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Always creates a new row without looking for an existing one, so each call adds another
        /// diagnosis. Only the disease name and diagnosis date come from the update, and the status
        /// is always active.
        /// </summary>
        private void ApplyPatientMedicalHistoryChanges(
            ObjectContext objectContext,
            Person localPerson,
            MedicalHistoryUpdateDto incominMedicalHistoryChanges)
        {
            PatientProblemDiagnosisHistoryFactory patientProblemFactory = new PatientProblemDiagnosisHistoryFactory(objectContext);

            PatientProblemDiagnosisHistory problemRow = patientProblemFactory.CreateObject();
            problemRow.IsCurrentHistoryRow = true;
            problemRow.IsPatientProblem = false; // it's a diagnosis, not a problem
            problemRow.IsPatientInput = true;

            problemRow.PatientUid = localPerson.PersonUid;
            problemRow.Name = incominMedicalHistoryChanges.SourceDisease;
            problemRow.ActiveDate = incominMedicalHistoryChanges.DiagnosisDate;
            problemRow.ProblemStatusUid = SystemGuid.ProblemDiagnosisStatusActive;
            // Each row gets a fresh GroupingUid, so it starts a group of its own.
            problemRow.GroupingUid = Guid.NewGuid();
            // The modifying user comes from the current session, not from the update.
            problemRow.LastModifiedByUid = cyviRix.Framework.Security.SecurityManager.GetSessionUserPRMUid();
        }
    }


}
