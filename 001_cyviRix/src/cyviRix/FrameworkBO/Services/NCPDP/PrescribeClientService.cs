/*
 * Builds patient-medication records from visit medications, and turns a prescription medication
 * plus a patient medication's first sig detail into a sigwriter results DTO. The constructors
 * chain down to one public constructor, and the collaborators are built once there and shared.
 * AddVisitToPatientMedication can call SendePATransport before and after it creates the new
 * record. InstructionPrnRouteFromRxMedication checks that the directions agree both before and
 * after it builds its result. Unless the caller says a match is guaranteed, it returns null on any
 * mismatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Medication;
using cyviRix.FrameworkBO.Rx;
using cyviRix.FrameworkBO.FNC;
using Neo.Core;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Framework;
using AppService.Core.Services;
using AppService.Core.Models.Lists.Medications;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Rx;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeClientService : IPrescribeClientService
    {
        public const int DenyRx = 0;
        public const int AcceptRx = 1;
        public const int DenyWithNewRx = 2;
        public const int AcceptWithChanges = 2;
        /// <summary>
        /// These collaborators are assigned only in the public constructor, and every other
        /// constructor funnels into that one.
        /// </summary>
        private IPrescribeService _prescribeService;
        private IRxParseDirectionService _rxParseDirectionService;
        private IRxParsePharmacyInstructionsService _rxParsePharmacyInstructionsService;
        private IRxDiscontinueCancelService _rxDiscontinueCancelService;
        private ISigwriterService _sigwriterService;
        private IVisitRxService _visitRxService;

        /// <summary>
        /// Creates one RxDelegateSecurityService and passes it on, so the sigwriter and visit rx
        /// services share the same delegate security instance.
        /// </summary>
        public PrescribeClientService() : this(new RxDelegateSecurityService())
        {

        }

        /// <summary>
        /// Builds default prescribe, sigwriter and visit rx services, giving the latter two the
        /// same delegate security service, and adds a DrugCommonUtility for the discontinue/cancel
        /// service.
        /// </summary>
        private PrescribeClientService(IDelegateSecurityService delegateSecurityService) : this(
            new PrescribeService(),
            new SigwriterService(delegateSecurityService),
            new VisitRxService(delegateSecurityService),
            new DrugCommonUtility()
        )
        {
        }

        /// <summary>
        /// The prescribeService and sigwriterService passed in are handed to the new
        /// RxDiscontinueCancelService and also stored in fields, so discontinue/cancel work uses
        /// the same instances as this class.
        /// </summary>
        private PrescribeClientService(
            IPrescribeService prescribeService,
            ISigwriterService sigwriterService,
            IVisitRxService visitRxService,
            IDrugCommonUtility drugCommonUtility) : this(
            prescribeService,
            new RxParseDirectionService(),
            new RxParsePharmacyInstructionsService(),
            new RxDiscontinueCancelService(drugCommonUtility, sigwriterService, prescribeService),
            sigwriterService,
            visitRxService
        )
        {
        }
        /// <summary>
        /// Injection constructor. It stores each dependency as given, with no null checks, so a
        /// null here fails only when that service is first used.
        /// </summary>
        public PrescribeClientService(
            IPrescribeService prescribeService,
            IRxParseDirectionService rxParseDirectionService,
            IRxParsePharmacyInstructionsService rxParsePharmacyInstructionsService,
            IRxDiscontinueCancelService rxDiscontinueCancelService,
            ISigwriterService sigwriterService,
            IVisitRxService visitRxService
        )
        {
            _prescribeService = prescribeService;
            _rxParseDirectionService = rxParseDirectionService;
            _rxParsePharmacyInstructionsService = rxParsePharmacyInstructionsService;
            _rxDiscontinueCancelService = rxDiscontinueCancelService;
            _sigwriterService = sigwriterService;
            _visitRxService = visitRxService;
        }

        /// <summary>
        /// Returns a new RelPatientMedication only when one of the four flags is set and the visit
        /// medication has no linked patient medication yet; otherwise it returns null. When
        /// haveRpmReferenceUniqueMedicationSig is false, the new record shares the visit's sig
        /// object; when true, it gets its own copy.
        /// </summary>
        public RelPatientMedication AddVisitToPatientMedication(RelVisitMedication relVisitMedication, bool haveRpmReferenceUniqueMedicationSig = false)
        {
            RelPatientMedication relPatientMedication = null;
            // A non-empty workflow status uid triggers a transport send before any record is
            // created. The errors it reports are discarded.
            if (relVisitMedication.RxWorkflowStatusUid != Guid.Empty)
            {
                List<string> errors;
                SendePATransport(relVisitMedication, relVisitMedication.MedicationSIG.ProviderUid, out errors);
            }

            if (relVisitMedication.ReadyToPrescribe || relVisitMedication.MedicationSIG.IsAdministered || relVisitMedication.MedicationSIG.IsSampleGiven || relVisitMedication.MedicationSIG.IsRevised)
            {
                // A null or empty link collection means nothing is linked yet. If a link already
                // exists, nothing is created and the method returns null.
                if (relVisitMedication.RelPatientMedicationRelVisitMedication == null || relVisitMedication.RelPatientMedicationRelVisitMedication.Count == 0)
                {
                    // newSigUid is generated on both branches but is used only when a separate sig
                    // is created.
                    Guid newUid = Guid.NewGuid();
                    Guid newSigUid = Guid.NewGuid();
                    RelPatientMedicationFactory factory = new RelPatientMedicationFactory(relVisitMedication.Context);
                    relPatientMedication = factory.CreateObject(newUid);

                    MedicationSIG clonedSig;
                    if (!haveRpmReferenceUniqueMedicationSig)
                    {
                        // The same object is shared, so the later ProviderUid fill and the
                        // start/stop date recalculation also change the visit medication's sig.
                        clonedSig = relVisitMedication.MedicationSIG;
                    }
                    else
                    {
                        //make new sig 
                        MedicationSIGFactory factoryNewMedSig = new MedicationSIGFactory(relVisitMedication.Context);
                        clonedSig = factoryNewMedSig.CreateObject(newSigUid);

                        // Copies the sig's attributes and sig details, including diagnoses and
                        // problems, into the new sig.
                        _sigwriterService.CloneMedicationSigObject(relVisitMedication.MedicationSIG, clonedSig,
                            cloneDx: true, cloneProblems: true); // clone attributes from original Sig & sigDetails
                        // The creation fields are copied after cloning so the new sig keeps the
                        // original author and creation time.
                        clonedSig.CreatedBy = relVisitMedication.MedicationSIG.CreatedBy;
                        clonedSig.CreatedDateTime = relVisitMedication.MedicationSIG.CreatedDateTime;

                    }


                    relPatientMedication.MedicationSIG = clonedSig;

                    // These explicit casts throw if the visit has no date or no patient uid.
                    relPatientMedication.ActiveDate = (DateTime)relVisitMedication.Visit.VisitDate;
                    relPatientMedication.PatientUid = (Guid)relVisitMedication.Visit.PatientUid;
                    relPatientMedication.EnteredFromVisitUid = relVisitMedication.Visit.VisitUid;
                    // Fills ProviderUid only when the column is DB null. In the shared-sig case
                    // this checks the visit's own sig, so it normally leaves it as it is.
                    if (relPatientMedication.MedicationSIG.IsDBNullValue("ProviderUid"))
                        relPatientMedication.MedicationSIG.ProviderUid = relVisitMedication.MedicationSIG.ProviderUid;
                    relPatientMedication.RelVisitMedicationUid = relVisitMedication.RelVisitMedicationUid;

                    // The visit sig's overall dates are recalculated only when it has sig details.
                    // The new record's sig is always recalculated on the next line.
                    if (relVisitMedication.MedicationSIG != null && relVisitMedication.MedicationSIG.SIGDetailMedicationSIG != null && relVisitMedication.MedicationSIG.SIGDetailMedicationSIG.Count > 0)
                        _sigwriterService.SetOverallStartStopDates(relVisitMedication.MedicationSIG);

                    _sigwriterService.SetOverallStartStopDates(relPatientMedication.MedicationSIG);

                    // The null-conditional means that if the collection is null, the new record is
                    // not attached here, yet it is still completed and returned.
                    relVisitMedication.RelPatientMedicationRelVisitMedication?.Add(relPatientMedication);
                    relPatientMedication.UpdateCompleted();
                    List<string> errors;
                    // Sends again now that the record exists, whatever the workflow status. With a
                    // non-empty status, SendePATransport runs twice in one call.
                    SendePATransport(relVisitMedication, relVisitMedication.MedicationSIG.ProviderUid, out errors);
                }

            }

            return relPatientMedication;
        }

        /// <summary>
        /// Returns null when the patient medication has no first sig detail. Unless
        /// rpmMatchGuaranteed is true, it also returns null when the incoming directions differ
        /// from the stored ones or from the directions rebuilt from the result.
        /// </summary>
        private SigwriterResultsDto InstructionPrnRouteFromRxMedication(ObjectContext objectContext,
            bool rpmMatchGuaranteed, RelPatientMedication rpm, RxMedication rxMedication, short? refillQuantity,
            DateTime? startDate)
        {
            if ((rpm?.MedicationSIG?.FirstSIGDetail ?? null) == null)
            {
                return null;
            }

            if (!rpmMatchGuaranteed)
            {
                // The incoming directions are lowercased and have their whitespace compacted; the
                // stored DirectionEPrescribe is only lowercased. For example, "Take  1 TAB daily"
                // becomes "take 1 tab daily" and matches a stored "Take 1 tab daily", but a stored
                // value with doubled spaces would not match.
                if (SIGDetail.CompactWhitespaces(rxMedication.GetDirections()?.ToLower())
                    ?.ToLower() != rpm?.MedicationSIG?.FirstSIGDetail.DirectionEPrescribe?.ToLower())
                {
                    return null;
                }
            }

            // SigText is parsed only from a non-empty XML_SIG. Without it, every pre/post text
            // field is null and StartText falls back to DirectionEPrescribe.
            SigText sigText = !string.IsNullOrEmpty(rpm?.MedicationSIG?.FirstSIGDetail.XML_SIG) ? new SigText(rpm?.MedicationSIG?.FirstSIGDetail.XML_SIG) : null;

            ListMedicationUnit dosageUnit = rpm?.MedicationSIG?.FirstSIGDetail.GetDosageUnit();
            ListMedicationFrequency frequency = rpm?.MedicationSIG?.FirstSIGDetail.GetFrequency();
            ListMedicationRoute route = rpm?.MedicationSIG?.GetRoute();
            ListMedicationAction action = rpm?.MedicationSIG?.FirstSIGDetail.GetAction();

            // The refill count comes from the prescription, then the refillQuantity argument, then
            // 0, so it is never null. For example, null from the prescription and a null argument
            // give 0.
            short? instructionRefillQuantity = rxMedication.GetRefillQuantity() ?? refillQuantity ?? (short)0;
            // Days supply falls back to the sig detail's duration but may still be null, and then
            // StopDate stays null.
            short? instructionDaysQuantity = rxMedication.GetDaysSupply() ?? rpm?.MedicationSIG?.FirstSIGDetail.DurationNull;
            // Days is the prescription's days supply only, without the duration fallback used for
            // StopDate. StopDate is computed only when startDate, refills and days are all known;
            // for example, a start date with 2 refills and 30 days becomes
            // CalculateSigEndDate(start, 2, 30). PrnReason is null when its uid is null or
            // Guid.Empty.
            SigwriterResultsDto result = new SigwriterResultsDto()
            {
                Instruction = new SigwriterResultsDto.InstructionDto()
                {
                    Action = action == null ? null : new MedicationActionDto()
                    {
                        DisplayOrder = action.DisplayOrder,
                        ExternalID = action.ExternalID,
                        Id = action.MedicationActionUid,
                        Name = action.Name,
                        Notes = action.Notes
                    },
                    Days = rxMedication.GetDaysSupply(),
                    DosageQuantity = rpm?.MedicationSIG?.FirstSIGDetail.DosageQuantity,
                    DosageUnit = dosageUnit == null ? null : new MedicationUnitDto()
                    {
                        DisplayOrder = dosageUnit.DisplayOrder,
                        ExternalID = dosageUnit.ExternalID,
                        Id = dosageUnit.MedicationUnitUid,
                        Name = dosageUnit.Name,
                        Notes = dosageUnit.Notes,
                        PatientInstructions = dosageUnit.PatientInstructions,
                        PrescriptionText = dosageUnit.PrescriptionText,
                        ProfessionalInstructions = dosageUnit.ProfessionalInstructions
                    },
                    EndText = sigText?.tbEndText?.Text,
                    Frequency = frequency == null ? null : new MedicationFrequencyDto()
                    {
                        DisplayOrder = frequency.DisplayOrder,
                        DosesPerDay = frequency.DosesPerDayNull,
                        ExternalID = frequency.ExternalID,
                        Id = frequency.MedicationFrequencyUid,
                        Name = frequency.Name,
                        Notes = frequency.Notes,
                        NumericValue = frequency.NumericValueNull,
                        PatientInstructions = frequency.PatientInstructions,

                    },
                    InternalNote = null,
                    PharmacyInstructions = _rxParsePharmacyInstructionsService.AutoScrubBenefitInPharmacyInstructions(rxMedication.GetComment()),
                    PostActionText = sigText?.tbPostAction?.Text,
                    PostDosageQuantityText = sigText?.tbPostDosage?.Text,
                    PostDosageUnitText = sigText?.tbPostUnit?.Text,
                    PostFrequencyText = sigText?.tbPostFrequency?.Text,
                    PostPrnText = sigText?.tbPostPRN?.Text,
                    PostRouteText = sigText?.tbPostRoute?.Text,
                    StartDate = startDate,
                    StartText = sigText != null ? sigText?.tbStartText?.Text : rpm?.MedicationSIG?.FirstSIGDetail.DirectionEPrescribe,
                    StopDate = startDate == null || instructionRefillQuantity == null || instructionDaysQuantity == null ? (DateTime?)null : _sigwriterService.CalculateSigEndDate(startDate: (DateTime)startDate, refills: (short)instructionRefillQuantity, days: (short)instructionDaysQuantity),
                    TotalQuantity = rxMedication.GetQuantity()
                },
                IsPrn = rpm != null && rpm.MedicationSIG != null ? rpm.MedicationSIG.IsPRN : false,
                PrnReason = rpm?.MedicationSIG?.MedicationPRNReasonUid == null || rpm?.MedicationSIG?.MedicationPRNReasonUid == Guid.Empty ? null : new MedicationPrnReasonDto()
                {
                    ExternalID = rpm?.MedicationSIG?.MedicationPRNReason.ExternalID,
                    Id = rpm?.MedicationSIG?.MedicationPRNReasonUid,
                    Name = rpm?.MedicationSIG?.MedicationPRNReason.Name,
                    Notes = rpm?.MedicationSIG?.MedicationPRNReason.Notes,
                    SnomedConceptId = rpm?.MedicationSIG?.MedicationPRNReason.SnomedConceptID
                },
                Route = route == null ? null : new MedicationRouteDto()
                {
                    DisplayOrder = route.DisplayOrder,
                    ExternalID = route.ExternalID,
                    Id = route.MedicationRouteUid,
                    Name = route.Name,
                    Notes = route.Notes,
                    PatientInstructions = route.PatientInstructions
                }
            };

            // Second check: the directions text is regenerated from the built result and compared
            // with the compacted incoming directions. This rejects a result whose structured
            // fields do not reproduce the prescription's wording.
            if (!rpmMatchGuaranteed)
            {
                if (SIGDetail.CompactWhitespaces(rxMedication.GetDirections()?.ToLower()) !=
                    _prescribeService.CalculateDirections(result)?.ToLower())
                {
                    return null;
                }
            }

            // When rpmMatchGuaranteed is true, neither comparison runs and the built result is
            // always returned.
            return result;
        }
    }
}
