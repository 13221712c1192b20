using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using AppService.Core.Models.Surescripts;
using AppService.Core.Models.Surescripts.Medication;
using AppService.Core.Models.Surescripts.RFS;
using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Surescripts.RFS;

namespace cyviRix.FrameworkBO.Util.Surescripts.RFS
{
    using ErrorReport = cyviRix.Prm.BusinessObject.ErrorReport;

    public partial class RepresentativeFormularyService: SurescriptsCommonRFS
    {
        private const string _RequestType  = "RFS";
        private const string _RequestAction  = "eRepresentativeFormularyServiceRequest.eRxService";
        private const string _AuditAction  = "eRepresentativeFormularyServiceAudit.eRxService";

        private Guid _eRxMessageType;

        public ResponseDto Response;

        #region Utilities ===============================================================================================================
        public class OptionsDto
        {
            public Guid? PharmacyUid { get; set; }
            public Guid? PatienteRxEligibilityUid { get; set; }
            public Guid? ProviderDirectoryUid { get; set; }
            public Guid? Proposed_RelVisitMedicationUid { get; set; }

            public DateTime? InsuranceExpirationDate { get; set; }
            public NeoDate? VisitDate { get; set; }
            public string MedicationSIG_Name { get; set; }
            public bool? MedicationSIG_DispenseAsWritten { get; set; }
            public int? MedicationSIG_RefillQuantity { get; set; }
            public int? MedicationSIG_FDB_MEDID { get; set; }
            public string MedicationSIG_NDC { get; set; }
            public string MedicationSIG_Strength { get; set; }
            public string MedicationSIG_ControlledScheduleTag { get; set; }
            public string MedicationSIG_PotencyUnitCode { get; set; }
            public DateTime? MedicationSIG_CreatedDateTime { get; set; }

            public string MedicationSIG_WritenDate { get; set; }
            public string MedicationSIG_EarliestFillDate { get; set; }

            public string SIGDetail_CommentEPrescribe { get; set; }

            public string PreviousParameters { get; set; }
        }

        #endregion ======================================================================================================================

        #region Constructors and Methods
        //============================================================================================
        public RepresentativeFormularyService(PRMServerContext serverContext, ObjectContext context, OptionsDto optionsDto, INorsaviaClientUtil norsaviaClientUtil = null):
            this(null, serverContext, context, optionsDto, norsaviaClientUtil)
        {
        }

        //============================================================================================
        private void logRFSToErrorReport(IClientRuntimeContext clientRuntimeContext, PRMServerContext serverContext, string errrorText)
        {
            try
            {
                using (ObjectContext context = clientRuntimeContext != null
                    ? ObjectContextFactory.CreateDefaultObjectContext(clientRuntimeContext, "logRFSToErrorReport")
                    : serverContext.PrmDatabase.GetObjectContext("logRFSToErrorReport"))
                {
                    ErrorReport errorReport = (new ErrorReportFactory(context)).CreateObject();
                    errorReport.ComputerName = Environment.MachineName;
                    errorReport.Message = "Representative Formulary Service Error";
                    string errorString = string.Join($"{Environment.NewLine}{Environment.NewLine}", new string[] { errrorText });
                    errorReport.Text = errorString;
                    errorReport.Version = GetType().Assembly.GetName().Version.ToString();

                    context.SaveChanges();
                }
            }
            catch
            {
            }
        }

        //============================================================================================
        public static void FlushAudit(PRMServerContext serverContext, string customerNumber, List<MetricDto> reportMetrics, INorsaviaClientUtil norsaviaClientUtil = null)
        {
            reportMetrics.Clear();
        }

        private void SetFormularyDetails(ObjectContext context, OptionsDto optionsDto, ResponseDto Response, BenefitResponse benefitResponse, ListPharmacy pharmacy, PatienteRxEligibility patienteRxEligibility)

