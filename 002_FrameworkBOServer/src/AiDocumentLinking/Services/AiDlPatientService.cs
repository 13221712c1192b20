/*
 * Looks up the patient a linked document refers to by passing identifiers from the document's
 * first extracted patient to ProcessorMessageBase.FindPatient. The matching targets are the
 * medical record number, birth date, last name and first name.
 */
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.Framework.InterfaceEngine.MessageAssemblies;
using cyviRix.Prm.BusinessObject;
using Neo;
using Neo.Core;
using System.Linq;
using PatientMatchTargets = cyviRix.FrameworkBO.PatientMatchTargets;

namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    public class AiDlPatientService : IAiDlPatientService
    {
        /// <summary>
        /// Returns either the matched patient with a null reason, or a null patient with the
        /// message FindPatient reported.
        /// </summary>
        public (cyviRix.Prm.BusinessObject.Patient PatientObject, string NotFoundReason) GetPatientByMatchingValues(ObjectContext objectContext, AidlDocumentContext documentContext)
        {
            var pd = new ProcessorMessageBase();
            // The processor is given the caller's object context before FindPatient runs, so its
            // lookup works in that context.
            pd.SetObjectContext(objectContext);
            PatientMatchTargets targets = PopulatePatientMatchTargets(documentContext);
            if (!pd.FindPatient(targets, out cyviRix.Prm.BusinessObject.Patient foundPatient, out string notFoundMessage))
            {
                return (null, notFoundMessage);

            }

            return (foundPatient, null);
        }

        private static PatientMatchTargets PopulatePatientMatchTargets(AidlDocumentContext documentContext)
        {
            // Only the first extracted patient is used. A null context, summary or patient list
            // all lead to the empty-target branch.
            AiDocumentLinking.Models.Patient patient = documentContext?.Summary?.Patients?.FirstOrDefault();
            if (patient == null)
            {
                // Empty targets are still passed to FindPatient rather than returned early, so the
                // not-found reason comes from FindPatient itself.
                return new PatientMatchTargets();
            }

            PatientMatchTargetsBuilder builder = new PatientMatchTargetsBuilder();
            var target = builder
                .WithMedicalRecordNumber(patient.MedicalRecordNumber)
                .WithBirthDate(patient.DateOfBirth)
                .WithLastName(patient.LastName)
                .WithFirstName(patient.FirstName)
                .Build();
            return target;
        }
    }
}
