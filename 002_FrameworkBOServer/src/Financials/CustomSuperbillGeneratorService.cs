/*
 * Builds a single superbill for one patient account from one diagnosis code and one procedure,
 * with an optional procedure modifier. GenerateSuperbill looks up each referenced record in a
 * sibling ObjectContext and stops at the first one that is missing or empty. It then picks an
 * existing AR batch or creates one through CreateBatchFromName. The private note classes at the
 * bottom carry the request's values into a financial note, which is handed with the batch to
 * FinancialNoteProcessor. Every Superbill then held locally by the sibling context gets the
 * requested status, and the context is saved once.
 */
using Neo.Core;
using Neo.Framework;
using cyviRix.Framework.Reporting;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Financials;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.Financials {

    /// <summary>
    /// Custom superbill generator that takes one diagnosis code and one procedure.
    ///
    /// Inputs include:
    ///  - accountInsuranceUid of the patient's account
    ///  - diagnosis code
    ///  - batch name or batchUid
    ///  - date that the superbill should be rendered
    ///  - procedure and modifier uids
    ///  - providerUid who saw the patient
    ///  - superbillStatusUid to set the status to
    ///  - fallback serviceSiteUid to use if the patient has no service site set
    /// </summary>
    public class CustomSuperbillGeneratorService {
        /// <summary>
        /// Text returned in CustomSuperbillResponse.Message. Each FAILURE_ value names the check in
        /// GenerateSuperbill that stopped processing, while the workflow log usually gets a longer
        /// line that includes the offending uid.
        /// </summary>
        public const string SUCCESS_MESSAGE = "Processed Successfully";
        public const string FAILURE_NO_ACCOUNTINSURANCE_MESSAGE = "AccountInsurance not found. No superbill created.";
        public const string FAILURE_NO_PATIENT_MESSAGE = "Patient not found. No superbill created.";
        public const string FAILURE_NO_PATIENT_SERVICESITEUID_MESSAGE = "Patient.ServiceSiteUid not defined. No superbill created.";
        public const string FAILURE_NO_PROVIDER_MESSAGE = "Provider not found. No superbill created.";
        public const string FAILURE_NO_SUPERBILLSTATUS_MESSAGE = "SuperbillStatus not found. No superbill created.";
        public const string FAILURE_NO_DIAGNOSIS_MESSAGE = "DiagnosisCode not defined in request. No superbill created.";
        public const string FAILURE_NO_PROCEDURE_MESSAGE = "Procedure not found. No superbill created.";
        public const string FAILURE_NO_FINANCIALCENTER_MESSAGE = "FinancialCenter not found. No superbill created.";
        public const string FAILURE_NO_BATCH_INFORMATION = "Must specify either a batch name or a batch uid. Neither were given. No superbill created.";
        public const string FAILURE_BAD_BATCH_INFORMATION = "Given batch uid is not valid. No superbill created.";

        /// <summary>
        /// Input to GenerateSuperbill. Each non-nullable Guid is looked up by a factory, and the
        /// request fails if nothing is found. The two nullable ones choose a path when null: no
        /// BatchUid means a new batch named BatchName, and no ProcedureModifierUid means the
        /// procedure gets no modifier.
        /// </summary>
        public class CustomSuperbillRequest {
            public Guid AccountInsuranceUid { get; set; }

            public DateTime Date { get; set; }

            public string DiagnosisCode { get; set; }

            public string BatchName { get; set; }

            public Guid? BatchUid { get; set; }

            public Guid ProcedureUid { get; set; }

            public Guid ProviderUid { get; set; }

            public Guid SuperbillStatusUid { get; set; }

            /// <summary>
            /// Only read when the patient's own ServiceSiteUid is empty. Guid.Empty here means
            /// there is no fallback, and such a patient then fails the request.
            /// </summary>
            public Guid ServiceSiteUidIfPatientServiceSiteUndefined { get; set; }

            public Guid FinancialCenterUid { get; set; }

            public Guid? ProcedureModifierUid { get; set; }
        }

        /// <summary>
        /// Success is set to true only after the context is saved. SuperbillUidsCreated is filled
        /// just before that save, so on every earlier return it stays an empty list.
        /// </summary>
        public class CustomSuperbillResponse {
            public bool Success {
                get;
                set;
            }
            public string Message {
                get;
                set;
            }
            public IList<Guid> SuperbillUidsCreated {
                get;
                set;
            } = new List<Guid>();
        }

        /// <summary>
        /// Checks run in a fixed order: account insurance, patient, service site, financial center,
        /// provider, status, diagnosis code, procedure, modifier, then batch. Only the first
        /// failure is reported. For example, a request with a bad provider and no diagnosis code
        /// reports only the provider.
        /// </summary>
        public static CustomSuperbillResponse GenerateSuperbill(ObjectContext objectContext, CustomSuperbillRequest request, WorkflowLog workflowLog = null) {
            WorkflowLog workflow = WorkflowLog.Create("CustomSuperbillGeneratorService.GenerateSuperbill", workflowLog);
            // Starts as a failure, so every early return below reports Success false without
            // having to set it.
            CustomSuperbillResponse response = new CustomSuperbillResponse() {
                Success = false,
                Message = "Unprocessed"
            };

            // All lookups and new objects live in this sibling context, and SaveChanges is called
            // on it only at the very end. An early return therefore leaves the new batch, the
            // fallback service site and any processor output unsaved.
            using(ObjectContext tempContext = objectContext.CreateSiblingContext()) {
                var accountInsurance = new AccountInsuranceFactory(tempContext).FindObject(request.AccountInsuranceUid);
                if(accountInsurance == null) {
                    workflow.Add(string.Format("AccountInsurance {0} not found. No superbill created.", request.AccountInsuranceUid), true);
                    response.Message = FAILURE_NO_ACCOUNTINSURANCE_MESSAGE;
                    return response;
                }

                // The patient is reached through the account that owns this insurance; the request
                // itself never names a patient.
                var patientPersonUid = accountInsurance.AccountPeriod.Account.PersonUid;
                var patient = new PatientFactory(tempContext).FindObject(patientPersonUid);
                if(patient == null) {
                    workflow.Add(string.Format("Patient {0} not found. No superbill created.", patientPersonUid), true);
                    response.Message = FAILURE_NO_PATIENT_MESSAGE;
                    return response;
                }

                // The fallback is written onto the patient object in tempContext, so it becomes
                // one of the changes saved at the end when processing succeeds.
                if(patient.ServiceSiteUid.IsEmpty() && request.ServiceSiteUidIfPatientServiceSiteUndefined != Guid.Empty) {
                    workflow.Add($"ServiceSiteUidIfPatientServiceSiteUndefined {request.ServiceSiteUidIfPatientServiceSiteUndefined} used since patient.ServiceSiteUid not defined", true);
                    patient.ServiceSiteUid = request.ServiceSiteUidIfPatientServiceSiteUndefined;
                }

                // Reached with an empty site only when the patient had none and the request's
                // fallback was Guid.Empty.
                if(patient.ServiceSiteUid.IsEmpty()) {
                    workflow.Add("patient.ServiceSiteUid not defined. No superbill created.", true);
                    response.Message = FAILURE_NO_PATIENT_SERVICESITEUID_MESSAGE;
                    return response;
                }

                var financialCenter = new FinancialCenterFactory(tempContext).FindObject(request.FinancialCenterUid);
                if(financialCenter == null) {
                    workflow.Add(string.Format("FinancialCenter {0} not found. No superbill created.", request.FinancialCenterUid), true);
                    response.Message = FAILURE_NO_FINANCIALCENTER_MESSAGE;
                    return response;
                }

                var provider = new ProviderFactory(tempContext).FindObject(request.ProviderUid);
                if(provider == null) {
                    workflow.Add(string.Format("Provider {0} not found. No superbill created.", request.ProviderUid), true);
                    response.Message = FAILURE_NO_PROVIDER_MESSAGE;
                    return response;
                }

                var superbillStatus = new ListSuperbillStatusFactory(tempContext).FindObject(request.SuperbillStatusUid);
                if(superbillStatus == null) {
                    workflow.Add(string.Format("SuperbillStatus {0} not found. No superbill created.", request.SuperbillStatusUid), true);
                    response.Message = FAILURE_NO_SUPERBILLSTATUS_MESSAGE;
                    return response;
                }

                if(string.IsNullOrEmpty(request.DiagnosisCode)) {
                    workflow.Add("request.DiagnosisCode not defined in request. No superbill created.", true);
                    response.Message = FAILURE_NO_DIAGNOSIS_MESSAGE;
                    return response;
                }

                // The same text is stored as both Code and Code10, and the class reports CodeType
                // ICD10. Its format is not checked here.
                var diagnosisCode = new CustomSuperbillFinancialNoteDiagnosis {
                    FinancialNoteDiagnosisUid = Guid.NewGuid(),
                    Code = request.DiagnosisCode,
                    Code10 = request.DiagnosisCode
                };

                var procedure = new ListProcedureFactory(tempContext).FindObject(request.ProcedureUid);
                if(procedure == null) {
                    workflow.Add(string.Format("Procedure {0} not found. No superbill created.", request.ProcedureUid), true);
                    response.Message = FAILURE_NO_PROCEDURE_MESSAGE;
                    return response;
                }

                // The modifier is only checked for existence here; the request's uid itself is
                // what goes on the procedure line further down.
                if(request.ProcedureModifierUid != null) {
                    var procedureModifier = new ListProcedureModifierFactory(tempContext).FindObject(request.ProcedureModifierUid);
                    if(procedureModifier == null) {
                        workflow.Add(string.Format("Procedure modifier {0} not found. No superbill created.", request.ProcedureModifierUid), true);
                        return response;
                    }
                }

                // Example: BatchName "" with BatchUid null fails here, while BatchName "Walk-in"
                // with BatchUid null goes on to create a batch named Walk-in.
                if(string.IsNullOrEmpty(request.BatchName) && (request.BatchUid == null || request.BatchUid == Guid.Empty)) {
                    workflow.Add(FAILURE_NO_BATCH_INFORMATION, true);
                    response.Message = FAILURE_NO_BATCH_INFORMATION;
                    return response;
                }

                ARBatch ARBatchObject = null;
                // A null BatchUid creates a new batch dated with the request's Date and owned by
                // the provider's person uid. That batch exists only in tempContext until the final
                // save.
                if(request.BatchUid == null) {
                    ARBatchObject = CreateBatchFromName(request.Date, request.BatchName, provider.PersonUid, tempContext);
                    workflow.Add(string.Format("Batch {0} {1} created.", ARBatchObject.Name, ARBatchObject.ARBatchUid), true);
                } else {
                    ARBatchObject = new ARBatchFactory(tempContext).FindObject(request.BatchUid);
                    if(ARBatchObject == null) {
                        workflow.Add(string.Format("BatchUid, {0}, was not found in batch table. No superbill created.", request.BatchUid), true);
                        response.Message = FAILURE_BAD_BATCH_INFORMATION;
                        return response;
                    }
                    workflow.Add(string.Format("Batch {0} {1} re-used.", ARBatchObject.Name, ARBatchObject.ARBatchUid), true);
                }

                // The procedure line points at the same diagnosis object as the note, in slot 0.
                // The procedure class fixes its Units at 1.
                var procedureFinancialNote = new CustomSuperbillFinancialNoteProcedure {
                    FinancialNoteProcedureUid = Guid.NewGuid(),
                    ChargeDate = request.Date,
                    ProcedureUid = procedure.ProcedureUid,
                    DiagnosisList = new SortedDictionary<int, IFinancialNoteDiagnosis>() { { 0, diagnosisCode } },
                };

                // ProcedureModifierList stays null when no modifier was requested.
                if(request.ProcedureModifierUid != null) {
                    var modifier = new CustomSuperbillFinancialNoteProcedureModifier(request.ProcedureModifierUid.Value);
                    procedureFinancialNote.ProcedureModifierList = new SortedDictionary<int, IFinancialNoteProcedureModifier>() { { 0, modifier } };
                }

                // The one provider from the request fills both the claiming and the rendering
                // role. Appointment, case, referral and the other getter-only members take the
                // note class's fixed empty or default values.
                var financialNote = new CustomSuperbillFinancialNote {
                    FinancialNoteUid = Guid.NewGuid(),
                    ChargeDate = new NeoDate(request.Date),
                    PatientUid = patient.PersonUid,
                    AccountUid = accountInsurance.AccountPeriod.AccountUid,
                    FinancialCenterUid = financialCenter.FinancialCenterUid,
                    ServiceSiteUid = patient.ServiceSiteUid,
                    ClaimingProviderUid = provider.PersonUid,
                    RenderingProviderUid = provider.PersonUid,
                    DiagnosisList = new SortedDictionary<int, IFinancialNoteDiagnosis>() { { 0, diagnosisCode } },
                    ProcedureList = new SortedDictionary<int, IFinancialNoteProcedure>() { { 0, procedureFinancialNote } }
                };

                // The loop below treats every Superbill held locally by tempContext after this
                // call as created by it.
                new FinancialNoteProcessor().Execute(tempContext, financialNote, ARBatchObject);

                // The status is applied here, after processing, because the note's
                // TargetSuperbillStatusUid has no setter and stays at its default.
                foreach(var superbill in tempContext.GetAllLocalObjects<Superbill>())
                {
                    superbill.SuperbillStatusUid = superbillStatus.SuperbillStatusUid;
                    response.SuperbillUidsCreated.Add(superbill.SuperbillUid);
                    workflow.Add(string.Format("Superbill {0} created and changed to status {1} {2}.", 
                        superbill.SuperbillUid,
                        superbillStatus.Name,
                        superbillStatus.SuperbillStatusUid), true);
                }
                // One SaveChanges on tempContext covers the new batch, any fallback service site,
                // the processor's records and the status changes together.
                tempContext.SaveChanges(true, 30);

                response.Success = true;
                response.Message = SUCCESS_MESSAGE;
                return response;
            }
        }

        ///<summary>
        ///Create a new batch with the given information.
        ///
        ///This does not save the batch - it adds it to the ObjectContext and relies on some parent context to save it.
        ///</summary>
        public static ARBatch CreateBatchFromName(DateTime GLDate, string BatchName, Guid OwnerUid, ObjectContext saveContext) {
            var newARBatch = new ARBatchFactory(saveContext).CreateObject();
            newARBatch.GLDate = GLDate;
            newARBatch.Name = BatchName;
            newARBatch.OwnerUid = OwnerUid;
            return newARBatch;
        }

        /// <summary>
        /// Adapter that presents the request's values as an IFinancialNote. Members without setters
        /// return Guid.Empty, null, an empty dictionary or their type's default, so the processor
        /// sees no appointment, case, referral, authorization or hospitalization data.
        /// </summary>
        private class CustomSuperbillFinancialNote : IFinancialNote {
            public Guid FinancialNoteUid { get; set; }
            public NeoDate ChargeDate { get; set; }
            public Guid PatientUid { get; set; }
            public Guid AccountUid { get; set; }
            public Guid AppointmentUid { get { return Guid.Empty; } }
            public Guid PatientCaseUid { get { return Guid.Empty; } }
            public Guid FinancialCenterUid { get; set; }
            public Guid ServiceSiteUid { get; set; }
            public Guid ClaimingProviderUid { get; set; }
            public Guid RenderingProviderUid { get; set; }
            public Guid ReferredByProviderUid { get { return Guid.Empty; } }
            public Guid ReferralSourceUid { get { return Guid.Empty; } }
            public bool? Emergency { get { return null; } }
            public bool? ABN { get { return null; } }
            public SortedDictionary<int, IFinancialNoteDiagnosis> DiagnosisList { get; set; }
            public SortedDictionary<int, IFinancialNoteProcedure> ProcedureList { get; set; }
            public string Notes { get; }
            public Guid SupervisingProviderUid { get; }
            public NeoDate ReferringDate { get; }
            /// <summary>
            /// Each read returns a new empty dictionary.
            /// </summary>
            public SortedDictionary<int, string> PriorAuthorizationCodeList { get { return new SortedDictionary<int, string>(); } }
            public NeoDate HospitalizationStartDate { get; }
            public NeoDate HospitalizationEndDate { get; }
            public NeoDate OnsetDate { get; }
            public NeoDate RelatedCauseDate { get; }
            public Guid RelatedCauseUid { get; }
            public string RelatedCauseState { get; }
            public Guid TargetSuperbillStatusUid { get; }
        }

        /// <summary>
        /// GenerateSuperbill fills only FinancialNoteDiagnosisUid, Code and Code10; Code9 and both
        /// descriptions stay null.
        /// </summary>
        private class CustomSuperbillFinancialNoteDiagnosis : IFinancialNoteDiagnosis, IDiagnosis {
            public Guid FinancialNoteDiagnosisUid { get; set; }
            public string Code { get; set; }
            public DiagnosisCodeType CodeType { get { return DiagnosisCodeType.ICD10; } }
            public string Code9 { get; set; }
            public string Code10 { get; set; }
            public string CodeDescription { get; set; }
            public string FullDescription { get; set; }
        }

        private class CustomSuperbillFinancialNoteProcedure : IFinancialNoteProcedure {
            public Guid FinancialNoteProcedureUid { get; set; }
            public NeoDate ChargeDate { get; set; }
            /// <summary>
            /// Every procedure line built here is billed as exactly one unit.
            /// </summary>
            public int Units { get { return 1; } }
            public Guid ProcedureUid { get; set; }
            public string FullDescription { get; set; }
            public SortedDictionary<int, IFinancialNoteDiagnosis> DiagnosisList { get; set; }
            public SortedDictionary<int, IFinancialNoteProcedureModifier> ProcedureModifierList { get; set; }
        }

        /// <summary>
        /// Its own uid is generated once per instance, when it is constructed. Both values are
        /// exposed only through explicit interface members, so they can be read only through an
        /// IFinancialNoteProcedureModifier reference.
        /// </summary>
        private class CustomSuperbillFinancialNoteProcedureModifier : IFinancialNoteProcedureModifier {
            private Guid _procedureModifierUid = Guid.Empty;
            private Guid _financialNoteProcedureModifierUid = Guid.NewGuid();

            public CustomSuperbillFinancialNoteProcedureModifier(Guid procedureModifierUid) {
                _procedureModifierUid = procedureModifierUid;
            }

            Guid IFinancialNoteProcedureModifier.FinancialNoteProcedureModifierUid {
                get {
                    return _financialNoteProcedureModifierUid;
                }
            }

            Guid IFinancialNoteProcedureModifier.ProcedureModifierUid {
                get {
                    return _procedureModifierUid;
                }
            }
        }
    }
}