        {
            if(benefitResponse == null)
            {
                return;
            }

            if (benefitResponse == null)
            {
                return;
            }

            if (benefitResponse.MedicationRequestedInformation == null)
            {
                return;
            }

            if (benefitResponse.MedicationRequestedInformation.Length == 0)
            {
                return;
            }

            var mri = benefitResponse.MedicationRequestedInformation[0];

            SetNDCDictionary(context, benefitResponse);

            var medications = new List<MedicationDto>();

            if (mri.MedicationRequested != null)
            {

                var medicationDto = new MedicationDto
                {
                    MedicationAlternativeType = MedicationAlternativeTypeEnum.Requested,
                    MedId = GetMedId(mri),
                    Description = mri.MedicationRequested.DrugDescription,
                    FormularyStatus = GetFormularyStatus(mri.RepresentativeFormularyCoverage != null && mri.RepresentativeFormularyCoverage.FormularyAndCoverage != null ? mri.RepresentativeFormularyCoverage.FormularyAndCoverage : null),
                    FormularyStatusCode = (mri.RepresentativeFormularyCoverage != null && mri.RepresentativeFormularyCoverage.FormularyAndCoverage != null ? mri.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus : null),
                    FormularyCost = mri.RepresentativeFormularyCoverage != null ? mri.RepresentativeFormularyCoverage.RelativeCost : null,
                    FormularyCopays = GetFormularyCopays(mri.RepresentativeFormularyCoverage != null && mri.RepresentativeFormularyCoverage.FormularyAndCoverage != null && mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors != null ? mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors : null, patienteRxEligibility),
                    DrugClass = mri.MedicationRequested != null && mri.MedicationRequested.DrugCoded != null ? DrugClass(context, mri.MedicationRequested.DrugCoded) : null,
                    DrugType = (mri.MedicationRequested != null && mri.MedicationRequested.DrugCoded != null) ? DrugTypeDesc(context, mri.MedicationRequested.DrugCoded) : null,
                    CoverageFactors = (mri.RepresentativeFormularyCoverage != null && mri.RepresentativeFormularyCoverage.FormularyAndCoverage != null && mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors != null ? GetCoverageFactors(mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors) : null),
                    RequiresPA = (mri.RepresentativeFormularyCoverage != null && mri.RepresentativeFormularyCoverage.FormularyAndCoverage != null && mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors != null ? GetRequiresPA(mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors) : false),
                    FormularyCoverageRestrictions = mri.RepresentativeFormularyCoverage != null && mri.RepresentativeFormularyCoverage.FormularyAndCoverage != null && mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors != null ? GetFormularyCoverageRestrictions(mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors) : null,
                    DisplayFormularyEligibilityLabel = GetDisplayFormularyEligibilityLabel(patienteRxEligibility),
                    DisplayFormularyEligibilityExpired = GetDisplayFormularyEligibilityExpired(optionsDto, patienteRxEligibility),
                    DisplaySingleCopayLabel = GetDisplaySingleCopayLabel(pharmacy, mri, patienteRxEligibility),
                    DisplaySingleCopayValue = GetDisplaySingleCopayValue(pharmacy, mri, patienteRxEligibility),
                    DisplayCopay = GetDisplayCopay(mri, patienteRxEligibility),
                    Drug = DrugFetch(context, mri, false)
                };

                medications.Add(medicationDto);

                if (string.IsNullOrEmpty(optionsDto.MedicationSIG_Strength))
                {
                    optionsDto.MedicationSIG_Strength = medications[0]?.Drug?.Strength;
                }
            }

            if (mri.AlternativeMedicationInformation != null)
            {
                var medicationDtoCollection = new List<MedicationDto>();

                medicationDtoCollection.AddRange(mri.AlternativeMedicationInformation.Where(x => x != null).Select(x =>
                {
                    MedicationDto medication = new MedicationDto()
                    {
                        MedicationAlternativeType = GetMedId(x) == GetGenericMedId(context, GetMedId(mri)) ? MedicationAlternativeTypeEnum.Generic : MedicationAlternativeTypeEnum.Preferred,
                        MedId = GetMedId(x),
                        Description = x.AlternativlanleRiation != null ? x.AlternativlanleRiation.DrugDescription : null,
                        PreferenceLevel = x.AlternativePreferenceLevel,
                        FormularyStatus = GetFormularyStatus(x.RepresentativeFormularyCoverage != null && x.RepresentativeFormularyCoverage.FormularyAndCoverage != null ? x.RepresentativeFormularyCoverage.FormularyAndCoverage : null),
                        FormularyStatusCode = (x.RepresentativeFormularyCoverage != null && x.RepresentativeFormularyCoverage.FormularyAndCoverage != null ? x.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus : null),
                        FormularyCost = x.RepresentativeFormularyCoverage != null ? x.RepresentativeFormularyCoverage.RelativeCost : null,
                        FormularyCopays = GetFormularyCopays(x.RepresentativeFormularyCoverage != null && x.RepresentativeFormularyCoverage.FormularyAndCoverage != null && x.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors != null ? x.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors : null, patienteRxEligibility),
                        DrugClass = x.AlternativlanleRiation != null && x.AlternativlanleRiation.DrugCoded != null ? DrugClass(context, x.AlternativlanleRiation.DrugCoded) : null,
                        DrugType = x.AlternativlanleRiation != null && x.AlternativlanleRiation.DrugCoded != null ? DrugTypeDesc(context, x.AlternativlanleRiation.DrugCoded) : null,
                        CoverageFactors = (x.RepresentativeFormularyCoverage != null && x.RepresentativeFormularyCoverage.FormularyAndCoverage != null && x.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors != null ? GetCoverageFactors(x.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors) : null),
                        RequiresPA = (x.RepresentativeFormularyCoverage != null && x.RepresentativeFormularyCoverage.FormularyAndCoverage != null && x.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors != null ? GetRequiresPA(x.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors) : false),
                        FormularyCoverageRestrictions = x.RepresentativeFormularyCoverage != null && x.RepresentativeFormularyCoverage.FormularyAndCoverage != null && x.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors != null ? GetFormularyCoverageRestrictions(x.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors) : null,
                        DisplayFormularyEligibilityLabel = GetDisplayFormularyEligibilityLabel(patienteRxEligibility),
                        DisplayFormularyEligibilityExpired = GetDisplayFormularyEligibilityExpired(optionsDto, patienteRxEligibility),
                        DisplaySingleCopayLabel = GetDisplaySingleCopayLabel(pharmacy, x, patienteRxEligibility),
                        DisplaySingleCopayValue = GetDisplaySingleCopayValue(pharmacy, x, patienteRxEligibility),
                        DisplayCopay = GetDisplayCopay(x, patienteRxEligibility),
                        Drug = DrugFetch(context, x)
                    };

                    return medication;
                }));

                medicationDtoCollection.Sort(new MedicationDtoComparer<MedicationDto>(optionsDto.MedicationSIG_Strength));

                foreach (var x in medicationDtoCollection)
                {
                    medications.Add(x);
                }
            }
            
            if (medications.Where(x => x.MedicationAlternativeType == MedicationAlternativeTypeEnum.Generic).Count() == 0)
            {
                BenefitResponslanleRiationRequestedInformation genericMri = benefitResponse.MedicationRequestedInformation.Length > 1 ? benefitResponse.MedicationRequestedInformation[1] : null;

                if (genericMri != null && genericMri.MedicationRequested != null)
                {
                    medications.Add(new MedicationDto
                    {
                        MedicationAlternativeType = MedicationAlternativeTypeEnum.RequestedGeneric,
                        MedId = GetMedId(genericMri),
                        Description = genericMri.MedicationRequested.DrugDescription,
                        FormularyStatus = GetFormularyStatus(genericMri.RepresentativeFormularyCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage != null ? genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage : null),
                        FormularyStatusCode = (genericMri.RepresentativeFormularyCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage != null ? genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus : null),
                        FormularyCost = genericMri.RepresentativeFormularyCoverage != null ? genericMri.RepresentativeFormularyCoverage.RelativeCost : null,
                        FormularyCopays = GetFormularyCopays(genericMri.RepresentativeFormularyCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors != null ? genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors : null, patienteRxEligibility),
                        DrugClass = genericMri.MedicationRequested.DrugCoded != null ? DrugClass(context, genericMri.MedicationRequested.DrugCoded) : null,
                        DrugType = (genericMri.MedicationRequested.DrugCoded != null) ? DrugTypeDesc(context, genericMri.MedicationRequested.DrugCoded) : null,
                        CoverageFactors = (genericMri.RepresentativeFormularyCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors != null ? GetCoverageFactors(genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors) : null),
                        RequiresPA = (genericMri.RepresentativeFormularyCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors != null ? GetRequiresPA(genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors) : false),
                        FormularyCoverageRestrictions = genericMri.RepresentativeFormularyCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors != null ? GetFormularyCoverageRestrictions(genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors) : null,
                        DisplayFormularyEligibilityLabel = GetDisplayFormularyEligibilityLabel(patienteRxEligibility),
                        DisplayFormularyEligibilityExpired = GetDisplayFormularyEligibilityExpired(optionsDto, patienteRxEligibility),
                        DisplaySingleCopayLabel = GetDisplaySingleCopayLabel(pharmacy, genericMri, patienteRxEligibility),
                        DisplaySingleCopayValue = GetDisplaySingleCopayValue(pharmacy, genericMri, patienteRxEligibility),
                        DisplayCopay = GetDisplayCopay(genericMri, patienteRxEligibility),
                        Drug = DrugFetch(context, genericMri, true)
                    });
                }
            }

            medications.ForEach(x =>
            {
                x.FormularyStatusTerse = ConvertFormularyStatusTerse(x.FormularyStatus);
                x.DisplaySingleCopayTerseValue = ConvertCopayTerse(x.DisplaySingleCopayValue);

                if (x.DisplayCopay is not null)
                {
                    foreach (DisplayCopayDto displayCopayDto in x.DisplayCopay)
                    {
                        displayCopayDto.CopayElidedValue = ConvertCopayTerse(displayCopayDto.CopayValue);
                    }
                }
            });

            Response.Medications = medications.Count > 0 ? medications.ToArray() : null;
        }

