/*
 * Builds a SigwriterResultsDto, the prescription sig together with drug, pharmacy, prescriber,
 * eligibility and problem details, from an RxMedication and an optional drug-view record.
 * SigFromRxMedication first settles the quantity unit of measure. It then gets the instruction,
 * PRN reason and route from InstructionPrnRouteFromRxMedication, falling back to the parser chain
 * in InstructionPrnRouteFromRxParseDirection. After a legacy-history adjustment it assembles the
 * final result. If neither builder yields anything, the raw directions text is carried as the
 * instruction's StartText. ICD10RestoreDot puts back the dot that ICD-10 codes lose when stored
 * without punctuation.
 */
using AppService.Core.Models.Common;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Lists.Medications;
using AppService.Core.Models.Medication;
using AppService.Core.Models.Patients;
using AppService.Core.Models.Users;
using AppService.Frameworks.Core.Extensions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Core;
using System;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeClientService : IPrescribeClientService
    {
        /// <summary>
        /// Returns the SIG populated from the RxParseDirection table.
        /// </summary>
        private SigwriterResultsDto InstructionPrnRouteFromRxParseDirection(ObjectContext objectContext, RelPatientMedication rpm, RxMedication rxMedication, short? refillQuantity, DateTime? startDate)
        {
            // First of three parse attempts, each tried only when the one before returns null:
            // free-text directions, then the structured SIG built from the whole medication, then
            // a medication-history match on the directions text.
            RxParseDirectionDto rxParseDirectionDto = _rxParseDirectionService.InstructionPrnRouteFromParser(objectContext, rxMedication.GetDirections());

            if (rxParseDirectionDto == null)
            {
                rxParseDirectionDto = _rxParseDirectionService.InstructionStructuredSIGFromParser(objectContext, rxMedication);
            }

            if (rxParseDirectionDto == null)
            {
                rxParseDirectionDto = _rxParseDirectionService.InstructionStructuredSIGFromMedHx(objectContext, rxMedication.GetDirections());
            }

            // Null tells SigFromRxMedication that no instruction could be derived, so it builds
            // one holding only the raw directions, dates, days supply and quantity.
            if (rxParseDirectionDto == null)
                return null;


            // Each list row is looked up only when the parser produced a normalized uid.
            // Guid.Empty means that element was not normalized, so the entity stays null and no
            // DTO is built for it below.
            ListMedicationAction listMedicationAction = rxParseDirectionDto.NormalizedActionUid != Guid.Empty ? new ListMedicationActionFactory(objectContext).FindObject(rxParseDirectionDto.NormalizedActionUid) : null;
            ListMedicationUnit listMedicationUnit = rxParseDirectionDto.NormalizedDosageUnitUid != Guid.Empty ? new ListMedicationUnitFactory(objectContext).FindObject(rxParseDirectionDto.NormalizedDosageUnitUid) : null;
            ListMedicationFrequency listMedicationFrequency = rxParseDirectionDto.NormalizedFrequencyUid != Guid.Empty ? new ListMedicationFrequencyFactory(objectContext).FindObject(rxParseDirectionDto.NormalizedFrequencyUid) : null;
            ListMedicationPRNReason listMedicationPRNReason = rxParseDirectionDto.NormalizedPRNReasonUid != Guid.Empty ? new ListMedicationPRNReasonFactory(objectContext).FindObject(rxParseDirectionDto.NormalizedPRNReasonUid) : null;
            ListMedicationRoute listMedicationRoute = rxParseDirectionDto.NormalizedRouteUid != Guid.Empty ? new ListMedicationRouteFactory(objectContext).FindObject(rxParseDirectionDto.NormalizedRouteUid) : null;

            // When a unit, frequency or route was parsed as text but not normalized, that raw text
            // becomes the matching Post…Text so it still appears in the sig. For example,
            // DosageUnit "puffs" with an empty uid gives PostDosageUnitText "puffs". This replaces
            // any Post…Text the parser had already set.
            if (listMedicationUnit == null && !string.IsNullOrEmpty(rxParseDirectionDto.DosageUnit))
                rxParseDirectionDto.PostDosageUnitText = rxParseDirectionDto.DosageUnit;
            if (listMedicationFrequency == null && !string.IsNullOrEmpty(rxParseDirectionDto.Frequency))
                rxParseDirectionDto.PostFrequencyText = rxParseDirectionDto.Frequency;
            // The PRN reason text is kept as free text when it has no normalized row, or when the
            // parser judged the sig not PRN. It is prepended to EndText with no separator, so
            // PRNReason "for pain" and EndText " with food" give "for pain with food".
            if (!string.IsNullOrEmpty(rxParseDirectionDto.PRNReason) && (listMedicationPRNReason == null || !rxParseDirectionDto.NormalizedIsPrn))
                rxParseDirectionDto.EndText = rxParseDirectionDto.PRNReason + rxParseDirectionDto.EndText;
            if (listMedicationRoute == null && !string.IsNullOrEmpty(rxParseDirectionDto.Route))
                rxParseDirectionDto.PostRouteText = rxParseDirectionDto.Route;

            // Only the instruction, IsPrn, PrnReason and Route are filled here.
            // SigFromRxMedication copies just those parts and supplies the drug, pharmacy and
            // prescriber details itself.
            return new SigwriterResultsDto
            {
                IsPrn = rxParseDirectionDto.NormalizedIsPrn,
                Instruction = new SigwriterResultsDto.InstructionDto
                {
                    Action = listMedicationAction == null ? null : new MedicationActionDto
                    {
                        DisplayOrder = listMedicationAction.DisplayOrder,
                        ExternalID = listMedicationAction.ExternalID,
                        Id = listMedicationAction.MedicationActionUid,
                        Name = listMedicationAction.Name,
                        Notes = listMedicationAction.Notes
                    },
                    Days = rxMedication.GetDaysSupply(),
                    DosageQuantity = rxParseDirectionDto.NormalizedDosageQuantity,
                    DosageUnit = listMedicationUnit == null ? null : new MedicationUnitDto
                    {
                        DisplayOrder = listMedicationUnit.DisplayOrder,
                        ExternalID = listMedicationUnit.ExternalID,
                        Id = listMedicationUnit.MedicationUnitUid,
                        Name = listMedicationUnit.Name,
                        Notes = listMedicationUnit.Notes,
                        PatientInstructions = listMedicationUnit.PatientInstructions,
                        PrescriptionText = listMedicationUnit.PrescriptionText,
                        ProfessionalInstructions = listMedicationUnit.ProfessionalInstructions
                    },
                    EndText = rxParseDirectionDto.EndText,
                    Frequency = listMedicationFrequency == null ? null : new MedicationFrequencyDto
                    {
                        DisplayOrder = listMedicationFrequency.DisplayOrder,
                        DosesPerDay = listMedicationFrequency.DosesPerDayNull,
                        ExternalID = listMedicationFrequency.ExternalID,
                        Id = listMedicationFrequency.MedicationFrequencyUid,
                        Name = listMedicationFrequency.Name,
                        Notes = listMedicationFrequency.Notes,
                        NumericValue = listMedicationFrequency.NumericValueNull,
                        PatientInstructions = listMedicationFrequency.PatientInstructions
                    },
                    InternalNote = null,
                    PharmacyInstructions = _rxParsePharmacyInstructionsService.AutoScrubBenefitInPharmacyInstructions(rxMedication.GetComment()),
                    PostActionText = rxParseDirectionDto.PostActionText,
                    PostDosageQuantityText = rxParseDirectionDto.PostDosageQuantityText,
                    PostDosageUnitText = rxParseDirectionDto.PostDosageUnitText,
                    PostFrequencyText = rxParseDirectionDto.PostFrequencyText,
                    PostPrnText = rxParseDirectionDto.PostPrnText,
                    PostRouteText = rxParseDirectionDto.PostRouteText,
                    StartDate = startDate,
                    StartText = rxParseDirectionDto.StartText,
                    StopDate = startDate == null || rxMedication.GetDaysSupply() == null ? null : (DateTime?)_sigwriterService.CalculateSigEndDate((DateTime)startDate, rxMedication.GetRefillQuantity() ?? refillQuantity ?? 0, (short)rxMedication.GetDaysSupply()),
                    TotalQuantity = rxMedication.GetQuantity()
                },
                PrnReason = listMedicationPRNReason == null ? null : new MedicationPrnReasonDto
                {
                    ExternalID = listMedicationPRNReason.ExternalID,
                    Id = listMedicationPRNReason.MedicationPRNReasonUid,
                    Name = listMedicationPRNReason.Name,
                    Notes = listMedicationPRNReason.Notes,
                    SnomedConceptId = listMedicationPRNReason.SnomedConceptID
                },
                Route = listMedicationRoute == null ? null : new MedicationRouteDto
                {
                    DisplayOrder = listMedicationRoute.DisplayOrder,
                    ExternalID = listMedicationRoute.ExternalID,
                    Id = listMedicationRoute.MedicationRouteUid,
                    Name = listMedicationRoute.Name,
                    Notes = listMedicationRoute.Notes,
                    PatientInstructions = listMedicationRoute.PatientInstructions
                }
            };
        }

        /// <summary>
        /// Public entry point. vsd, patient, pharmacy, pex, provider and rpm may each be null;
        /// every read from them is null-guarded and falls back to null, false, zero or Guid.Empty.
        /// Values carried on rxMedication win over the drug-view record wherever both exist.
        /// refillQuantity is used only when the medication has no refill quantity of its own, and
        /// startDate drives StopDate.
        /// </summary>
        public SigwriterResultsDto SigFromRxMedication(ObjectContext objectContext, bool rpmMatchGuaranteed, Patient patient, RelPatientMedication rpm, RxMedication rxMedication, ViewSearchDrugsAndSigs vsd, Provider provider, ListPharmacy pharmacy, PatienteRxEligibility pex, Guid relVisitMedicationUid, short? refillQuantity, DateTime? startDate)
        {
            // Unit of measure precedence: the medication's own value, then the drug view's
            // SigQuantityUnitOfMeasureUid, then the standard unit for the dose form.
            var unitOfMeasure = rxMedication.GetSIGQuantityUnitOfMeasure(objectContext);
            if (unitOfMeasure == null && vsd != null && vsd.SigQuantityUnitOfMeasureUid != Guid.Empty)
                unitOfMeasure = new ListSIGQuantityUnitOfMeasureFactory(objectContext).FindObject(vsd.SigQuantityUnitOfMeasureUid); // when parsing data coming from NCPDP messages this will populate the value correctly knowing the 'UOM Code' value is null

            // This lookup runs even when a unit is already known, because its name is also
            // reported as StandardDoseForm. Without vsd it is called with a null dose form and
            // MedId 0.
            var standardUom = GetStandardUom(objectContext, vsd?.DoseForm, vsd?.MedId ?? 0);
            if (unitOfMeasure == null && standardUom != null)
                unitOfMeasure = standardUom;

            // The dispensable's dosage unit supplies UnitId and UnitName on the drug. It stays
            // null without a drug-view record.
            var unit = vsd != null ? ViewFindDispensable.GetDosageUnit(vsd) : null;

            // Builder order matters: the medication-based instruction is preferred, and the parser
            // chain runs only when that returns null.
            var sigResultsDto = InstructionPrnRouteFromRxMedication(objectContext, rpmMatchGuaranteed, rpm, rxMedication, refillQuantity, startDate);
            if(sigResultsDto == null)
                sigResultsDto = InstructionPrnRouteFromRxParseDirection(objectContext, rpm, rxMedication, refillQuantity, startDate);

            // The legacy-history adjustment is applied on every call, even when sigResultsDto is
            // null or rpm has no MedicationSIG. The final assembly copes with a null result here.
            sigResultsDto = _rxParseDirectionService.UpdateSigwriterResultsDtoForLegacyHxImport(sigResultsDto, rpm?.MedicationSIG, true);

            // The schedule override needs a drug-view record with a non-zero MedId and a patient.
            // A missing pharmacy is passed as Guid.Empty. Otherwise the drug view's federal class
            // code is used, which is null when vsd is null.
            string federalDeaClassCode = vsd != null && vsd.MedId != 0 && patient != null
                ? _sigwriterService.GetRxScheduleOverride(objectContext, vsd.MedId, pharmacy?.PharmacyUid ?? Guid.Empty, patient.PersonUid)
                : vsd?.FederalDEAClassCode;

            // Description, Ndc, Strength and StrengthUnits come from the medication first and from
            // the drug view only when that returns null. BrandMedicallyNecessary is an exact,
            // case-sensitive comparison with the substitution reason text. When sigResultsDto is
            // null, the Instruction falls back to one carrying the raw directions as StartText.
            // Its StopDate uses the same start-date, refill and days-supply rule as the parser
            // path. RefillQuantity resolves as the medication's value, then the parameter, then 0.
            return new SigwriterResultsDto
            {
                AuthorCode = rxMedication.PriorAuthorizationNumber,
                DispenseAsWritten = rxMedication.GetDispenseAsWritten(),
                BrandMedicallyNecessary = rxMedication.ReasonForSubstitutionCodeUsed == "BRAND MEDICALLY NECESSARY",
                Drug = new DrugDto
                {
                    AKAIndicator = ViewFindDispensable.AKAIndicator(vsd?.DrugTypeDesc),
                    Class = vsd?.ClassDescription,
                    ClassId = vsd?.ClassIDNull,
                    Description = rxMedication.GetDrugDescription() ?? vsd?.DescDisplay,
                    DrugId = vsd?.DispensableUid ?? Guid.Empty,
                    DrugTypeDescription = vsd?.DrugTypeDesc,
                    EPrescribeIndicator = ViewFindDispensable.EPrescribeIndicator(vsd?.DrugTypeDesc),
                    FederalDeaClassCode = federalDeaClassCode,
                    GcnSeqNo = vsd?.GCNSeqNoNull,
                    GenericDescDisplay = vsd?.GenericDescDisplay,
                    GenericDrugId = vsd?.GenericDispensableUid,
                    GenericDrugName = vsd?.GenericDrugName,
                    GenericMedId = vsd?.GenericId,
                    GenericMnId = vsd?.GenericMnIdNull,
                    GenericNdc = vsd?.GenericNdc,
                    GenericRmid = vsd?.GenericRmIdNull,
                    GenericRxNormCode = vsd?.GenericRxNormCode,
                    GenericRxNormQualifier = vsd?.GenericRxNormQualifier,
                    Hicl = vsd?.HiclNull,
                    IsMaintenanceDrug = rpm?.MedicationSIG?.IsMaintenanceDrug ?? false,
                    IsHighRiskDrug = rpm?.MedicationSIG?.IsHighRiskDrug ?? false,
                    MedId = vsd?.MedId ?? 0,
                    MnId = vsd?.MnIdNull,
                    Name = vsd?.DrugName,
                    Ndc = rxMedication.GetNDC() ?? vsd?.Ndc,
                    RequiresConsent = false,
                    Rmid = vsd?.RmId ?? 0,
                    RouteDescription = vsd?.Route,
                    RxConsentFormattingTemplateName = null,
                    RxNormCode = vsd?.RxNormCode,
                    RxNormQualifier = vsd?.RxNormQualifier,
                    Strength = rxMedication.GetStrength() ?? vsd?.Strength,
                    StrengthUnits = rxMedication.GetStrengthUnits() ?? vsd?.StrengthUnits,
                    UnitId = unit?.Uid,
                    UnitName = unit?.Name,
                    UnitOfMeasureId = unitOfMeasure?.SIGQuantityUnitOfMeasureUid,
                    DefaultUnitName = vsd != null ? RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(vsd.DefaultSigQtyUomUid) : null,
                    DefaultUnitOfMeasureId = vsd?.DefaultSigQtyUomUid,
                    StandardDoseForm = standardUom?.Name,
                    IsInactiveOrObsolete = vsd?.IsInactiveOrObsolete ?? false,
                },
                Instruction = sigResultsDto == null ? new SigwriterResultsDto.InstructionDto
                {
                    Action = null,
                    Days = rxMedication.GetDaysSupply(),
                    DosageQuantity = null,
                    DosageUnit = null,
                    EndText = null,
                    Frequency = null,
                    InternalNote = null,
                    PharmacyInstructions = _rxParsePharmacyInstructionsService.AutoScrubBenefitInPharmacyInstructions(rxMedication.GetComment()),
                    PostActionText = null,
                    PostDosageQuantityText = null,
                    PostDosageUnitText = null,
                    PostFrequencyText = null,
                    PostPrnText = null,
                    PostRouteText = null,
                    StartDate = startDate,
                    StartText = rxMedication.GetDirections(),
                    StopDate = startDate == null || rxMedication.GetDaysSupply() == null ? null : (DateTime?)_sigwriterService.CalculateSigEndDate((DateTime)startDate, rxMedication.GetRefillQuantity() ?? refillQuantity ?? 0, (short)rxMedication.GetDaysSupply()),
                    TotalQuantity = rxMedication.GetQuantity(),
                } : sigResultsDto.Instruction,
                IsMaintenanclanleRiation = rpm?.MedicationSIG?.IsMaintenanceDrug ?? false,
                IsHighRiskMedication = rpm?.MedicationSIG?.IsHighRiskDrug ?? false,
                IsPrn = sigResultsDto?.IsPrn ?? false,
                PatienteRxEligibility = pex?.Map<PatienteRxElgibilityDto>(),
                Pharmacy = pharmacy?.Map<PharmacyDto>(),
                Prescriber = MapProviderToProviderDto(provider),
                PrnReason = sigResultsDto?.PrnReason ?? null,
                RefillQuantity = rxMedication.GetRefillQuantity() ?? refillQuantity ?? 0,
                RelVisitMedicationId = relVisitMedicationUid,
                Route = sigResultsDto?.Route ?? null,
                UnitOfMeasure = unitOfMeasure?.Map<UnitOfMeasureDto>(),
                Problems = ProblemsFromMedicationRequested(rpm),
            };
        }

        /// <summary>
        /// Resolves the standard sig quantity unit of measure for a dose form and MedId. dsaId and
        /// sigUomUid are only ref outputs of the lookup and are discarded here. Only the returned
        /// uid is used, and Guid.Empty yields null.
        /// </summary>
        private ListSIGQuantityUnitOfMeasure GetStandardUom(ObjectContext context, string doseForm, int medId)
        {
            int dsaId = 0;
            Guid sigUomUid = Guid.Empty;

            var standardUom = MedicationSIG.FindSIGQuantityUnitOfMeasure(context, doseForm, medId, ref dsaId, ref sigUomUid);

            return standardUom != Guid.Empty ? new ListSIGQuantityUnitOfMeasureFactory(context).FindObject(standardUom) : null;
        }

        /// <summary>
        /// Re-inserts the dot after the three-character category of an ICD-10 code. For example,
        /// "E119" becomes "E11.9". Null or empty input is returned unchanged. Codes that already
        /// contain a dot, or are shorter than four characters like "E11", are also returned as they
        /// are.
        /// </summary>
        private string ICD10RestoreDot(string icd10)
        {
            if(string.IsNullOrEmpty(icd10))
                return icd10;
            if(icd10.Contains("."))
                return icd10;
            if(icd10.Length < 4)
                return icd10;
            return icd10.Substring(0,3) + "." + icd10.Substring(3);
        }
    }
}
