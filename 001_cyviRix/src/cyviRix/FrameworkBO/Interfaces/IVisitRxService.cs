/*
 * Prescription work on a visit: adding, changing and editing prescriptions from a
 * SigwriterResultsDto, refill and change flows, repeat sigs, and turning RelVisitMedication rows
 * into display items. The Start... members return a SigwriterResultsDto, while the Finish...
 * members take a patient medication together with a visit medication.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FNC.Rx;
using AppService.Core.Models.Medication;
using AppService.Core.Repositories.Medication;
using AppService.Frameworks.Validation;
using cyviRix.Framework;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
	public interface IVisitRxService
	{
		/// <summary>
		/// repeatSigCnt is the repeat count; problems come back as ValidationResults.
		/// </summary>
		ValidationResults PerformRepeatSig(int repeatSigCnt, MedicationSIG medicationSig, RelVisitMedication relVisitMedication);

        /// <summary>
        /// Add, change and edit all take the same context, server, customer number and Norsavia
        /// util arguments.
        /// </summary>
        CommandResult<RelVisitMedication> AddPrescription(ObjectContext objectContext, Guid currentUserId, ConsentParameters consentParameters, PRMServerContext serverContext, string customerNumber, INorsaviaClientUtil norsaviaClientUtil, Visit visit, SigwriterResultsDto prescription);

        CommandResult<RelVisitMedication> ChangePrescription(ObjectContext objectContext, Guid currentUserId, ConsentParameters consentParameters, PRMServerContext serverContext, string customerNumber, INorsaviaClientUtil norsaviaClientUtil, Visit visit, SigwriterResultsDto prescription);

        /// <summary>
        /// Edit differs from add and change by starting from an existing RelVisitMedication and an
        /// explicit SigWriterType instead of a visit.
        /// </summary>
        CommandResult<RelVisitMedication> EditPrescription(ObjectContext objectContext, Guid currentUserId, ConsentParameters consentParameters, PRMServerContext serverContext, string customerNumber, INorsaviaClientUtil norsaviaClientUtil, RelVisitMedication relVisitMedication, SigWriterType sigType, SigwriterResultsDto prescription);

        /// <summary>
        /// prescriberId may be null, and sigType defaults to SigWriterType.Normal; restrictions
        /// come back as strings.
        /// </summary>
        List<string> EditPrescriptionRestrictionList(ObjectContext objectContext, Guid? prescriberId, SigWriterType sigType = SigWriterType.Normal);

        void FinishRefill(RelPatientMedication relPatientMedication, RelVisitMedication relVisitMedication);

        /// <summary>
        /// Maps a provider's default sig entity to a DTO.
        /// </summary>
        DefaultSigDto GetDefaultSigDtoFromMedication(ProviderDefaultSIG providerDefaultSig);

        string GetPharmacyAddress(RelVisitMedication relVisitMedication);

        /// <summary>
        /// Returns the same entity list type that ProcessRelVisitMedications accepts, so the two
        /// can be chained.
        /// </summary>
        IEntityObjectList<RelVisitMedication> GetRelVisitMedications(Visit visit);

        /// <summary>
        /// The list overload below takes the same base URL and read-only flag for each item.
        /// </summary>
        VisitMedicationItem ProcessRelVisitMedication(string infoButtonBaseUrl, bool readOnly, RelVisitMedication relVisitMedication);

        List<VisitMedicationItem> ProcessRelVisitMedications(string infoButtonBaseUrl, bool readOnly, IEntityObjectList<RelVisitMedication> list);

        /// <summary>
        /// visit defaults to null here, while StartRefillFromPreviousVisit and StartChange require
        /// one.
        /// </summary>
        SigwriterResultsDto StartRefill(ConsentParameters consentParams, SigWriterType sigType, Guid currentUserId, RelPatientMedication relPatientMedication, Visit visit = null);

        SigwriterResultsDto StartRefillFromPreviousVisit(ConsentParameters consentParams, SigWriterType sigType, Guid currentUserId, RelVisitMedication sourceVisitMedication, Visit visit);
		
        /// <summary>
        /// Applies desktop-entered procedure, drug and flags onto an existing RelVisitMedication
        /// and returns nothing.
        /// </summary>
        void ProcessFromDesktop(RelVisitMedication rvm, Guid currentUserId, AppService.Core.Models.Lists.ProcedureDto procedure, DrugDto drug, SigWriterType sigType, bool includeMonograph, bool isSampleGiven);
		
        SigwriterResultsDto StartChange(ConsentParameters consentParams, SigWriterType sigType, Guid currentUserId, RelPatientMedication relPatientMedication, Visit visit);

        void FinishChange(RelPatientMedication relPatientMedication, RelVisitMedication relVisitMedication);
		
        /// <summary>
        /// reducedDetail defaults to false.
        /// </summary>
        List<VisitMedicationItem> GetQueuedMedications(ObjectContext objectContext, Guid patientId, bool reducedDetail = false);
		
        /// <summary>
        /// Returns the MedicationSIG inside a CommandResult after applying the problem list.
        /// </summary>
        CommandResult<MedicationSIG> EditPrescriptionDiagnosis(SigWriterType sigType, MedicationSIG medication, List<AppService.Core.Models.Patients.PatientProblemDiagnosisDto> Problems);
    }
}