        private DrugDto DrugFetch(ObjectContext context, string ndc, bool isAlternative)
        {
            if (string.IsNullOrEmpty(ndc))
            {
                return null;
            }

            var drug = DrugPreFetch(context, ndc);

            if (drug == null)
            {
                return null;
            }

            drug.IsFormularyAlternative = isAlternative;

            return drug;
        }

        private DrugDto DrugFetch(ObjectContext context, global::Surescripts.RFS.BenefitResponslanleRiationRequestedInformation mri, bool isAlternative)
        {
            if (mri.MedicationRequested == null)
            {
                return null;
            }

            if (mri.MedicationRequested.DrugCoded == null)
            {
                return null;
            }

            if (mri.MedicationRequested.DrugCoded.ProductCode == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(mri.MedicationRequested.DrugCoded.ProductCode.Code))
            {
                return null;
            }

            return DrugFetch(context, mri.MedicationRequested.DrugCoded.ProductCode.Code, isAlternative);
        }

        private DrugDto DrugFetch(ObjectContext context, global::Surescripts.RFS.BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation alternative)
        {
            if (alternative.AlternativlanleRiation == null)
            {
                return null;
            }

            if (alternative.AlternativlanleRiation.DrugCoded == null)
            {
                return null;
            }

            if (alternative.AlternativlanleRiation.DrugCoded.ProductCode == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(alternative.AlternativlanleRiation.DrugCoded.ProductCode.Code))
            {
                return null;
            }

            return DrugFetch(context, alternative.AlternativlanleRiation.DrugCoded.ProductCode.Code, true);
        }

