/*
 * Changes a patient's prescription from medication history through a completed RxChange visit
 * dated today. StartChangePrescriptionFromHistoryOnly loads the patient medication with its SIG
 * and originating visit, finds or creates that change visit, and returns a prefilled
 * SigwriterResultsDto built from a clone of the old SIG. ChangePrescriptionFromHistoryOnly repeats
 * the lookup and visit step and passes the edited prescription to the visit Rx service. It then
 * links the new visit medication to a patient medication and marks the old SIG as revised, ending
 * it yesterday. UpdateExistingRelVisitMedication copies DTO fields onto an existing visit
 * medication's SIG, resolving referenced entities by id in the same ObjectContext.
 */
using System;
using System.Linq;
using AppService.Core.Models.Common;
using AppService.Core.Models.Medication;
using AppService.Core.Repositories.Medication;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.Visit;
using Ionic.Zip;
using Neo;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeClientService : IPrescribeClientService
    {
        /// <summary>
        /// Each reference field follows one pattern. When the DTO carries it, the entity is looked
        /// up by id in rvm's context and assigned only if found, so an unknown id leaves the
        /// previous value unchanged. When the DTO field is null, the foreign key is cleared to
        /// Guid.Empty. Scalar fields are copied unconditionally, nulls included.
        /// </summary>
        private void UpdateExistingRelVisitMedication(RelVisitMedication rvm, SigwriterResultsDto queuedVisitPrescription)
        {
            rvm.MedicationSIG.AdministeredDateTime = queuedVisitPrescription.AdministeredDateTime;
            rvm.MedicationSIG.AuthorCode = queuedVisitPrescription.AuthorCode;


            if (queuedVisitPrescription.Category != null)
            {
                var mc = new ListMedicationCategoryFactory(rvm.Context).FindFirst("MedicationCategoryUid={0}", queuedVisitPrescription.Category.Id);
                if (mc != null)
                {
                    rvm.MedicationSIG.MedicationCategory = mc;
                }
            }
            else
            {
                rvm.MedicationSIG.MedicationCategoryUid = Guid.Empty;
            }

            rvm.MedicationSIG.ExpirationDate = queuedVisitPrescription.ExpirationDate;
            rvm.MedicationSIG.Initials = queuedVisitPrescription.Initials;
            rvm.MedicationSIG.IsAdministered = queuedVisitPrescription.IsAdministered;
            rvm.MedicationSIG.IsMaintenanceDrug = queuedVisitPrescription.IsMaintenanclanleRiation;
            rvm.MedicationSIG.IsHighRiskDrug = queuedVisitPrescription.IsHighRiskMedication;
            rvm.MedicationSIG.LotNumber = queuedVisitPrescription.LotNumber;
            // Dereferences MedicationConsentInfo without a check, so the SIG must already carry
            // consent info or this line throws.
            rvm.MedicationSIG.MedicationConsentInfo.HowDiscussed = queuedVisitPrescription.MedicationConsentInfoHowDiscussed;

            if (queuedVisitPrescription.MedicationFundingSource != null)
            {
                var mfs = new ListMedicationFundingSourceFactory(rvm.Context).FindFirst("MedicationFundingSourceUid={0}", queuedVisitPrescription.MedicationFundingSource.Id);
                if (mfs != null)
                {
                    rvm.MedicationSIG.MedicationFundingSource = mfs;
                }
            }
            else
            {
                rvm.MedicationSIG.MedicationFundingSourceUid = Guid.Empty;
            }

            if (queuedVisitPrescription.MedicationManufacturer != null)
            {
                var mm = new ListMedicationMfrFactory(rvm.Context).FindFirst("MedicationMfrUid={0}", queuedVisitPrescription.MedicationManufacturer.Id);
                if (mm != null)
                {
                    rvm.MedicationSIG.MedicationMfr = mm;
                }
            }
            else
            {
                rvm.MedicationSIG.MedicationMfrUid = Guid.Empty;
            }

            if (queuedVisitPrescription.MedicationSite != null)
            {
                var ms = new ListMedicationSiteFactory(rvm.Context).FindFirst("MedicationSiteUid={0}", queuedVisitPrescription.MedicationSite.Id);
                if (ms != null)
                {
                    rvm.MedicationSIG.MedicationSite = ms;
                }
            }
            else
            {
                rvm.MedicationSIG.MedicationSiteUid = Guid.Empty;
            }

            if (queuedVisitPrescription.PatienteRxEligibility != null)
            {
                // Unlike the other lookups, eligibility is resolved by key through FindObject,
                // using the DTO's PatienteRxElgibilityUid rather than an Id property.
                var elegibility = new PatienteRxEligibilityFactory(rvm.Context).FindObject(queuedVisitPrescription.PatienteRxEligibility.PatienteRxElgibilityUid);
                if (elegibility != null)
                {
                    rvm.MedicationSIG.PatienteRxEligibility = elegibility;
                }
            }
            else
            {
                rvm.MedicationSIG.PatienteRxEligibilityUid = Guid.Empty;
            }

            if (queuedVisitPrescription.Prescriber != null)
            {
                var provider = new ProviderFactory(rvm.Context).FindFirst("PersonUid={0}", queuedVisitPrescription.Prescriber.Id);
                if (provider != null)
                {
                    rvm.MedicationSIG.Provider = provider;
                }
            }
            else
            {
                rvm.MedicationSIG.ProviderUid = Guid.Empty;
            }

            if (queuedVisitPrescription.Procedure != null)
            {
                // Procedure and pharmacy DTOs are matched through their ProcedureId and PharmacyId
                // properties, not Id.
                var procedure = new ListProcedureFactory(rvm.Context).FindFirst("ProcedureUid={0}", queuedVisitPrescription.Procedure.ProcedureId);
                if (procedure != null)
                {
                    rvm.MedicationSIG.Procedure = procedure;
                }
            }
            else
            {
                rvm.MedicationSIG.ProcedureUid = Guid.Empty;
            }

            if (queuedVisitPrescription.Pharmacy != null)
            {
                var pharmacy = new ListPharmacyFactory(rvm.Context).FindFirst("PharmacyUid={0}", queuedVisitPrescription.Pharmacy.PharmacyId);
                if (pharmacy != null)
                {
                    rvm.MedicationSIG.Pharmacy = pharmacy;
                }
            }
            else
            {
                rvm.MedicationSIG.PharmacyUid = Guid.Empty;
            }

            // The formulary record is optional. Its download timestamp is copied only when one
            // exists, and none is created otherwise.
            if (rvm.FormularyXML != null)
            {
                rvm.FormularyXML.SpecialtySureScriptsDownloadDateTime = queuedVisitPrescription.SpecialtySureScriptsDownloadDateTime;
            }

            rvm.MedicationSIG.ReasonForOverrideScreening = queuedVisitPrescription.ScreeningOverride;
            rvm.MedicationSIG.DrugScreeningResult = queuedVisitPrescription.ScreeningResult;
        }

        /// <summary>
        /// Reads the old prescription and does not modify it. Each of the three failure returns
        /// names the step that failed: loading the medication, getting the visit, or building the
        /// DTO.
        /// </summary>
        public CommandResult<StartChangeFromHistoryOnlyResponseDto> StartChangePrescriptionFromHistoryOnly(ObjectContext oc, Guid patientId, Guid visitId, Guid relPatientMedicationId, Guid currentUserId, ConsentParameters consentParameters)
        {
            var fs = new FetchSpecification<RelPatientMedication>(oc)
            {
                Qualifier = Qualifier.Format("RelPatientMedicationUid = {0}",
                    relPatientMedicationId)
            };
            // The spans load the SIG and the originating visit together, so the checks below and
            // the service site ids read next come from this single fetch.
            fs.Spans = new string[] { "MedicationSIG", "RelVisitMedication", "RelVisitMedication.Visit" };
            var rpm = fs.GetObject();

            // The originating visit is required because its ServiceSiteUid and ServiceSiteTypeUid
            // are copied onto any newly created change visit.
            if (rpm == null || rpm.MedicationSIG == null || rpm?.RelVisitMedication?.Visit == null)
            {
                return CommandResult.Failure<StartChangeFromHistoryOnlyResponseDto>("relPatientMedicationId is invalid.  Please validate medicationSIG and relVisitMedication.");
            }

            var changeRxVisit = GetChangeRxFromHistoryOnlyVisit(oc, patientId, visitId,
                rpm.RelVisitMedication.Visit.ServiceSiteUid, rpm.RelVisitMedication.Visit.ServiceSiteTypeUid,
                currentUserId);
            if (changeRxVisit == null)
            {
                return CommandResult.Failure<StartChangeFromHistoryOnlyResponseDto>("Unable to create Change Rx Visit.  RelPatientMedicationId or PatientId maybe invalid.");
            }

            var prescription = GetChangeRxFromHistoryOnlySigwriterResults(oc, changeRxVisit, rpm, consentParameters);

            if (prescription == null)
            {
                return CommandResult.Failure<StartChangeFromHistoryOnlyResponseDto>("Unable to create SigWriter Results Dto");
            }

            // The response DTO is returned directly, which relies on an implicit conversion to a
            // successful CommandResult.
            var visitInfo = changeRxVisit.Map<MedicationVisitInfoDto>();
            return new StartChangeFromHistoryOnlyResponseDto()
            {
                Prescription = prescription,
                VisitInfo = visitInfo
            };
        }


        public CommandResult<ChangePrescriptionFromHistoryOnlyResponseDto> ChangePrescriptionFromHistoryOnly(ObjectContext oc, Guid patientId, Guid visitId,
                    Guid discontinueRpmId, Guid currentUserId, SigwriterResultsDto prescription, ConsentParameters consentParameters, PRMServerContext serverContext,
                    string customerNumber, INorsaviaClientUtil norsaviaClientUtil)
        {
            var fs = new FetchSpecification<RelPatientMedication>(oc)
            {
                Qualifier = Qualifier.Format("RelPatientMedicationUid = {0}",
                    discontinueRpmId)
            };
            fs.Spans = new string[] { "MedicationSIG", "RelVisitMedication", "RelVisitMedication.Visit" };
            var rpm = fs.GetObject();

            // Requires a SIG id and an originating visit. Unlike the start method, this checks
            // MedicationSIGUid rather than the loaded SIG object.
            if (rpm == null || rpm.MedicationSIGUid == Guid.Empty || rpm?.RelVisitMedication?.Visit == null)
            {
                return CommandResult.Failure<ChangePrescriptionFromHistoryOnlyResponseDto>("relPatientMedicationId is invalid.  Please validate medicationSIG and relVisitMedication.");
            }

            var changeRxVisit = GetChangeRxFromHistoryOnlyVisit(oc, patientId, visitId,
                rpm.RelVisitMedication.Visit.ServiceSiteUid, rpm.RelVisitMedication.Visit.ServiceSiteTypeUid,
                currentUserId);
            if (changeRxVisit == null)
            {
                return CommandResult.Failure<ChangePrescriptionFromHistoryOnlyResponseDto>("Unable to create Change Rx Visit.  RelPatientMedicationId or PatientId maybe invalid.");
            }

            // These fields are filled only when GetDefaultProvider left them empty. The edited
            // prescription must then carry a Prescriber, because its Id is read without a null
            // check.
            if (changeRxVisit.ProviderUid == Guid.Empty) changeRxVisit.ProviderUid = prescription.Prescriber.Id;
            if (changeRxVisit.RenderingProviderUid == Guid.Empty) changeRxVisit.RenderingProviderUid = prescription.Prescriber.Id;

            var result = _visitRxService.ChangePrescription(oc, currentUserId, consentParameters, serverContext,
                customerNumber, norsaviaClientUtil,
                changeRxVisit, prescription);

            // On failure the result is re-typed and returned before the old prescription is
            // touched, so nothing is discontinued.
            if (result.ConvertIfFailure<ChangePrescriptionFromHistoryOnlyResponseDto>(out var convertedResult))
            {
                return convertedResult;
            }

            var newRvm = result.Result;

            // FinishChange receives the old and new objects before the new visit medication is
            // attached to a patient medication and before the old SIG is ended.
            _visitRxService.FinishChange(rpm, newRvm);
            var newRpm = AddVisitToPatientMedication(newRvm, true);

            // The revised reason is set whether or not the end date below changes.
            rpm.MedicationSIG.DiscontinueReasonUid = SystemGuid.DiscontinueReason_Revised;
            // The end date is only ever pulled back, never extended. With today the 10th, a null
            // stop date or one on or after the 9th becomes the 9th. A stop date of the 5th is left
            // as is.
            if (rpm.MedicationSIG.OverallStopDate == null || rpm.MedicationSIG.OverallStopDate >= DateTime.Today.AddDays(-1))
            {
                _sigwriterService.SetEndDate(rpm.MedicationSIG, DateTime.Today.AddDays(-1));

            }


            var response = new ChangePrescriptionFromHistoryOnlyResponseDto()
            {
                ChangeRxVisitId = changeRxVisit.VisitUid,
                ChangeRxRelPatientMedicationId = newRpm.RelPatientMedicationUid,
                ChangeRxRelVisitMedicationId = newRvm.RelVisitMedicationUid,
                DiscontinuedRelPatientMedicationId = rpm.RelPatientMedicationUid
            };

            return response;

        }

        /// <summary>
        /// If RxChange visits already exist for this patient today, the one matching visitId is
        /// reused, or otherwise the one with the latest CompletedDate. If none exist, a new
        /// completed visit is created. Both paths then overwrite the visit's provider fields.
        /// </summary>
        public Visit GetChangeRxFromHistoryOnlyVisit(ObjectContext oc, Guid patientId, Guid visitId, Guid serviceSiteId, Guid serviceSiteTypeId, Guid currentUserId)
        {
            Visit changeRxVisit = null;

            //First see if we have an RxChange today
            string sToday = DateTime.Today.ToString("yyyy-MM-dd");
            // The date is passed as a "yyyy-MM-dd" string, so the match is against today's
            // calendar date only.
            var fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(Visit), true))
            {
                Qualifier = Qualifier.Format(
                    "PatientUid = {0} AND VisitTypeUid = {1} AND VisitDate = {2}",
                    patientId, SystemGuid.VisitType_RxChange, sToday)
            };

            var visits = oc.GetObjects<Visit>(fs);

            if (visits.Any())
            {
                if (visitId != Guid.Empty)
                {
                    // A visitId that is not among today's visits is ignored here and the latest
                    // visit is used instead. In the create branch, the same visitId becomes the
                    // new visit's key.
                    changeRxVisit = visits.FirstOrDefault(x => x.VisitUid == visitId);
                }

                if (changeRxVisit == null)
                {
                    //No Matching visit, so grab the most recent one
                    changeRxVisit = visits.OrderByDescending(x => x.CompletedDate).First();
                }
            }
            else
            {
                //We have a change RX that doesn't correspond to today's visit,
                //so create a new one
                var visitFactory = new VisitFactory(oc);

                // The new visit is dated and completed today, typed as RxChange, and placed at the
                // originating visit's service site.
                changeRxVisit = visitFactory.CreateObject(visitId != Guid.Empty ? visitId : Guid.NewGuid());

                changeRxVisit.VisitDate = DateTime.Now.Date;
                changeRxVisit.PatientUid = patientId;

                changeRxVisit.CompletedDate = DateTime.Now.Date;
                changeRxVisit.IsCompleted = true;
                changeRxVisit.VisitTypeUid = SystemGuid.VisitType_RxChange;

                changeRxVisit.ServiceSiteUid = serviceSiteId;
                changeRxVisit.ServiceSiteTypeUid = serviceSiteTypeId;


            }
            // Runs for both reused and new visits, so an existing visit's provider and rendering
            // provider are replaced or cleared.
            GetDefaultProvider(oc, currentUserId, ref changeRxVisit);
            return changeRxVisit;
        }
        /// <summary>
        /// Afterwards both provider fields hold the same value: either the default provider's
        /// PersonUid for a change prescription, or Guid.Empty when the service returns none.
        /// </summary>
        private void GetDefaultProvider(ObjectContext objectContext, Guid currentUserId, ref Visit changeRxVisit)
        {
            var provider = _sigwriterService.GetDefaultProvider(objectContext, currentUserId, AppService.Core.Models.Medication.SigWriterType.ChangePrescription, changeRxVisit);

            if (provider != null)
            {
                changeRxVisit.ProviderUid = provider.PersonUid;
                changeRxVisit.RenderingProviderUid = provider.PersonUid;
            }
            else
            {
                changeRxVisit.ProviderUid = Guid.Empty;
                changeRxVisit.RenderingProviderUid = Guid.Empty;
            }
        }

        /// <summary>
        /// Builds a new RelVisitMedication and MedicationSIG in the context, tied to the change
        /// visit. The old SIG is cloned into the new one, and the DTO is generated from that copy,
        /// so the original is only read.
        /// </summary>
        private SigwriterResultsDto GetChangeRxFromHistoryOnlySigwriterResults(ObjectContext oc, Visit changeRxVisit,
             RelPatientMedication rpm, ConsentParameters consentParameters)
        {
            var rvm = oc.CreateObject<RelVisitMedication>();
            var medSig = oc.CreateObject<MedicationSIG>();
            rvm.MedicationSIG = medSig;

            rvm.VisitUid = changeRxVisit.VisitUid;

            //Clone the SIG
            _sigwriterService.CloneMedicationSigObject(rpm.MedicationSIG, medSig, true, true);

            // Passing null as the last argument leaves any extra input to the service's defaults.
            var prescription = _sigwriterService.GetSigwriterResultsFromMedication(consentParameters, AppService.Core.Models.Medication.SigWriterType.ChangePrescription, rvm, null);

            if (prescription != null)
            {
                // The total quantity becomes the old SIG's remaining quantity, formatted with the
                // invariant culture so 12.5 gives "12.5" on any server locale. The start date is
                // reset to today.
                var dQty = rpm.MedicationSIG.GetRemainingQuantity();
                prescription.Instruction.TotalQuantity = dQty.ToString(System.Globalization.CultureInfo.InvariantCulture);
                prescription.Instruction.StartDate = DateTime.Now.Date;
                // Prescriber is null when no default provider was found. The caller must then
                // supply one before ChangePrescriptionFromHistoryOnly, which reads Prescriber.Id.
                prescription.Prescriber = changeRxVisit.RenderingProviderUid == Guid.Empty ? null : new ProviderDto { Id = changeRxVisit.RenderingProviderUid };
            }

            return prescription;
        }


    }
}
