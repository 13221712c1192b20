/*
 * Builds drug search results by running a drug-and-sig view procedure, mapping each row into a
 * DrugResultDto with its DrugDto, and sorting them by result source. Single-drug lookups go
 * through GetDrugsFromSelectedDrugs, which joins the requested ids into one procedure parameter.
 * GetDrugFromSelectedDrug then fills in a missing unit of measure and medication unit on the first
 * result. Consent is decided by drug name against the caller's consent medication set, and the
 * consent formatting template name is attached only to drugs that need consent. InfoButton links
 * are built from a medication's RxNorm code or NDC, and package sizes are converted through the
 * injected mapper.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AppService.Core.Models.Medication;
using AppService.Core.Repositories.Medication;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Framework;

#endregion

namespace cyviRix.FrameworkBO.Rx {

    public class RxDrugService : IRxDrugService {

        /// <summary>
        /// Converts NDD_DrugPackageSizes records into DTOs for GetPackageSizes; it is supplied
        /// through the constructor.
        /// </summary>
        private readonly IAutoTypeMapper<NDD_DrugPackageSizes, DrugPackageSizeDto> _drugPackageSizeMapper;

        public RxDrugService(IAutoTypeMapper<NDD_DrugPackageSizes, DrugPackageSizeDto> drugPackageSizeMapper) {
            _drugPackageSizeMapper = drugPackageSizeMapper;
        }

        /// <summary>
        /// Rank of each result source, used as the first sort key in FetchViewSearchDrugsAndSigs:
        /// lower sorts first, so plan-formulary results lead and AllOthers trail. Every ResultType
        /// a row can carry must be a key here, or the dictionary lookup during sorting throws. The
        /// dictionary is static and mutable, and it is shared by all instances.
        /// </summary>
        public static readonly IDictionary<DrugResultDto.DrugResultType, int> _resultSortOrder =
            new Dictionary<DrugResultDto.DrugResultType, int> {
                { DrugResultDto.DrugResultType.FormularyCppRxPlan, 1 },
                { DrugResultDto.DrugResultType.FormularyCpp, 2 },
                { DrugResultDto.DrugResultType.Household, 3 },
                { DrugResultDto.DrugResultType.AllOthers, 4 }
            };

        /// <summary>
        /// Returns the shared static instance rather than a copy, so a caller that changes it
        /// changes the ordering of every later search.
        /// </summary>
        public IDictionary<DrugResultDto.DrugResultType, int> ResultSortOrder() {
            return RxDrugService._resultSortOrder;
        }

        /// <summary>
        /// Only the drug id is taken from the sig. The rest of the drug is rebuilt from the search
        /// view through GetDrugFromSelectedDrug, using the sig's own object context, and the result
        /// is null when the view has no row for that id.
        /// </summary>
        public DrugDto GetDrugFromMedicationSig(ConsentParameters consentParameters, MedicationSIG medication) {
            Guid drugId = medication.GetDrugId();

            var partialDrugDto = new DrugDto { DrugId = drugId };

            DrugDto selectedDrug = GetDrugFromSelectedDrug(medication.Context, consentParameters, partialDrugDto);
            return selectedDrug;
        }

        public DrugDto GetDrugFromSelectedDrug(Neo.Core.ObjectContext context, ConsentParameters consentParameters,
            DrugDto selected) {
            IEnumerable<DrugDto> drugs = GetDrugsFromSelectedDrugs(context, consentParameters,
                new DrugDto[] { selected });
            var result = drugs.FirstOrDefault();
            if (result == null) {
                return null;
            }
            // When the row has no unit of measure, it is resolved from the unit name and MedId;
            // the calculation method and sig quantity unit outputs of the lookup are discarded.
            if (result.UnitOfMeasureId == null || result.UnitOfMeasureId == Guid.Empty) {
                int calculationMethodId = 0;
                Guid sigQuantityUnitOfMeasureId = Guid.Empty;
                result.UnitOfMeasureId = MedicationSIG.FindSIGQuantityUnitOfMeasure(context, result.UnitName, result.MedId, ref calculationMethodId, ref sigQuantityUnitOfMeasureId);
            }

            // A unit name with no unit id is matched against active medication units by Name or
            // PrescriptionText. On a match the name is normalized, so a row whose PrescriptionText
            // equals UnitName replaces UnitName with that row's Name.
            if (result.UnitName != null && (result.UnitId == null || result.UnitId == Guid.Empty)) {
                var listMedicationUnitFactory = new ListMedicationUnitFactory(context);
                ListMedicationUnit listMedicationUnit  = listMedicationUnitFactory.
                        FindFirst("Inactive = 0 AND (Name = {0} OR PrescriptionText = {0})", result.UnitName);

                if (listMedicationUnit != null) {
                    result.UnitId = listMedicationUnit.MedicationUnitUid;
                    result.UnitName = listMedicationUnit.Name;
                } else {
                    // If no unit matches by name, the active default unit for the MedId is used
                    // instead; if there is none, UnitId stays empty and the original name is kept.
                    var defaultMedicationUnitFactory = new DefaultMedicationUnitFactory(context);
                    DefaultMedicationUnit defaultMedUnit = defaultMedicationUnitFactory.FindFirst("medid = {0} AND Inactive = {1}", result.MedId, 0);
                    if (defaultMedUnit != null) {
                        listMedicationUnit  = listMedicationUnitFactory.FindObject(defaultMedUnit.MedicationUnitUid);
                        if (listMedicationUnit  != null) {
                            result.UnitId = listMedicationUnit .MedicationUnitUid;
                            result.UnitName = listMedicationUnit .Name;
                        }
                    }
                }
            }
            return result;
        }

        // get Drug from selected Drugs
        public IEnumerable<DrugDto> GetDrugsFromSelectedDrugs(Neo.Core.ObjectContext context,
            ConsentParameters consentParameters, IEnumerable<DrugDto> selected) {
            // Each selected DTO contributes only its DrugId. An empty selection returns an empty
            // array without calling the procedure.
            Guid[] uids = selected.Select(s => s.DrugId).ToArray();
            if (uids.Length == 0) {
                return new DrugDto[] {};
            }

            IEnumerable<DrugResultDto> result = FetchViewSearchDrugsAndSigsByUids(context, consentParameters, uids);

            // Results come back in the search sort order rather than the order of the input ids,
            // and ids with no row in the view are simply absent.
            return result.Select(d => d.Drug);
        }


        public IEnumerable<DrugResultDto> FetchViewSearchDrugsAndSigsByUids(Neo.Core.ObjectContext context,
            ConsentParameters consentParameters, IEnumerable<Guid> uids) {
            // Ids are sent as one semicolon-separated string under @uidlist, so two ids become
            // "id1;id2".
            object[] parameters = new object[] { "@uidlist", string.Join(";", uids) };

            IEnumerable<DrugResultDto> data = this.FetchViewSearchDrugsAndSigs(context, consentParameters,
                DrugSearch.ViewSearchDrugsAndSigsProcedureEnum.ViewSearchDrugsAndSigsByUids, parameters);
            return data;
        }

        public IEnumerable<DrugResultDto> FetchViewSearchDrugsAndSigs(Neo.Core.ObjectContext context,
            ConsentParameters consentParameters,
            DrugSearch.ViewSearchDrugsAndSigsProcedureEnum storedProcEnum, Object[] searchArgs) {

            var list = new List<DrugResultDto>();

            // set formatting template from consent parameters
            string rxConsentFormattingTemplateName = GetRxConsentFormattingTemplateName(context, consentParameters);

            // loop over SvrCol datatable and map to Drug
            IEnumerable<ViewSearchDrugsAndSigs> rs = new ViewSearchDrugsAndSigsFactory(context)
                .FetchEntityList(storedProcEnum.ToString(), searchArgs);

            // Each row becomes one DrugResultDto. A DispensableUid of Guid.Empty falls back to
            // PKUid for DrugId, and empty sig, generic and patient-medication ids become null.
            // Copay, formulary and payer fields start as null or false.
            foreach (ViewSearchDrugsAndSigs drug in rs) {
                ViewFindDispensable.UnitDto unit = ViewFindDispensable.GetDosageUnit(drug);

                // A null MedId is passed as 0 when looking up the standard unit for the dose form.
                ListSIGQuantityUnitOfMeasure standardDoseForm = GetStandardUom(context, drug.DoseForm, drug.MedIdNull ?? 0);

                // When the row has no provider default sig name, the display description is
                // removed from the sig text and the rest is trimmed, so "Drug A 10 MG take 1
                // daily" with description "Drug A 10 MG" becomes "take 1 daily". Provider default
                // sigs keep their text as is.
                var drugResult = new DrugResultDto {
                    Drug = new DrugDto {
                        Description = drug.DescDisplay,
                        DescriptionTM = drug.DescSearch,
                        DrugId = drug.DispensableUid != Guid.Empty ? drug.DispensableUid : drug.PKUid,
                        Name = drug.DrugName,
                        ClassId = drug.ClassIDNull,
                        Class = drug.ClassDescription,
                        MedId = drug.MedIdNull ?? 0,
                        Ndc = drug.Ndc,
                        RouteDescription = drug.Route,
                        UnitId = unit.Uid,
                        UnitName = unit.Name,
                        UnitOfMeasureId = ViewFindDispensable.GetUnitOfMeasure(drug.DoseForm),
                        DefaultUnitName = RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(drug.DefaultSigQtyUomUid),
                        DefaultUnitOfMeasureId = drug.DefaultSigQtyUomUid,
                        StandardDoseForm = standardDoseForm?.Name,
                        RequiresConsent = false, // set later
                        MnId = drug.MnIdNull ?? 0,
                        Hicl = drug.HiclNull ?? 0,
                        RxNormQualifier = drug.RxNormQualifier,
                        FederalDeaClassCode = drug.FederalDEAClassCode,
                        RxNormCode = drug.RxNormCode,
                        Strength = drug.Strength,
                        StrengthUnits = drug.StrengthUnits,
                        GcnSeqNo = drug.GCNSeqNoNull,
                        Rmid = drug.RmIdNull ?? 0,
                        IsPayerExpansion = false,
                        CopayLongTerm = null,
                        CopayMail = null,
                        CopaySpecialty = null,
                        CopayRetail = null,
                        IsFormularyAlternative = false,
                        FormularyStatusName = null,
                        DrugTypeDescription = drug.DrugTypeDesc,
                        EPrescribeIndicator = ViewFindDispensable.EPrescribeIndicator(drug.DrugTypeDesc),
                        AKAIndicator = ViewFindDispensable.AKAIndicator(drug.DrugTypeDesc),
                        IsMaintenanceDrug = false,
                        IsHighRiskDrug = false,
                        IsFormularyClassAlternative = false,

                        // Generic fields
                        GenericDrugId = drug.GenericDispensableUid != Guid.Empty ? drug.GenericDispensableUid : (Guid?)null,
                        GenericMedId = drug.GenericIdNull,
                        GenericDescDisplay = drug.GenericDescDisplay,
                        GenericMnId = drug.GenericMnIdNull,
                        GenericRmid = drug.GenericRmIdNull,
                        GenericDrugName = drug.GenericDrugName,
                        GenericNdc = drug.GenericNdc,
                        GenericRxNormCode = drug.GenericRxNormCode,
                        GenericRxNormQualifier = drug.GenericRxNormQualifier,

                        IsInactiveOrObsolete = drug.IsInactiveOrObsolete,
                    },
                    ResultType = (DrugResultDto.DrugResultType)drug.SourceType,
                    SigId = drug.SigId != Guid.Empty ? drug.SigId : (Guid?)null,
                    SigText =  drug.ProviderDefaultSIGName == null 
                                    ?  drug.SigText?.Replace(drug.DescDisplay, "").Trim() 
                                    :  drug.SigText,
                    StartDate = drug.StartDate,
                    StopDate = drug.StopDate,
                    RelPatientMedicationId = drug.RelPatientMedicationUid != Guid.Empty ? drug.RelPatientMedicationUid : (Guid?)null,
                    CanSkipSigwriter = RelPatientMedication.CanBeSuccessfullyCopiedAsIsWithoutSigwriter(drug.ERxStatusUid, drug.SigQuantityUnitOfMeasureUid),
                    ProviderDefaultSIGName = drug.ProviderDefaultSIGName
                };

                // RequiresConsent is set after construction because it is derived from the name on
                // the DrugDto that was just built.
                drugResult.Drug.RequiresConsent = GetRequiresConsent(drugResult.Drug, consentParameters.ConsentMeds);

                // The template name is looked up once before the loop and reused here; drugs that
                // do not need consent get null.
                drugResult.Drug.RxConsentFormattingTemplateName =
                    drugResult.Drug.RequiresConsent ? rxConsentFormattingTemplateName : null;

                list.Add(drugResult);
            }

            // Sort keys in order: result source rank; then, for generic searches only, rows whose
            // GenericMedId equals their own MedId, which come first because true sorts before
            // false under descending order; then drug name; then stop date newest first, where a
            // missing stop date counts as DateTime.MaxValue so open-ended entries lead; then sig
            // text.
            return
                list.OrderBy(x => _resultSortOrder[x.ResultType])
                    .ThenByDescending(x =>
                        storedProcEnum == DrugSearch.ViewSearchDrugsAndSigsProcedureEnum.ViewSearchGenerics
                        && x.Drug.GenericMedId != null
                        && x.Drug.GenericMedId == x.Drug.MedId
                    )
                    .ThenBy(x => x.Drug.Name)
                    .ThenByDescending(x => x.StopDate ?? DateTime.MaxValue)
                    .ThenBy(x => x.SigText)
                    .ToList();
        }

        /// <summary>
        /// Prefers the RxNorm code over the NDC, and each code is paired with its own code-system
        /// identifier as the cs query value. An empty base URL sets an error message, and a base of
        /// "-" leaves the result as constructed, with no URL and no error.
        /// </summary>
        public GroupedPatientMedicationList.InfoButtonData GetInfoButtonData(string infoButtonBaseUrl, MedicationSIG medicationSig) {
            var result = new GroupedPatientMedicationList.InfoButtonData();

            if (string.IsNullOrEmpty(infoButtonBaseUrl)) {
                result.ErrorMessage = "InfoButton is unavailable";

            } else if (infoButtonBaseUrl != "-") // testing flag
              {
                const string urlTemplate =
                    "{0}?mainSearchCriteria.v.cs={1}&mainSearchCriteria.v.dn=&informationRecipient.languageCode.c=en&mainSearchCriteria.v.c={2}";

                if (!string.IsNullOrEmpty(medicationSig.RXNORMCode)) {
                    result.IsUrlValid = true;
                    result.Url = string.Format(urlTemplate, infoButtonBaseUrl,
                        "2.16.840.1.113883.6.88", medicationSig.RXNORMCode);

                } else if (!string.IsNullOrEmpty(medicationSig.NDC)) {
                    result.IsUrlValid = true;
                    result.Url = string.Format(urlTemplate, infoButtonBaseUrl,
                        "2.16.840.1.113883.6.69", medicationSig.NDC);

                } else {
                    result.ErrorMessage = "Medication has neither RXNORM (RXCUI) nor NDC codes available.";
                }
            }

            return result;
        }

        /// <summary>
        /// Only the drug's Name is used for the consent check.
        /// </summary>
        public bool GetRequiresConsent(DrugDto drug, HashSet<AppService.Core.Models.Users.Settings.ConsentMedicationSettingDto> consentMeds) {
            return GetDrugRequiresPatientConsent(new DrugPatientConsentQueryDto { DrugName = drug.Name }, consentMeds);
        }

        // get the standard UOM based on the dose form
        private ListSIGQuantityUnitOfMeasure GetStandardUom(Neo.Core.ObjectContext context, string doseForm, int medId) {
            int calculationMethodId = 0;
            Guid sigQuantityUnitOfMeasureId = Guid.Empty;

            // The dose form takes the place of the unit name in the same lookup that
            // GetDrugFromSelectedDrug uses. The ref outputs are discarded, and an empty id means
            // there is no standard unit, so the method returns null.
            Guid quantityUnitOfMeasureId = MedicationSIG.FindSIGQuantityUnitOfMeasure(context, doseForm, medId, ref calculationMethodId, ref sigQuantityUnitOfMeasureId);

            return quantityUnitOfMeasureId != Guid.Empty
                ? (new ListSIGQuantityUnitOfMeasureFactory(context)).FindObject(quantityUnitOfMeasureId)
                : null;
        }

        public bool GetDrugRequiresPatientConsent(DrugPatientConsentQueryDto query, HashSet<AppService.Core.Models.Users.Settings.ConsentMedicationSettingDto> consentMeds) {
            // Builds a probe DTO that carries only the drug name and tests set membership, so the
            // outcome depends on the equality that ConsentMedicationSettingDto defines;
            // consentMeds must not be null.
            return consentMeds.Contains(new AppService.Core.Models.Users.Settings.ConsentMedicationSettingDto { DrugName = query.DrugName });
        }
        public List<DrugPackageSizeDto> GetPackageSizes(Neo.Core.ObjectContext context, int medId) {
            var result = new List<DrugPackageSizeDto>();
            // Each package size record for the MedId is mapped one to one, in the order the
            // records are returned.
            foreach (var record in NDD_DrugPackageSizes.GetPackageSizes(context, medId)) {
                DrugPackageSizeDto mapped = _drugPackageSizeMapper.Map(record);
                result.Add(mapped);
            }
            return result;
        }

        private static string GetRxConsentFormattingTemplateName(Neo.Core.ObjectContext context, ConsentParameters consentParameters) {
            // An empty template uid, or a uid with no matching template, gives null, and then no
            // drug gets a template name.
            if (consentParameters.RxConsentFormattingTemplateUid != Guid.Empty) {
                ListFormattingTemplate rtm = new ListFormattingTemplateFactory(context)
                    .FindObject(consentParameters.RxConsentFormattingTemplateUid);
                if (rtm != null) {
                    return rtm.Name;
                }
            }
            return null;
        }
    }
}