        private string[] GetCoverageFactors(global::Surescripts.RFS.CoverageFactors coverageFactors)
        {
            List<string> coverageFactorsList = new List<string>();

            if (coverageFactors.AgeLimit is not null)
            {
                foreach (global::Surescripts.RFS.AgeLimit ageLimit in coverageFactors.AgeLimit)
                {
                    coverageFactorsList.Add(SurescriptsCommonRFS.FormularyCoverageDictionary["AL"] + $": {(ageLimit.MinimumAgeSpecified ? $" Min: {ageLimit.MinimumAge}{(ageLimit.MinimumAgeQualifier == "D" ? " Days" : ageLimit.MinimumAgeQualifier == "Y" ? " Years" : string.Empty)}" : string.Empty)}{(ageLimit.MaximumAgeSpecified ? $" Max: {ageLimit.MaximumAge}{(ageLimit.MaximumAgeQualifier == "D" ? " Days" : ageLimit.MaximumAgeQualifier == "Y" ? " Years" : string.Empty)}" : string.Empty)}{(!ageLimit.MinimumAgeSpecified && !ageLimit.MaximumAgeSpecified ? "Y" : string.Empty)}");
                }
            }

            if (coverageFactors.GenderLimit is not null)
            {
                foreach (global::Surescripts.RFS.GenderCode genderCode in coverageFactors.GenderLimit)
                {
                    coverageFactorsList.Add($"{SurescriptsCommonRFS.FormularyCoverageDictionary["GL"]}" + $": {(genderCode == global::Surescripts.RFS.GenderCode.F ? "Female" : genderCode == global::Surescripts.RFS.GenderCode.M ? "Male" : "Unknown")}");
                }
            }

            if (coverageFactors.QuantityLimit is not null)
            {
                foreach (global::Surescripts.RFS.QuantityLimit quantityLimit in coverageFactors.QuantityLimit)
                {
                    coverageFactorsList.Add(SurescriptsCommonRFS.FormularyCoverageDictionary["QL"] + $": {(quantityLimit.MaximumAmountSpecified ? $"{(quantityLimit.MaximumAmountQualifier == "DL" ? " $" : string.Empty)}{quantityLimit.MaximumAmount}{(quantityLimit.MaximumAmountQualifier == "DS" ? " Days Supply " : quantityLimit.MaximumAmountQualifier == "FL" ? " Fills " : quantityLimit.MaximumAmountQualifier == "QY" ? " Quantity " : string.Empty)}" : string.Empty)}{(!string.IsNullOrEmpty(quantityLimit.MaximumAmountTimePeriod) ? (SurescriptsCommonRFS.QuantityTimePeriodDictionary.ContainsKey(quantityLimit.MaximumAmountTimePeriod) ? string.Format(SurescriptsCommonRFS.QuantityTimePeriodDictionary[quantityLimit.MaximumAmountTimePeriod], quantityLimit.MaximumAmountTimePeriodUnitsSpecified ? quantityLimit.MaximumAmountTimePeriodUnits.ToString() : string.Empty) : string.Empty) : string.Empty)}{(quantityLimit.MaximumAmountTimePeriodStartDateSpecified ? $" Start: {quantityLimit.MaximumAmountTimePeriodStartDate.ToShortDateString()}" : string.Empty)}{(quantityLimit.MaximumAmountTimePeriodEndDateSpecified ? $" End: {quantityLimit.MaximumAmountTimePeriodEndDate.ToShortDateString()}" : string.Empty)}{(!quantityLimit.MaximumAmountSpecified && string.IsNullOrEmpty(quantityLimit.MaximumAmountTimePeriod) && !quantityLimit.MaximumAmountTimePeriodStartDateSpecified && !quantityLimit.MaximumAmountTimePeriodEndDateSpecified ? "Y" : string.Empty)}");
                }
            }

            if (coverageFactors.PriorAuthorizationRequiredSpecified && coverageFactors.PriorAuthorizationRequired == BooleanCode.Y)
            {
                coverageFactorsList.Add(SurescriptsCommonRFS.FormularyCoverageDictionary["PA"]);
            }

            if (coverageFactors.StepTherapySpecified && coverageFactors.StepTherapy == BooleanCode.Y)
            {
                coverageFactorsList.Add(SurescriptsCommonRFS.FormularyCoverageDictionary["ST"]);
            }

            if (coverageFactors.StepDrug is not null && coverageFactors.StepDrug.Length > 0)
            {
                foreach (global::Surescripts.RFS.StepDrug stepDrug in coverageFactors.StepDrug)
                {
                    coverageFactorsList.Add(SurescriptsCommonRFS.FormularyCoverageDictionary["SM"] + $": Step {stepDrug.StepOrder}{(!string.IsNullOrEmpty(stepDrug.NumberToTry) ? $" of {stepDrug.NumberToTry}" : string.Empty)} {stepDrug.StepDrugName}{(stepDrug.DiagnosisCodeQualifierSpecified ? $"{(SurescriptsCommonRFS.StepDiagnosisCodeDictionary.ContainsKey(stepDrug.DiagnosisCodeQualifier.ToString()) ? $" {SurescriptsCommonRFS.StepDiagnosisCodeDictionary[stepDrug.DiagnosisCodeQualifier.ToString()]}" : string.Empty)}" + $" Diagnosis Code: {stepDrug.DiagnosisCode}" : string.Empty)}{string.Empty}{string.Empty}");
                }
            }

            if (coverageFactors.CoverageMessage is not null)
            {
                foreach (global::Surescripts.RFS.CoverageMessage coverageMessage in coverageFactors.CoverageMessage)
                {
                    if (!string.IsNullOrEmpty(coverageMessage.ShortMessage))
                    {
                        coverageFactorsList.Add(SurescriptsCommonRFS.FormularyCoverageDictionary["TM"] + $"{(SurescriptsCommonRFS.TextMessageTypeDictionary.ContainsKey(coverageMessage.MessageType.ToString()) ? $"{SurescriptsCommonRFS.TextMessageTypeDictionary[coverageMessage.MessageType.ToString()]} " : string.Empty)}{(!string.IsNullOrEmpty(coverageMessage.ShortMessage) ? $"Message Short: {coverageMessage.ShortMessage}" : string.Empty)}");
                    }

                    if (!string.IsNullOrEmpty(coverageMessage.LongMessage))
                    {
                        coverageFactorsList.Add(SurescriptsCommonRFS.FormularyCoverageDictionary["TM"] + $"{(SurescriptsCommonRFS.TextMessageTypeDictionary.ContainsKey(coverageMessage.MessageType.ToString()) ? $"{SurescriptsCommonRFS.TextMessageTypeDictionary[coverageMessage.MessageType.ToString()]} " : string.Empty)}{(!string.IsNullOrEmpty(coverageMessage.LongMessage) ? $"Message Long: {coverageMessage.LongMessage}" : string.Empty)}");
                    }
                }
            }

            if (coverageFactors.ResourceLink != null)
            {
                foreach (global::Surescripts.RFS.ResourceLink resourceLink in coverageFactors.ResourceLink)
                {
                    coverageFactorsList.Add(SurescriptsCommonRFS.FormularyCoverageDictionary["RD"] + $"{"Resource Link: "}{(SurescriptsCommonRFS.TextMessageTypeDictionary.ContainsKey(resourceLink.ResourceLinkMessageType.ToString()) ? FormatResourceLinkAnchor(resourceLink.ResourceLink1, SurescriptsCommonRFS.TextMessageTypeDictionary[resourceLink.ResourceLinkMessageType.ToString()]) : string.Empty)}");
                }
            }

            return coverageFactorsList.ToArray();
        }

        private static string FormatResourceLinkAnchor(string url, string label)
        {
            if (!string.IsNullOrWhiteSpace(url)
                && Uri.TryCreate(url.Trim(), UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return $" <a href='{WebUtility.HtmlEncode(url.Trim())}' target='Resource'>{label}</a>";
            }

            return $" {label}";
        }

        private bool GetHasFormulary(MessageType responseMessage)
        {
            if (responseMessage == null)
            {
                return false;
            }

            if (responseMessage.Body == null)
            {
                return false;
            }

            var benefitResponse = responseMessage.Body.Item as BenefitResponse;

            if (benefitResponse == null)
            {
                return false;
            }

            if (benefitResponse.MedicationRequestedInformation == null)
            {
                return false;
            }

            if (benefitResponse.MedicationRequestedInformation.Length == 0)
            {
                return false;
            }

            if (benefitResponse.MedicationRequestedInformation[0].RepresentativeFormularyCoverage == null)
            {
                return false;
            }

            if (benefitResponse.Response == null)
            {
                return false;
            }


            foreach (ReasonCode20 reasonCode20 in benefitResponse.Response.ReasonCode)
            {
                if (reasonCode20 == ReasonCode20.NotProcessed)
                {
                    return false;
                }
            }

            return true;
        }

        private bool GetIsSubstitutePreferred(ObjectContext context, MessageType responseMessage)
        {
            if (responseMessage == null)
            {
                return false;
            }

            BenefitResponse benefitResponse = responseMessage is not null ? (responseMessage.Body.Item as BenefitResponse) : null;

            if (benefitResponse == null)
            {
                return false;
            }

            if (benefitResponse.MedicationRequestedInformation == null)
            {
                return false;
            }

            if (benefitResponse.MedicationRequestedInformation.Length == 0)
            {
                return false;
            }

            BenefitResponslanleRiationRequestedInformation mri = benefitResponse.MedicationRequestedInformation[0];

            if (mri == null)
            {
                return false;
            }

            if (mri.RepresentativeFormularyCoverage == null)
            {
                return false;
            }

            if (mri.RepresentativeFormularyCoverage.FormularyAndCoverage == null)
            {
                return false;
            }

            short requestedCopayLevel = -2;
            if (!string.IsNullOrEmpty(mri.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus))
            {
                if (mri.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus == "U")
                {
                    requestedCopayLevel = -1;
                }
                else
                {
                    requestedCopayLevel = Int16.Parse(mri.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus);
                }
            }

            var alternativeMri = GetGenericAlternative(context, mri.AlternativeMedicationInformation, GetMedId(mri.MedicationRequested.DrugCoded));

            if (alternativeMri != null && alternativeMri.RepresentativeFormularyCoverage != null && alternativeMri.RepresentativeFormularyCoverage.FormularyAndCoverage != null && alternativeMri.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus != null)
            {
                short alternativeCopayLevel = -2;
                if (alternativeMri.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus == "U")
                {
                    alternativeCopayLevel = -1;
                }
                else
                {
                    alternativeCopayLevel = Int16.Parse(alternativeMri.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus);

                }
                if (requestedCopayLevel <= alternativeCopayLevel)
                {
                    return true;
                }
            }

            var genericMri = benefitResponse.MedicationRequestedInformation.Length > 1 ? benefitResponse.MedicationRequestedInformation[1] : null;

            if (genericMri != null && genericMri.RepresentativeFormularyCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage != null && genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus != null)
            {
                short genericCopayLevel = -2;
                if (genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus == "U")
                {
                    genericCopayLevel = -1;
                }
                else
                {
                    genericCopayLevel = Int16.Parse(genericMri.RepresentativeFormularyCoverage.FormularyAndCoverage.FormularyStatus);

                }
                if (requestedCopayLevel <= genericCopayLevel)
                {
                    return true;
                }
            }

            return false;
        }

        private bool? GetRequiresPA(global::Surescripts.RFS.CoverageFactors coverageFactors)
        {
            if (!coverageFactors.PriorAuthorizationRequiredSpecified)
            {
                return false;
            }

            return coverageFactors.PriorAuthorizationRequired == global::Surescripts.RFS.BooleanCode.Y;
        }

        private string GetFormularyStatus(global::Surescripts.RFS.FormularyAndCoverage formularyAndCoverage)
        {
            if (formularyAndCoverage == null)
            {
                return null;
            }

            short copayLevel = -2;
            string formularyStatusText = null;
            if (!string.IsNullOrEmpty(formularyAndCoverage.FormularyStatus))
            {
                formularyStatusText = formularyAndCoverage.FormularyStatusText;
                if (formularyAndCoverage.FormularyStatus == "U")
                {
                    copayLevel = -1;
                }
                else
                {
                    copayLevel = Int16.Parse(formularyAndCoverage.FormularyStatus);
                }
            }

            if (!string.IsNullOrEmpty(formularyStatusText))
            {
                return AssimilateFormularyStatus(formularyStatusText);
            }

            if (copayLevel > 2)
            {
                return string.Format(SurescriptsCommonRFS.FormularyStatusDictionary["#"], copayLevel - 2);
            }

            if (copayLevel > -2)
            {
                return string.Format(SurescriptsCommonRFS.FormularyStatusDictionary[copayLevel.ToString()], copayLevel - 2);
            }

            return null;
        }

        private string GetFormularyCoverageRestrictions(global::Surescripts.RFS.CoverageFactors coverageFactors)
        {
            if (coverageFactors == null)
            {
                return null;
            }

            List<string> restrictions = new List<string>();
            if (coverageFactors.PriorAuthorizationRequiredSpecified && coverageFactors.PriorAuthorizationRequired == BooleanCode.Y)
            {
                restrictions.Add("PA");
            }
            if (coverageFactors.AgeLimit != null)
            {
                restrictions.Add("AL");
            }
            if (coverageFactors.CoverageMessage != null)
            {
                restrictions.Add("TM");
            }
            if (coverageFactors.GenderLimit != null)
            {
                restrictions.Add("GL");
            }
            if (coverageFactors.QuantityLimit != null)
            {
                restrictions.Add("QL");
            }
            if (coverageFactors.ResourceLink != null)
            {
                restrictions.Add("RD");
            }
            if (coverageFactors.StepDrug != null)
            {
                restrictions.Add("ST");
            }
            if (coverageFactors.StepTherapySpecified && coverageFactors.StepTherapy == BooleanCode.Y)
            {
                restrictions.Add("SM");
            }

            if (restrictions.Count > 0)
            {
                return string.Join("|", restrictions);
            }

            return null;
        }

        private string GetDisplayFormularyEligibilityLabel(PatienteRxEligibility patienteRxEligibility)
        {
            if (patienteRxEligibility is null || (!patienteRxEligibility.LastDownloadedDateTimeNull.HasValue || patienteRxEligibility.LastDownloadedDateTime <= DateTime.MinValue))
            {
                return $"Rx Benefits: N/A";
            }
            return $"Rx Benefits: " + patienteRxEligibility.LastDownloadedDateTimeNull.Value.ToShortDateString();
        }

        private bool GetDisplayFormularyEligibilityExpired(OptionsDto optionsDto, PatienteRxEligibility patienteRxEligibility)
        {
            if (patienteRxEligibility is null || (!patienteRxEligibility.LastDownloadedDateTimeNull.HasValue || patienteRxEligibility.LastDownloadedDateTime <= DateTime.MinValue))
            {
                return true;
            }

            TimeSpan ts = DateTime.Now.Subtract(patienteRxEligibility.LastDownloadedDateTime);
            if (ts.Days <= 2)
            {
                if (optionsDto.InsuranceExpirationDate != null)
                {
                    if (optionsDto.InsuranceExpirationDate.Value < DateTime.Now)
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        private string DisplayFormatCopay(global::Surescripts.RFS.CopayFactors copayFactors)
        {
            StringBuilder sb = new StringBuilder();
            if (copayFactors.FlatCopayAmountSpecified)
            {
                if (!copayFactors.FirstCopayTermSpecified || copayFactors.FirstCopayTerm != FirstCopayTerms.P)
                {
                    sb.Append(FormatDollarAmount(copayFactors.FlatCopayAmount.ToString()));
                    if (copayFactors.PercentCopayRateSpecified)
                    {
                        sb.Append(" + ");
                    }
                }
            }

            if (copayFactors.PercentCopayRateSpecified)
            {
                sb.Append(SIGDetail.SurescriptsNumericTrim((copayFactors.PercentCopayRate * 100).ToString()) + "%");
            }

            if (copayFactors.FlatCopayAmountSpecified && copayFactors.FirstCopayTermSpecified && copayFactors.FirstCopayTerm == FirstCopayTerms.P)
            {
                if (copayFactors.PercentCopayRateSpecified)
                {
                    sb.Append(" + ");
                }

                sb.Append(FormatDollarAmount(copayFactors.FlatCopayAmount.ToString()));
            }

            if (copayFactors.PercentCopayRateSpecified)
            {
                if (copayFactors.MinimumCopaySpecified && copayFactors.MaximumCopaySpecified)
                {
                    sb.Append(" (Min:" + FormatDollarAmount(copayFactors.MinimumCopay.ToString()) + " Max:" + FormatDollarAmount(copayFactors.MaximumCopay.ToString()) + ")");
                }
                else if (copayFactors.MinimumCopaySpecified)
                {
                    sb.Append(" (Min:" + FormatDollarAmount(copayFactors.MinimumCopay.ToString()) + ")");
                }
                else if (copayFactors.MaximumCopaySpecified)
                {
                    sb.Append(" (Max:" + FormatDollarAmount(copayFactors.MaximumCopay.ToString()) + ")");
                }
            }

            if (copayFactors.CopayTierSpecified)
            {
                if (copayFactors.FlatCopayAmountSpecified || copayFactors.PercentCopayRateSpecified)
                {
                    sb.Append(", ");
                }
                sb.Append("Tier " + copayFactors.CopayTier.ToString());
            }

            if (copayFactors.MaximumCopayTierSpecified)
            {
                sb.Append(" of " + copayFactors.MaximumCopayTier.ToString());
            }

            if (copayFactors.DaysSupplyPerCopaySpecified)
            {
                sb.Append(", " + copayFactors.DaysSupplyPerCopay.ToString() + " Days Supply");
            }

            if (copayFactors.OutOfPocketRangeStartSpecified)
            {
                sb.Append(" With Out Of Pocket Range (" + FormatDollarAmount(copayFactors.OutOfPocketRangeStart.ToString()));

                if (copayFactors.OutOfPocketRangeEndSpecified)
                {
                    sb.Append(" - " + FormatDollarAmount(copayFactors.OutOfPocketRangeEnd.ToString()) + ")");
                }
                else
                {
                    sb.Append(" with no upper range)");
                }
            }

            return sb.ToString();
        }

        private List<Tuple<string, string>> GetFormularyCopaysNotEligible(global::Surescripts.RFS.CopayFactors[] copayFactors, PatienteRxEligibility patienteRxEligibility)
        {
            List<Tuple<string, string>> formularyCopaysNotEligible = new List<Tuple<string, string>>();

            bool hasRetailCopay = false;
            bool hasMailCopay = false;

            if (copayFactors != null)
            {
                foreach (var copayFactor in copayFactors)
                {
                    if (copayFactor.PharmacyTypeSpecified)
                    {
                        switch (copayFactor.PharmacyType)
                        {
                            case PharmacyType.R:
                                hasRetailCopay = true;
                                break;

                            case PharmacyType.M:
                                hasMailCopay = true;
                                break;
                        }
                    }
                }
            }

            if (!hasRetailCopay && !patienteRxEligibility.PharmacyEligible)
            {
                formularyCopaysNotEligible.Add(new Tuple<string, string>("Copay Retail", "Not Eligible"));
            }

            if (!hasMailCopay && !patienteRxEligibility.MailOrderEligible)
            {
                formularyCopaysNotEligible.Add(new Tuple<string, string>("Copay Mail", "Not Eligible"));
            }

            return formularyCopaysNotEligible;
        }

        private string[] GetFormularyCopays(global::Surescripts.RFS.CopayFactors[] copayFactors, PatienteRxEligibility patienteRxEligibility)
        {
            List<string> formularyCoyaysList = new List<string>();

            if (copayFactors != null)
            {
                foreach (var copayFactor in copayFactors)
                {
                    formularyCoyaysList.Add($"{GetCopayLabel(copayFactor)}: {GetCopayValue(copayFactor, patienteRxEligibility)}");
                }
            }

            if (formularyCoyaysList.Count == 0)
            {
                return null;
            }

            return formularyCoyaysList.ToArray();
        }

        private string GetCopayValue(global::Surescripts.RFS.CopayFactors copayFactors, PatienteRxEligibility patienteRxEligibility)
        {
            if (copayFactors is null)
            {
                return string.Empty;
            }

            if (copayFactors.PharmacyTypeSpecified && copayFactors.PharmacyType == PharmacyType.R && patienteRxEligibility is not null && !patienteRxEligibility.PharmacyEligible)
            {
                return "Not Eligible";
            }

            if (copayFactors.PharmacyTypeSpecified && copayFactors.PharmacyType == PharmacyType.M && patienteRxEligibility is not null && !patienteRxEligibility.MailOrderEligible)
            {
                return "Not Eligible";
            }

            return DisplayFormatCopay(copayFactors);
        }

        private string GetCopayLabel(global::Surescripts.RFS.CopayFactors copayFactors)
        {
            if (copayFactors == null)
            {
                return null;
            }
            else if (!copayFactors.PharmacyTypeSpecified)
            {
                return "Copay";
            }
            else
            {
                switch (copayFactors.PharmacyType)
                {
                    case PharmacyType.R:
                        return "Copay Retail";

                    case PharmacyType.M:
                        return "Copay Mail";

                    case PharmacyType.S:
                        return "Copay Specialty";

                    case PharmacyType.L:
                        return "Copay LongTerm";

                    case PharmacyType.A:
                        return "Copay";

                    default:
                        return "Copay";
                }
            }
        }

        private global::Surescripts.RFS.CopayFactors GetDisplayPick(ListPharmacy pharmacy, PatienteRxEligibility patienteRxEligibility, global::Surescripts.RFS.BenefitResponslanleRiationRequestedInformation mri)
        {
            if (mri == null)
            {
                return null;
            }

            if (mri.RepresentativeFormularyCoverage == null)
            {
                return null;
            }

            if (mri.RepresentativeFormularyCoverage.FormularyAndCoverage == null)
            {
                return null;
            }

            if (mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors == null)
            {
                return null;
            }

            return GetDisplayPick(mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors, pharmacy, patienteRxEligibility);
        }

        private global::Surescripts.RFS.CopayFactors GetDisplayPick(ListPharmacy pharmacy, PatienteRxEligibility patienteRxEligibility, global::Surescripts.RFS.BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation mri)
        {
            if (mri == null)
            {
                return null;
            }

            if (mri.RepresentativeFormularyCoverage == null)
            {
                return null;
            }

            if (mri.RepresentativeFormularyCoverage.FormularyAndCoverage == null)
            {
                return null;
            }

            if (mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors == null)
            {
                return null;
            }

            return GetDisplayPick(mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors, pharmacy, patienteRxEligibility);
        }

        private global::Surescripts.RFS.CopayFactors GetDisplayPick(global::Surescripts.RFS.CopayFactors[] copayFactors, ListPharmacy pharmacy, PatienteRxEligibility patienteRxEligibility)
        {
            if (copayFactors == null)
            {
                return null;
            }

            if (copayFactors.Length == 0)
            {
                return null;
            }

            prmPharmacyTypeEnum displayPharmacyType = GetDisplayPharmacyType(pharmacy);

            foreach (var x in copayFactors)
            {
                if (x.PharmacyTypeSpecified)
                {
                    switch (x.PharmacyType)
                    {
                        case PharmacyType.R:
                            if (displayPharmacyType == prmPharmacyTypeEnum.retail)
                            {
                                return x;
                            }
                            break;

                        case PharmacyType.M:
                            if (displayPharmacyType == prmPharmacyTypeEnum.mail)
                            {
                                return x;
                            }
                            break;

                        case PharmacyType.S:
                            if (displayPharmacyType == prmPharmacyTypeEnum.specialty)
                            {
                                return x;
                            }
                            break;

                        case PharmacyType.L:
                            if (displayPharmacyType == prmPharmacyTypeEnum.longterm)
                            {
                                return x;
                            }
                            break;
                    }
                }
            }

            foreach (var x in copayFactors)
            {
                if (x.PharmacyTypeSpecified)
                {
                    switch (x.PharmacyType)
                    {
                        case PharmacyType.A:
                            return x;
                    }
                }
            }

            return copayFactors[0];
        }

        private string GetDisplaySingleCopayLabel(ListPharmacy pharmacy, global::Surescripts.RFS.BenefitResponslanleRiationRequestedInformation mri, PatienteRxEligibility patienteRxEligibility)
        {
            return GetCopayLabel(GetDisplayPick(pharmacy, patienteRxEligibility, mri));
        }

        private string GetDisplaySingleCopayLabel(ListPharmacy pharmacy, BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation mri, PatienteRxEligibility patienteRxEligibility)
        {
            return GetCopayLabel(GetDisplayPick(pharmacy, patienteRxEligibility, mri));
        }

        private string GetDisplaySingleCopayValue(ListPharmacy pharmacy, BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation mri, PatienteRxEligibility patienteRxEligibility)
        {
            return GetCopayValue(GetDisplayPick(pharmacy, patienteRxEligibility, mri), patienteRxEligibility);
        }

        private string GetDisplaySingleCopayValue(ListPharmacy pharmacy, global::Surescripts.RFS.BenefitResponslanleRiationRequestedInformation mri, PatienteRxEligibility patienteRxEligibility)
        {
            return GetCopayValue(GetDisplayPick(pharmacy, patienteRxEligibility, mri), patienteRxEligibility);
        }

        private DisplayCopayDto[] GetDisplayCopay(global::Surescripts.RFS.BenefitResponslanleRiationRequestedInformation mri, PatienteRxEligibility patienteRxEligibility)
        {
            global::Surescripts.RFS.CopayFactors[] copayFactors = mri != null ? (mri.RepresentativeFormularyCoverage != null && mri.RepresentativeFormularyCoverage.FormularyAndCoverage != null ? mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors : null) : null;

            List<DisplayCopayDto> displayCopayList = new List<DisplayCopayDto>();
            if (copayFactors != null)
            {
                foreach (var x in copayFactors)
                {
                    string copayValue = GetCopayValue(x, patienteRxEligibility);

                    displayCopayList.Add(new DisplayCopayDto
                    {
                        CopayLabel = GetCopayLabel(x),
                        CopayValue = copayValue,
                        PharmacyID = null
                    });
                }
            }

            if (displayCopayList.Count == 0)
            {
                return null;
            }

            return displayCopayList.ToArray();
        }

        private DisplayCopayDto[] GetDisplayCopay(BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation mri, PatienteRxEligibility patienteRxEligibility)
        {
            if (mri == null)
            {
                return null;
            }

            if (mri.RepresentativeFormularyCoverage == null)
            {
                return null;
            }

            if (mri.RepresentativeFormularyCoverage.FormularyAndCoverage == null)
            {
                return null;
            }

            if (mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors == null)
            {
                return null;
            }

            List<DisplayCopayDto> displayCopayList = new List<DisplayCopayDto>();
            foreach (var x in mri.RepresentativeFormularyCoverage.FormularyAndCoverage.CopayFactors)
            {
                string copayValue = GetCopayValue(x, patienteRxEligibility);

                displayCopayList.Add(new DisplayCopayDto
                {
                    CopayLabel = GetCopayLabel(x),
                    CopayValue = copayValue,
                    PharmacyID = null
                });

            }
            if (displayCopayList.Count > 0)
            {
                return displayCopayList.ToArray();
            }

            return null;
        }
        #endregion ============================================================================================================
    }
}
