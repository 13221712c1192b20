/*
 * Runs one patient medication benefit check through SendBenefitRequest and turns the reply into
 * display-ready MedicationDto records on Response. The constructor does all the work: it loads the
 * chosen pharmacy, sends the request, then SetFormularyDetails reads the first
 * requested-medication entry, its alternatives and, when no alternative is tagged generic, a
 * second requested entry. Each medication gets per-pharmacy PricingCoverageDto rows, one best-fit
 * price chosen by GetDisplayPick, a list of copay lines and a restriction flag. The NDC, NCPDP and
 * pharmacy dictionaries are read by every builder, so the two Set...Dictionary calls run before
 * any building starts. Any exception leaves Response marked as error.
 */
#region cyviRix Namespaces
using AppService.Core.Models.Surescripts;
using AppService.Core.Models.Surescripts.Medication;
using AppService.Core.Models.Surescripts.PMBC;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Core;
using Newtonsoft.Json;
using Surescripts.RFS;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
#endregion cyviRix Namespaces

namespace cyviRix.FrameworkBO.Util.Surescripts.RFS
{
    #region PatientMedicationBenefitCheck implementation class
    /// <summary>
    /// The result lives in the public Response field, which the constructor fills. Callers read
    /// Response after construction; no separate run method is called.
    /// </summary>
    public class PatientMedicationBenefitCheck : SurescriptsCommonRFS
    {
        #region Local Class
        /// <summary>
        /// Carries the caller's choices into a check. PharmacyUid picks the pharmacy that anchors
        /// price selection. SIGDetail_QuantityTrim is compared with priced quantities to decide
        /// when a Qty note is shown. The whole object is also handed to SendBenefitRequest.
        /// </summary>
        public class OptionsDto
        {
            /// <summary>
            /// When null, no pharmacy is loaded. GetDisplayPick then gets a null ncpdpid and skips
            /// its pharmacy-id step, and GetDisplayPharmacyType receives a null pharmacy.
            /// </summary>
            public Guid? PharmacyUid { get; set; }
            public Guid? PatienteRxEligibilityUid { get; set; }
            public Guid? ProviderDirectoryUid { get; set; }
            public Guid? Proposed_RelVisitMedicationUid { get; set; }
            public NeoDate? VisitDate { get; set; }
            public string MedicationSIG_AuthorCode { get; set; }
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
            public string SIGDetail_DirectionEPrescribe { get; set; }
            /// <summary>
            /// Compared by plain string equality with SIGDetail.SurescriptsNumericTrim of each
            /// priced quantity. When the two texts are equal no Qty note is added; otherwise "
            /// Qty:" plus the trimmed priced value is appended to the price text.
            /// </summary>
            public string SIGDetail_QuantityTrim { get; set; }
            public string SIGDetail_CommentEPrescribe { get; set; }
            public short? SIGDetail_DurationNull { get; set; }
            public string PreviousParameters { get; set; }
        }
        #endregion Local Class

        #region Generic Implementation

        #region Common
        /// <summary>
        /// _RequestType and _RequestAction are the request type and action values the constructor
        /// passes to SendBenefitRequest.
        /// </summary>
        private const string _RequestType = "PMBC";
        private const string _RequestAction = "ePatientMedicationBenefitCheckRequestV2.eRxService";
        private const string _AuditAction = "ePatientMedicationBenefitCheckAudit.eRxService";
        private Guid _eRxMessageType = Guid.Empty;
        /// <summary>
        /// Created first in the constructor, so even a failed check leaves callers a non-null
        /// object that carries a status.
        /// </summary>
        public ResponseDto Response;

        /// <summary>
        /// Empties reportMetrics in place and reads none of its other arguments. Passing a null
        /// list throws NullReferenceException.
        /// </summary>
        public static void FlushAudit(PRMServerContext serverContext, string customerNumber, List<MetricDto> reportMetrics, string reportFormularyStatus, bool reportPriorAuthorization, string reportCoverageAlerts, bool reportePA, string reportePAID, INorsaviaClientUtil norsaviaClientUtil = null)
        {
            reportMetrics.Clear();
        }
        #endregion Common


        /// <summary>
        /// Asks the clearinghouse for the patient's pricing and coverage of the medication the options describe and
        /// reads its benefit response into Response (completed); a failure leaves Response in error.
        /// </summary>
        public PatientMedicationBenefitCheck(PRMServerContext serverContext, ObjectContext context, OptionsDto optionsDto, cyviRix.FrameworkBO.Util.INorsaviaClientUtil norsaviaClientUtil)
        {
            // Set before the try block so the catch always has an existing object whose Status it
            // can change.
            Response = new ResponseDto { Status = StatusEnum.processing };
            try
            {
                // The pharmacy is looked up before the request is sent. Without a uid it stays
                // null, and later code reaches its master pharmacy id only through
                // null-conditional access.
                ListPharmacy pharmacy = optionsDto.PharmacyUid.HasValue ? new ListPharmacyFactory(context).FindObject(optionsDto.PharmacyUid.Value) : null;
                // The options object is passed whole. An exception from sending or from parsing
                // below skips straight to the catch, which sets the error status.
                MessageType reply = SendBenefitRequest(serverContext, norsaviaClientUtil, _RequestType, _RequestAction, optionsDto);
                // ResponseID is copied before parsing. A reply whose body later fails to parse
                // still keeps its message id on an errored Response.
                Response.ResponseID = reply?.Header?.MessageID;
                // A body of any type other than BenefitResponse becomes null through the as cast,
                // so SetFormularyDetails returns at once and the check still ends completed with
                // no medications. The pharmacy's master id becomes the ncpdpid that anchors price
                // picks and hides that pharmacy's name in copay text.
                SetFormularyDetails(context, optionsDto, Response, reply?.Body?.Item as BenefitResponse, pharmacy, pharmacy?.MasterPharmacy?.PharmacyID);
                // Reached only when parsing finished without throwing.
                Response.Status = StatusEnum.completed;
            }
            catch (Exception)
            {
                // Every exception ends here. Medications is assigned only on the last line of
                // SetFormularyDetails, so on error it is never set from this reply.
                Response.Status = StatusEnum.error;
            }
        }

        #region Deserialize Response
        /// <summary>
        /// Builds Response.Medications from the reply in three passes. First the requested drug
        /// from the first MedicationRequestedInformation entry, then each of its alternatives,
        /// then, only if no alternative was tagged Generic, the second entry tagged
        /// GenericBrandUndetermined. A final pass gives every entry its terse formulary and price
        /// text. The Response parameter hides the field of the same name; the constructor passes
        /// the field, so both refer to one object.
        /// </summary>
        private void SetFormularyDetails(ObjectContext context, OptionsDto optionsDto, ResponseDto Response, BenefitResponse benefitResponse, ListPharmacy pharmacy, string ncpdpid)
        {
            // A null body, a null list or an empty list each return without touching
            // Response.Medications.
            if (benefitResponse == null) { return; }
            if (benefitResponse.MedicationRequestedInformation == null) { return; }
            if (benefitResponse.MedicationRequestedInformation.Length == 0) { return; }

            // Only the first entry describes the medication that was asked about. A second entry,
            // if any, is read only in the generic fallback below.
            var mri = benefitResponse.MedicationRequestedInformation[0];
            // Both calls come before any builder runs. The builders read NDCDictionary for
            // restriction checks, NCPDPDictionary for pharmacy names and PharmacyDictionary for
            // pharmacy records.
            SetNDCDictionary(context, benefitResponse);
            SetNCPDPDictionary(context, benefitResponse, pharmacy);

            // Entries keep a fixed order in the final array: the requested drug, then alternatives
            // in reply order, then the fallback entry.
            var medications = new List<MedicationDto>();

            //Standard Medication
            if (mri.MedicationRequested != null)
            {
                // Only coverages with both a Pharmacy and a PricingCoverage feed the formulary
                // status and the PricingCoverages rows. Strength joins the value with translated
                // unit and form codes, so value 10 with both codes gives "10 (unit) (form)".
                // Quantity puts the qualifier text right after the trimmed number and the unit
                // after a space, while QuantityRequested uses " UOM: " instead. Qualifier ND shows
                // as "NDC" and FI as "MedID"; others show as "Product Code (X)" or "DB Code (X)".
                // Dates use the current culture's short date. Drug is fetched with isAlternative
                // false.
                medications.Add(new MedicationDto()
                {
                    MedicationAlternativeType = MedicationAlternativeTypeEnum.Requested,
                    MedId = GetMedId(mri),
                    Description = mri.MedicationRequested.DrugDescription,
                    FormularyStatus = GetFormularyStatus(
                        mri.PatientSpecificPricingCoverages != null ? mri.PatientSpecificPricingCoverages
                            .Where(xx => xx.Pharmacy != null && xx.PricingCoverage != null)
                            .Select(xx => xx.PricingCoverage)
                            .ToArray() : new PricingCoverageFactors[0],
                        mri.MedicationRequested.DrugCoded),
                    QuantityRequested = $"{(mri.MedicationRequested.Quantity != null ? SIGDetail.SurescriptsNumericTrim(mri.MedicationRequested.Quantity.Value) : string.Empty)}{(mri.MedicationRequested.Quantity != null && mri.MedicationRequested.Quantity.QuantityUnitOfMeasure != null && !string.IsNullOrEmpty(mri.MedicationRequested.Quantity.QuantityUnitOfMeasure.Code) ? $" UOM: {cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(mri.MedicationRequested.Quantity.QuantityUnitOfMeasure.Code)}" : string.Empty)}",
                    DaysSupplyRequested = mri.MedicationRequested.DaysSupply,
                    ProductCodeQualifier = mri.MedicationRequested.DrugCoded != null && mri.MedicationRequested.DrugCoded.ProductCode != null ? (mri.MedicationRequested.DrugCoded.ProductCode.Qualifier == ProductQualifiersCodeExtended.ND.ToString() ? "NDC" : $"Product Code ({mri.MedicationRequested.DrugCoded.ProductCode.Qualifier})") : string.Empty,
                    ProductCode = mri.MedicationRequested.DrugCoded != null && mri.MedicationRequested.DrugCoded.ProductCode != null ? mri.MedicationRequested.DrugCoded.ProductCode.Code : string.Empty,
                    DrugDbCodeQualifier = mri.MedicationRequested.DrugCoded != null && mri.MedicationRequested.DrugCoded.DrugDBCode != null ? (mri.MedicationRequested.DrugCoded.DrugDBCode.Qualifier == "FI" ? "MedID" : $"DB Code ({mri.MedicationRequested.DrugCoded.DrugDBCode.Qualifier})") : string.Empty,
                    DrugDbCode = mri.MedicationRequested.DrugCoded != null && mri.MedicationRequested.DrugCoded.DrugDBCode != null ? mri.MedicationRequested.DrugCoded.DrugDBCode.Code : string.Empty,
                    DeaSchedule = mri.MedicationRequested.DrugCoded != null && mri.MedicationRequested.DrugCoded.DEASchedule != null ? cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_DEASchedule(mri.MedicationRequested.DrugCoded.DEASchedule.Code) : string.Empty,
                    Strength = mri.MedicationRequested.DrugCoded != null && mri.MedicationRequested.DrugCoded.Strength != null ? $"{mri.MedicationRequested.DrugCoded.Strength.StrengthValue}{(mri.MedicationRequested.DrugCoded.Strength.StrengthUnitOfMeasure != null && !string.IsNullOrEmpty(mri.MedicationRequested.DrugCoded.Strength.StrengthUnitOfMeasure.Code) ? $" ({AssimilateStrengthUnitOfMeasure(mri.MedicationRequested.DrugCoded.Strength.StrengthUnitOfMeasure.Code)})" : string.Empty)}{(mri.MedicationRequested.DrugCoded.Strength.StrengthForm != null && !string.IsNullOrEmpty(mri.MedicationRequested.DrugCoded.Strength.StrengthForm.Code) ? $" ({AssimilateStrengthForm(mri.MedicationRequested.DrugCoded.Strength.StrengthForm.Code)})" : string.Empty)}" : string.Empty,
                    Quantity = mri.MedicationRequested.Quantity != null ? $"{SIGDetail.SurescriptsNumericTrim(mri.MedicationRequested.Quantity.Value)}{(QuantityCodeListQualifierDictionary.ContainsKey(mri.MedicationRequested.Quantity.CodeListQualifier.ToString()) ? QuantityCodeListQualifierDictionary[mri.MedicationRequested.Quantity.CodeListQualifier.ToString()] : string.Empty)}{(mri.MedicationRequested.Quantity.QuantityUnitOfMeasure != null ? $" {cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(mri.MedicationRequested.Quantity.QuantityUnitOfMeasure.Code.ToString())}" : string.Empty)}" : string.Empty,
                    WrittenDate = mri.MedicationRequested.WrittenDate != null ? mri.MedicationRequested.WrittenDate.Item.ToShortDateString() : string.Empty,
                    LastFillDate = mri.MedicationRequested.LastFillDate != null ? mri.MedicationRequested.LastFillDate.Item.ToShortDateString() : string.Empty,
                    ExpirationDate = mri.MedicationRequested.ExpirationDate != null ? mri.MedicationRequested.ExpirationDate.Item.ToShortDateString() : string.Empty,
                    EarliestFillDate = mri.MedicationRequested.EffectiveDate != null ? mri.MedicationRequested.EffectiveDate.Item.ToShortDateString() : string.Empty,
                    PeriodEndDate = mri.MedicationRequested.PeriodEnd != null ? mri.MedicationRequested.PeriodEnd.Item.ToShortDateString() : string.Empty,
                    DeliveredOnDate = mri.MedicationRequested.DeliveredOnDate != null ? mri.MedicationRequested.DeliveredOnDate.Item.ToShortDateString() : string.Empty,
                    ValidatedOnDate = mri.MedicationRequested.DateValidated != null ? mri.MedicationRequested.DateValidated.Item.ToShortDateString() : string.Empty,
                    DispenseAsWritten = mri.MedicationRequested.SubstitutionsSpecified ? (mri.MedicationRequested.Substitutions == SubstitutionCodeRestricted.Item0 ? "No" : (mri.MedicationRequested.Substitutions == SubstitutionCodeRestricted.Item1 ? "Yes" : string.Empty)) : string.Empty,
                    NumberOfRefills = mri.MedicationRequested.NumberOfRefills != null ? string.Join(" ", mri.MedicationRequested.NumberOfRefills.Select(r => r).ToList()) : string.Empty,
                    Diagnoses = mri.MedicationRequested.Diagnosis != null ? string.Join(", ", mri.MedicationRequested.Diagnosis.SelectMany(d => new[] { d.Primary, d.Secondary }).Where(d => d != null).Select(d => $"{d.Description} ({d.Code})").ToList()) : string.Empty,
                    CouponNumber = mri.MedicationRequested.CouponNumber,
                    Note = mri.MedicationRequested.Note,
                    PriorAuthorization = mri.MedicationRequested.PriorAuthorization,
                    PriorAuthorizationStatus = mri.MedicationRequested.PriorAuthorizationStatusSpecified && PriorAuthorizationStatusDictionary.ContainsKey(mri.MedicationRequested.PriorAuthorizationStatus.ToString()) ? PriorAuthorizationStatusDictionary[mri.MedicationRequested.PriorAuthorizationStatus.ToString()] : string.Empty,
                    CompoundInformation = mri.MedicationRequested.OtherCompoundInformation != null && mri.MedicationRequested.OtherCompoundInformation.CompoundCodedSpecified && CompoundInfoDictionary.ContainsKey(mri.MedicationRequested.OtherCompoundInformation.CompoundCoded.ToString()) ? $"{CompoundInfoDictionary[mri.MedicationRequested.OtherCompoundInformation.CompoundCoded.ToString()]}{(mri.MedicationRequested.OtherCompoundInformation.FinalCompoundPharmaceuticalDosageForm != null ? $" ({mri.MedicationRequested.OtherCompoundInformation.FinalCompoundPharmaceuticalDosageForm.Code})" : string.Empty)}" : string.Empty,
                    SigText = mri.MedicationRequested.Sig != null ? mri.MedicationRequested.Sig.SigText : string.Empty,
                    RefillsRemaining = mri.MedicationRequested.RefillsRemaining,
                    RefillsLimit = mri.MedicationRequested.RefillsLimitSpecified ? mri.MedicationRequested.RefillsLimit == BooleanCode.N ? "No" : mri.MedicationRequested.RefillsLimit == BooleanCode.Y ? "Yes" : string.Empty : string.Empty,
                    ReasonForDawCode = string.Empty,
                    OfficeOfPharmacyAffairsId = string.Empty,
                    RequiresPA = GetRequiresPA(mri.PatientSpecificPricingCoverages),
                    DisplayHasRestrictions = GetDisplayHasRestrictions(GetDisplayPick(mri.PatientSpecificPricingCoverages, pharmacy, ncpdpid)),
                    DisplaySinglePrice = GetDisplaySinglePrice(optionsDto, GetDisplayPick(mri.PatientSpecificPricingCoverages, pharmacy, ncpdpid)),
                    DisplayPricingCoverages = GetDisplayPricingCoverageValues(optionsDto, mri, ncpdpid),
                    Drug = DrugFetch(context, mri, false),



                    PricingCoverages = mri.PatientSpecificPricingCoverages != null ? mri.PatientSpecificPricingCoverages
                        .Where(xx => xx.Pharmacy != null && xx.PricingCoverage != null)
                        .Select(xx => new PricingCoverageDto
                        {
                            PharmacyId = xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) ? xx.Pharmacy.Identification.NCPDPID : string.Empty,
                            PharmacyName = xx.Pharmacy.BusinessName ?? (NCPDPDictionary.ContainsKey(xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) ? xx.Pharmacy.Identification.NCPDPID : string.Empty) ? NCPDPDictionary[xx.Pharmacy.Identification.NCPDPID] : null) ?? (xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) ? $"#{xx.Pharmacy.Identification.NCPDPID}" : string.Empty),
                            PharmacyType = PharmacyTypeDictionary.ContainsKey(xx.Pharmacy.PharmacyType.ToString()) ? $" ({PharmacyTypeDictionary[xx.Pharmacy.PharmacyType.ToString()]})" : string.Empty,
                            QuantityPriced = $"{(xx.PricingCoverage.QuantityPriced != null ? SIGDetail.SurescriptsNumericTrim(xx.PricingCoverage.QuantityPriced.Value) : string.Empty)}{(QuantityCodeListQualifierDictionary.ContainsKey(xx.PricingCoverage.QuantityPriced != null ? xx.PricingCoverage.QuantityPriced.CodeListQualifier.ToString() : string.Empty) ? QuantityCodeListQualifierDictionary[xx.PricingCoverage.QuantityPriced.CodeListQualifier.ToString()] : string.Empty)}{(xx.PricingCoverage.QuantityPriced != null && xx.PricingCoverage.QuantityPriced.QuantityUnitOfMeasure != null && !string.IsNullOrEmpty(xx.PricingCoverage.QuantityPriced.QuantityUnitOfMeasure.Code) ? $" ({cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(xx.PricingCoverage.QuantityPriced.QuantityUnitOfMeasure.Code)})" : string.Empty)}",
                            DaysSupplyPriced = SIGDetail.SurescriptsNumericTrim(xx.PricingCoverage.DaysSupplyPriced),
                            PatientPayAmount = GetEstimatedPatientPayAmount(xx.PricingCoverage),
                            Restrictions = GetMedicationCoverageRestrictions(mri.MedicationRequested, xx.PricingCoverage),
                            DrugStatus = xx.PricingCoverage.DrugStatus != null ? $"{Regex.Replace(xx.PricingCoverage.DrugStatus.DrugStatusCode.ToString(), "(\\B[A-Z])", " $1")}{(!string.IsNullOrEmpty(xx.PricingCoverage.DrugStatus.FreeText) ? $" ({xx.PricingCoverage.DrugStatus.FreeText})" : string.Empty)}" : string.Empty,
                            FormularyStatus = xx.PricingCoverage.FormularyStatus,
                            PriorAuthRequired = xx.PricingCoverage.PriorAuthRequiredSpecified ? (xx.PricingCoverage.PriorAuthRequired == BooleanCode.Y ? "Yes" : xx.PricingCoverage.PriorAuthRequired == BooleanCode.N ? "No" : string.Empty) : string.Empty,
                            PlanPayAmount = string.Empty,
                            OutOfPocketAppliedAmount = xx.PricingCoverage.OOPAppliedAmount,
                            OutOfPocketRemainingAmount = xx.PricingCoverage.OOPRemainingAmount,
                            DeductibleAppliedAmount = xx.PricingCoverage.DeductibleAppliedAmount,
                            DeductibleRemainingAmount = xx.PricingCoverage.DeductibleRemainingAmount,
                            CoverageAlerts = xx.PricingCoverage.CoverageAlerts != null ? xx.PricingCoverage.CoverageAlerts
                                .Where(c => c.ReferenceCodeSpecified)
                                .Select(c => $"{Regex.Replace(c.ReferenceCode.ToString(), "(\\B[A-Z])", " $1")}{(!string.IsNullOrEmpty(c.ReferenceText) ? $" ({c.ReferenceText})" : string.Empty)}")
                                .ToArray() : new string[0],
                            Pharmacy = xx.Pharmacy != null && xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) && PharmacyDictionary.ContainsKey(xx.Pharmacy.Identification.NCPDPID) ? PharmacyDictionary[xx.Pharmacy.Identification.NCPDPID] : null,
                        }).ToArray() : null,
                });
            }

            // Each alternative becomes its own MedicationDto. When the reply lists none, nothing
            // is added here and the generic fallback below may apply.
            if (mri.AlternativeMedicationInformation != null)
            {
                // An alternative is tagged Generic when GetMedId of the whole entry equals
                // GetGenericMedId of the requested MedId, otherwise Alternative. A missing
                // quantity or days supply falls back to the requested drug's value. Rows name the
                // pharmacy by BusinessName, then the NCPDPDictionary entry, then "#" plus the id:
                // no business name and an unlisted id 1234567 gives "#1234567". Enum codes in
                // DrugStatus and CoverageAlerts get a space before each inner capital, so
                // NotCovered reads "Not Covered". Alerts without a reference code are dropped.
                medications.AddRange(mri.AlternativeMedicationInformation.Select(x => new MedicationDto()
                {
                    MedicationAlternativeType = GetMedId(x) == GetGenericMedId(context, GetMedId(mri)) ? MedicationAlternativeTypeEnum.Generic : MedicationAlternativeTypeEnum.Alternative,
                    MedId = GetMedId(x.AlternativlanleRiation.DrugCoded),
                    Description = x.AlternativlanleRiation.DrugDescription,
                    FormularyStatus = GetFormularyStatus(
                        x.PatientSpecificPricingCoverages != null ? x.PatientSpecificPricingCoverages
                            .Where(xx => xx.Pharmacy != null && xx.PricingCoverage != null)
                            .Select(xx => xx.PricingCoverage)
                            .ToArray() : new PricingCoverageFactors[0],
                        x.AlternativlanleRiation.DrugCoded),
                    QuantityRequested = x.AlternativlanleRiation.Quantity != null ? $"{SIGDetail.SurescriptsNumericTrim(x.AlternativlanleRiation.Quantity.Value)}{(x.AlternativlanleRiation.Quantity != null && x.AlternativlanleRiation.Quantity.QuantityUnitOfMeasure != null && !string.IsNullOrEmpty(x.AlternativlanleRiation.Quantity.QuantityUnitOfMeasure.Code) ? $" UOM: {cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(x.AlternativlanleRiation.Quantity.QuantityUnitOfMeasure.Code)}" : string.Empty)}" : $"{(mri.MedicationRequested.Quantity != null ? SIGDetail.SurescriptsNumericTrim(mri.MedicationRequested.Quantity.Value) : string.Empty)}{(mri.MedicationRequested.Quantity != null && mri.MedicationRequested.Quantity.QuantityUnitOfMeasure != null && !string.IsNullOrEmpty(mri.MedicationRequested.Quantity.QuantityUnitOfMeasure.Code) ? $" UOM: {cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(mri.MedicationRequested.Quantity.QuantityUnitOfMeasure.Code)}" : string.Empty)}",
                    DaysSupplyRequested = x.AlternativlanleRiation.DaysSupply ?? mri.MedicationRequested.DaysSupply,
                    ProductCodeQualifier = x.AlternativlanleRiation.DrugCoded != null && x.AlternativlanleRiation.DrugCoded.ProductCode != null ? (x.AlternativlanleRiation.DrugCoded.ProductCode.Qualifier == ProductQualifiersCodeExtended.ND.ToString() ? "NDC" : $"Product Code ({x.AlternativlanleRiation.DrugCoded.ProductCode.Qualifier})") : string.Empty,
                    ProductCode = x.AlternativlanleRiation.DrugCoded != null && x.AlternativlanleRiation.DrugCoded.ProductCode != null ? x.AlternativlanleRiation.DrugCoded.ProductCode.Code : string.Empty,
                    DrugDbCodeQualifier = x.AlternativlanleRiation.DrugCoded != null && x.AlternativlanleRiation.DrugCoded.DrugDBCode != null ? (x.AlternativlanleRiation.DrugCoded.DrugDBCode.Qualifier == "FI" ? "MedID" : $"DB Code ({x.AlternativlanleRiation.DrugCoded.DrugDBCode.Qualifier})") : string.Empty,
                    DrugDbCode = x.AlternativlanleRiation.DrugCoded != null && x.AlternativlanleRiation.DrugCoded.DrugDBCode != null ? x.AlternativlanleRiation.DrugCoded.DrugDBCode.Code : string.Empty,
                    DeaSchedule = x.AlternativlanleRiation.DrugCoded != null && x.AlternativlanleRiation.DrugCoded.DEASchedule != null ? cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_DEASchedule(x.AlternativlanleRiation.DrugCoded.DEASchedule.Code) : string.Empty,
                    Strength = x.AlternativlanleRiation.DrugCoded != null && x.AlternativlanleRiation.DrugCoded.Strength != null ? $"{x.AlternativlanleRiation.DrugCoded.Strength.StrengthValue}{(x.AlternativlanleRiation.DrugCoded.Strength.StrengthUnitOfMeasure != null && !string.IsNullOrEmpty(x.AlternativlanleRiation.DrugCoded.Strength.StrengthUnitOfMeasure.Code) ? $" ({AssimilateStrengthUnitOfMeasure(x.AlternativlanleRiation.DrugCoded.Strength.StrengthUnitOfMeasure.Code)})" : string.Empty)}{(x.AlternativlanleRiation.DrugCoded.Strength.StrengthForm != null && !string.IsNullOrEmpty(x.AlternativlanleRiation.DrugCoded.Strength.StrengthForm.Code) ? $" ({AssimilateStrengthForm(x.AlternativlanleRiation.DrugCoded.Strength.StrengthForm.Code)})" : string.Empty)}" : string.Empty,
                    Quantity = x.AlternativlanleRiation.Quantity != null ? $"{SIGDetail.SurescriptsNumericTrim(x.AlternativlanleRiation.Quantity.Value)}{(QuantityCodeListQualifierDictionary.ContainsKey(x.AlternativlanleRiation.Quantity.CodeListQualifier.ToString()) ? QuantityCodeListQualifierDictionary[x.AlternativlanleRiation.Quantity.CodeListQualifier.ToString()] : string.Empty)}{(x.AlternativlanleRiation.Quantity.QuantityUnitOfMeasure != null ? $" {cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(x.AlternativlanleRiation.Quantity.QuantityUnitOfMeasure.Code.ToString())}" : string.Empty)}" : string.Empty,
                    WrittenDate = x.AlternativlanleRiation.WrittenDate != null ? x.AlternativlanleRiation.WrittenDate.Item.ToShortDateString() : string.Empty,
                    LastFillDate = x.AlternativlanleRiation.LastFillDate != null ? x.AlternativlanleRiation.LastFillDate.Item.ToShortDateString() : string.Empty,
                    ExpirationDate = x.AlternativlanleRiation.ExpirationDate != null ? x.AlternativlanleRiation.ExpirationDate.Item.ToShortDateString() : string.Empty,
                    EarliestFillDate = x.AlternativlanleRiation.EffectiveDate != null ? x.AlternativlanleRiation.EffectiveDate.Item.ToShortDateString() : string.Empty,
                    PeriodEndDate = x.AlternativlanleRiation.PeriodEnd != null ? x.AlternativlanleRiation.PeriodEnd.Item.ToShortDateString() : string.Empty,
                    DeliveredOnDate = x.AlternativlanleRiation.DeliveredOnDate != null ? x.AlternativlanleRiation.DeliveredOnDate.Item.ToShortDateString() : string.Empty,
                    ValidatedOnDate = x.AlternativlanleRiation.DateValidated != null ? x.AlternativlanleRiation.DateValidated.Item.ToShortDateString() : string.Empty,
                    DispenseAsWritten = x.AlternativlanleRiation.SubstitutionsSpecified ? (x.AlternativlanleRiation.Substitutions == SubstitutionCodeRestricted.Item0 ? "No" : (x.AlternativlanleRiation.Substitutions == SubstitutionCodeRestricted.Item1 ? "Yes" : string.Empty)) : string.Empty,
                    NumberOfRefills = x.AlternativlanleRiation.NumberOfRefills != null ? string.Join(" ", x.AlternativlanleRiation.NumberOfRefills.Select(r => r).ToList()) : string.Empty,
                    Diagnoses = x.AlternativlanleRiation.Diagnosis != null ? string.Join(", ", x.AlternativlanleRiation.Diagnosis.SelectMany(d => new[] { d.Primary, d.Secondary }).Where(d => d != null).Select(d => $"{d.Description} ({d.Code})").ToList()) : string.Empty,
                    CouponNumber = x.AlternativlanleRiation.CouponNumber,
                    Note = x.AlternativlanleRiation.Note,
                    PriorAuthorization = x.AlternativlanleRiation.PriorAuthorization,
                    PriorAuthorizationStatus = x.AlternativlanleRiation.PriorAuthorizationStatusSpecified && PriorAuthorizationStatusDictionary.ContainsKey(x.AlternativlanleRiation.PriorAuthorizationStatus.ToString()) ? PriorAuthorizationStatusDictionary[x.AlternativlanleRiation.PriorAuthorizationStatus.ToString()] : string.Empty,
                    CompoundInformation = x.AlternativlanleRiation.OtherCompoundInformation != null && x.AlternativlanleRiation.OtherCompoundInformation.CompoundCodedSpecified && CompoundInfoDictionary.ContainsKey(x.AlternativlanleRiation.OtherCompoundInformation.CompoundCoded.ToString()) ? $"{CompoundInfoDictionary[x.AlternativlanleRiation.OtherCompoundInformation.CompoundCoded.ToString()]}{(x.AlternativlanleRiation.OtherCompoundInformation.FinalCompoundPharmaceuticalDosageForm != null ? $" ({x.AlternativlanleRiation.OtherCompoundInformation.FinalCompoundPharmaceuticalDosageForm.Code})" : string.Empty)}" : string.Empty,
                    SigText = x.AlternativlanleRiation.Sig != null ? x.AlternativlanleRiation.Sig.SigText : string.Empty,
                    RefillsRemaining = x.AlternativlanleRiation.RefillsRemaining,
                    RefillsLimit = x.AlternativlanleRiation.RefillsLimitSpecified ? x.AlternativlanleRiation.RefillsLimit == BooleanCode.N ? "No" : x.AlternativlanleRiation.RefillsLimit == BooleanCode.Y ? "Yes" : string.Empty : string.Empty,
                    ReasonForDawCode = string.Empty,
                    OfficeOfPharmacyAffairsId = string.Empty,
                    RequiresPA = GetRequiresPA(x.PatientSpecificPricingCoverages),
                    DisplayHasRestrictions = GetDisplayHasRestrictions(GetDisplayPick(x.PatientSpecificPricingCoverages, pharmacy, ncpdpid)),
                    DisplaySinglePrice = GetDisplaySinglePrice(optionsDto, GetDisplayPick(x.PatientSpecificPricingCoverages, pharmacy, ncpdpid)),
                    DisplayPricingCoverages = GetDisplayPricingCoverageValues(optionsDto, x, ncpdpid),
                    Drug = DrugFetch(context, x),
                    PricingCoverages = x.PatientSpecificPricingCoverages != null ? x.PatientSpecificPricingCoverages
                        .Where(xx => xx.Pharmacy != null && xx.PricingCoverage != null)
                        .Select(xx => new PricingCoverageDto
                        {
                            PharmacyId = xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) ? xx.Pharmacy.Identification.NCPDPID : string.Empty,
                            PharmacyName = xx.Pharmacy.BusinessName ?? (NCPDPDictionary.ContainsKey(xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) ? xx.Pharmacy.Identification.NCPDPID : string.Empty) ? NCPDPDictionary[xx.Pharmacy.Identification.NCPDPID] : null) ?? (xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) ? $"#{xx.Pharmacy.Identification.NCPDPID}" : string.Empty),
                            PharmacyType = PharmacyTypeDictionary.ContainsKey(xx.Pharmacy.PharmacyType.ToString()) ? $" ({PharmacyTypeDictionary[xx.Pharmacy.PharmacyType.ToString()]})" : string.Empty,
                            QuantityPriced = $"{(xx.PricingCoverage.QuantityPriced != null ? SIGDetail.SurescriptsNumericTrim(xx.PricingCoverage.QuantityPriced.Value) : string.Empty)}{(QuantityCodeListQualifierDictionary.ContainsKey(xx.PricingCoverage.QuantityPriced != null ? xx.PricingCoverage.QuantityPriced.CodeListQualifier.ToString() : string.Empty) ? QuantityCodeListQualifierDictionary[xx.PricingCoverage.QuantityPriced.CodeListQualifier.ToString()] : string.Empty)}{(xx.PricingCoverage.QuantityPriced != null && xx.PricingCoverage.QuantityPriced.QuantityUnitOfMeasure != null && !string.IsNullOrEmpty(xx.PricingCoverage.QuantityPriced.QuantityUnitOfMeasure.Code) ? $" ({cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(xx.PricingCoverage.QuantityPriced.QuantityUnitOfMeasure.Code)})" : string.Empty)}",
                            DaysSupplyPriced = SIGDetail.SurescriptsNumericTrim(xx.PricingCoverage.DaysSupplyPriced),
                            PatientPayAmount = GetEstimatedPatientPayAmount(xx.PricingCoverage),
                            Restrictions = GetMedicationCoverageRestrictions(x.AlternativlanleRiation, xx.PricingCoverage),
                            DrugStatus = xx.PricingCoverage.DrugStatus != null ? $"{Regex.Replace(xx.PricingCoverage.DrugStatus.DrugStatusCode.ToString(), "(\\B[A-Z])", " $1")}{(!string.IsNullOrEmpty(xx.PricingCoverage.DrugStatus.FreeText) ? $" ({xx.PricingCoverage.DrugStatus.FreeText})" : string.Empty)}" : string.Empty,
                            FormularyStatus = xx.PricingCoverage.FormularyStatus,
                            PriorAuthRequired = xx.PricingCoverage.PriorAuthRequiredSpecified ? (xx.PricingCoverage.PriorAuthRequired == BooleanCode.Y ? "Yes" : xx.PricingCoverage.PriorAuthRequired == BooleanCode.N ? "No" : string.Empty) : string.Empty,
                            PlanPayAmount = string.Empty,
                            OutOfPocketAppliedAmount = xx.PricingCoverage.OOPAppliedAmount,
                            OutOfPocketRemainingAmount = xx.PricingCoverage.OOPRemainingAmount,
                            DeductibleAppliedAmount = xx.PricingCoverage.DeductibleAppliedAmount,
                            DeductibleRemainingAmount = xx.PricingCoverage.DeductibleRemainingAmount,
                            CoverageAlerts = xx.PricingCoverage.CoverageAlerts != null ? xx.PricingCoverage.CoverageAlerts
                                .Where(c => c.ReferenceCodeSpecified)
                                .Select(c => $"{Regex.Replace(c.ReferenceCode.ToString(), "(\\B[A-Z])", " $1")}{(!string.IsNullOrEmpty(c.ReferenceText) ? $" ({c.ReferenceText})" : string.Empty)}")
                                .ToArray() : new string[0],
                            Pharmacy = xx.Pharmacy != null && xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) && PharmacyDictionary.ContainsKey(xx.Pharmacy.Identification.NCPDPID) ? PharmacyDictionary[xx.Pharmacy.Identification.NCPDPID] : null,
                        }).ToArray() : null,
                }));
            }

            // The fallback runs only when no alternative was tagged Generic. A reply that has a
            // generic alternative never has its second entry read.
            if (medications.Where(x => x.MedicationAlternativeType == MedicationAlternativeTypeEnum.Generic).Count() == 0)
            {
                // A reply with a single entry gives null here, and the fallback adds nothing.
                var mr2 = benefitResponse.MedicationRequestedInformation.Length > 1 ? benefitResponse.MedicationRequestedInformation[1] : null;
                if (mr2 != null)
                {
                    // A second entry without MedicationRequested is skipped entirely, even if it
                    // carries pricing.
                    if (mr2.MedicationRequested != null)
                    {
                        // Built like the requested entry but tagged GenericBrandUndetermined. Its
                        // drug is fetched with isAlternative true, so the DrugDto is flagged as a
                        // formulary alternative. Its restrictions and copay text are measured
                        // against the second entry's own drug and coverages, not the first
                        // entry's.
                        medications.Add(new MedicationDto()
                        {
                            MedicationAlternativeType = MedicationAlternativeTypeEnum.GenericBrandUndetermined,
                            MedId = GetMedId(mr2),
                            Description = mr2.MedicationRequested.DrugDescription,
                            FormularyStatus = GetFormularyStatus(
                                mr2.PatientSpecificPricingCoverages != null ? mr2.PatientSpecificPricingCoverages
                                    .Where(xx => xx.Pharmacy != null && xx.PricingCoverage != null)
                                    .Select(xx => xx.PricingCoverage)
                                    .ToArray() : new PricingCoverageFactors[0],
                                mr2.MedicationRequested.DrugCoded),
                            QuantityRequested = $"{(mr2.MedicationRequested.Quantity != null ? SIGDetail.SurescriptsNumericTrim(mr2.MedicationRequested.Quantity.Value) : string.Empty)}{(mr2.MedicationRequested.Quantity != null && mr2.MedicationRequested.Quantity.QuantityUnitOfMeasure != null && !string.IsNullOrEmpty(mr2.MedicationRequested.Quantity.QuantityUnitOfMeasure.Code) ? $" UOM: {cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(mr2.MedicationRequested.Quantity.QuantityUnitOfMeasure.Code)}" : string.Empty)}",
                            DaysSupplyRequested = mr2.MedicationRequested.DaysSupply,
                            ProductCodeQualifier = mr2.MedicationRequested.DrugCoded != null && mr2.MedicationRequested.DrugCoded.ProductCode != null ? (mr2.MedicationRequested.DrugCoded.ProductCode.Qualifier == ProductQualifiersCodeExtended.ND.ToString() ? "NDC" : $"Product Code ({mr2.MedicationRequested.DrugCoded.ProductCode.Qualifier})") : string.Empty,
                            ProductCode = mr2.MedicationRequested.DrugCoded != null && mr2.MedicationRequested.DrugCoded.ProductCode != null ? mr2.MedicationRequested.DrugCoded.ProductCode.Code : string.Empty,
                            DrugDbCodeQualifier = mr2.MedicationRequested.DrugCoded != null && mr2.MedicationRequested.DrugCoded.DrugDBCode != null ? (mr2.MedicationRequested.DrugCoded.DrugDBCode.Qualifier == "FI" ? "MedID" : $"DB Code ({mr2.MedicationRequested.DrugCoded.DrugDBCode.Qualifier})") : string.Empty,
                            DrugDbCode = mr2.MedicationRequested.DrugCoded != null && mr2.MedicationRequested.DrugCoded.DrugDBCode != null ? mr2.MedicationRequested.DrugCoded.DrugDBCode.Code : string.Empty,
                            DeaSchedule = mr2.MedicationRequested.DrugCoded != null && mr2.MedicationRequested.DrugCoded.DEASchedule != null ? cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_DEASchedule(mr2.MedicationRequested.DrugCoded.DEASchedule.Code) : string.Empty,
                            Strength = mr2.MedicationRequested.DrugCoded != null && mr2.MedicationRequested.DrugCoded.Strength != null ? $"{mr2.MedicationRequested.DrugCoded.Strength.StrengthValue}{(mr2.MedicationRequested.DrugCoded.Strength.StrengthUnitOfMeasure != null && !string.IsNullOrEmpty(mr2.MedicationRequested.DrugCoded.Strength.StrengthUnitOfMeasure.Code) ? $" ({AssimilateStrengthUnitOfMeasure(mr2.MedicationRequested.DrugCoded.Strength.StrengthUnitOfMeasure.Code)})" : string.Empty)}{(mr2.MedicationRequested.DrugCoded.Strength.StrengthForm != null && !string.IsNullOrEmpty(mr2.MedicationRequested.DrugCoded.Strength.StrengthForm.Code) ? $" ({AssimilateStrengthForm(mr2.MedicationRequested.DrugCoded.Strength.StrengthForm.Code)})" : string.Empty)}" : string.Empty,
                            Quantity = mr2.MedicationRequested.Quantity != null ? $"{SIGDetail.SurescriptsNumericTrim(mr2.MedicationRequested.Quantity.Value)}{(QuantityCodeListQualifierDictionary.ContainsKey(mr2.MedicationRequested.Quantity.CodeListQualifier.ToString()) ? QuantityCodeListQualifierDictionary[mr2.MedicationRequested.Quantity.CodeListQualifier.ToString()] : string.Empty)}{(mr2.MedicationRequested.Quantity.QuantityUnitOfMeasure != null ? $" {cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(mr2.MedicationRequested.Quantity.QuantityUnitOfMeasure.Code.ToString())}" : string.Empty)}" : string.Empty,
                            WrittenDate = mr2.MedicationRequested.WrittenDate != null ? mr2.MedicationRequested.WrittenDate.Item.ToShortDateString() : string.Empty,
                            LastFillDate = mr2.MedicationRequested.LastFillDate != null ? mr2.MedicationRequested.LastFillDate.Item.ToShortDateString() : string.Empty,
                            ExpirationDate = mr2.MedicationRequested.ExpirationDate != null ? mr2.MedicationRequested.ExpirationDate.Item.ToShortDateString() : string.Empty,
                            EarliestFillDate = mr2.MedicationRequested.EffectiveDate != null ? mr2.MedicationRequested.EffectiveDate.Item.ToShortDateString() : string.Empty,
                            PeriodEndDate = mr2.MedicationRequested.PeriodEnd != null ? mr2.MedicationRequested.PeriodEnd.Item.ToShortDateString() : string.Empty,
                            DeliveredOnDate = mr2.MedicationRequested.DeliveredOnDate != null ? mr2.MedicationRequested.DeliveredOnDate.Item.ToShortDateString() : string.Empty,
                            ValidatedOnDate = mr2.MedicationRequested.DateValidated != null ? mr2.MedicationRequested.DateValidated.Item.ToShortDateString() : string.Empty,
                            DispenseAsWritten = mr2.MedicationRequested.SubstitutionsSpecified ? (mr2.MedicationRequested.Substitutions == SubstitutionCodeRestricted.Item0 ? "No" : (mr2.MedicationRequested.Substitutions == SubstitutionCodeRestricted.Item1 ? "Yes" : string.Empty)) : string.Empty,
                            NumberOfRefills = mr2.MedicationRequested.NumberOfRefills != null ? string.Join(" ", mr2.MedicationRequested.NumberOfRefills.Select(r => r).ToList()) : string.Empty,
                            Diagnoses = mr2.MedicationRequested.Diagnosis != null ? string.Join(", ", mr2.MedicationRequested.Diagnosis.SelectMany(d => new[] { d.Primary, d.Secondary }).Where(d => d != null).Select(d => $"{d.Description} ({d.Code})").ToList()) : string.Empty,
                            CouponNumber = mr2.MedicationRequested.CouponNumber,
                            Note = mr2.MedicationRequested.Note,
                            PriorAuthorization = mr2.MedicationRequested.PriorAuthorization,
                            PriorAuthorizationStatus = mr2.MedicationRequested.PriorAuthorizationStatusSpecified && PriorAuthorizationStatusDictionary.ContainsKey(mr2.MedicationRequested.PriorAuthorizationStatus.ToString()) ? PriorAuthorizationStatusDictionary[mr2.MedicationRequested.PriorAuthorizationStatus.ToString()] : string.Empty,
                            CompoundInformation = mr2.MedicationRequested.OtherCompoundInformation != null && mr2.MedicationRequested.OtherCompoundInformation.CompoundCodedSpecified && CompoundInfoDictionary.ContainsKey(mr2.MedicationRequested.OtherCompoundInformation.CompoundCoded.ToString()) ? $"{CompoundInfoDictionary[mr2.MedicationRequested.OtherCompoundInformation.CompoundCoded.ToString()]}{(mr2.MedicationRequested.OtherCompoundInformation.FinalCompoundPharmaceuticalDosageForm != null ? $" ({mr2.MedicationRequested.OtherCompoundInformation.FinalCompoundPharmaceuticalDosageForm.Code})" : string.Empty)}" : string.Empty,
                            SigText = mr2.MedicationRequested.Sig != null ? mr2.MedicationRequested.Sig.SigText : string.Empty,
                            RefillsRemaining = mr2.MedicationRequested.RefillsRemaining,
                            RefillsLimit = mr2.MedicationRequested.RefillsLimitSpecified ? mr2.MedicationRequested.RefillsLimit == BooleanCode.N ? "No" : mr2.MedicationRequested.RefillsLimit == BooleanCode.Y ? "Yes" : string.Empty : string.Empty,
                            ReasonForDawCode = string.Empty,
                            OfficeOfPharmacyAffairsId = string.Empty,
                            RequiresPA = GetRequiresPA(mr2.PatientSpecificPricingCoverages),
                            DisplayHasRestrictions = GetDisplayHasRestrictions(GetDisplayPick(mr2.PatientSpecificPricingCoverages, pharmacy, ncpdpid)),
                            DisplaySinglePrice = GetDisplaySinglePrice(optionsDto, GetDisplayPick(mr2.PatientSpecificPricingCoverages, pharmacy, ncpdpid)),
                            DisplayPricingCoverages = GetDisplayPricingCoverageValues(optionsDto, mr2, ncpdpid),
                            Drug = DrugFetch(context, mr2, true),
                            PricingCoverages = mr2.PatientSpecificPricingCoverages != null ? mr2.PatientSpecificPricingCoverages
                                .Where(xx => xx.Pharmacy != null && xx.PricingCoverage != null)
                                .Select(xx => new PricingCoverageDto
                                {
                                    PharmacyId = xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) ? xx.Pharmacy.Identification.NCPDPID : string.Empty,
                                    PharmacyName = xx.Pharmacy.BusinessName ?? (NCPDPDictionary.ContainsKey(xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) ? xx.Pharmacy.Identification.NCPDPID : string.Empty) ? NCPDPDictionary[xx.Pharmacy.Identification.NCPDPID] : null) ?? (xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) ? $"#{xx.Pharmacy.Identification.NCPDPID}" : string.Empty),
                                    PharmacyType = PharmacyTypeDictionary.ContainsKey(xx.Pharmacy.PharmacyType.ToString()) ? $" ({PharmacyTypeDictionary[xx.Pharmacy.PharmacyType.ToString()]})" : string.Empty,
                                    QuantityPriced = $"{(xx.PricingCoverage.QuantityPriced != null ? SIGDetail.SurescriptsNumericTrim(xx.PricingCoverage.QuantityPriced.Value) : string.Empty)}{(QuantityCodeListQualifierDictionary.ContainsKey(xx.PricingCoverage.QuantityPriced != null ? xx.PricingCoverage.QuantityPriced.CodeListQualifier.ToString() : string.Empty) ? QuantityCodeListQualifierDictionary[xx.PricingCoverage.QuantityPriced.CodeListQualifier.ToString()] : string.Empty)}{(xx.PricingCoverage.QuantityPriced != null && xx.PricingCoverage.QuantityPriced.QuantityUnitOfMeasure != null && !string.IsNullOrEmpty(xx.PricingCoverage.QuantityPriced.QuantityUnitOfMeasure.Code) ? $" ({cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(xx.PricingCoverage.QuantityPriced.QuantityUnitOfMeasure.Code)})" : string.Empty)}",
                                    DaysSupplyPriced = SIGDetail.SurescriptsNumericTrim(xx.PricingCoverage.DaysSupplyPriced),
                                    PatientPayAmount = GetEstimatedPatientPayAmount(xx.PricingCoverage),
                                    Restrictions = GetMedicationCoverageRestrictions(mr2.MedicationRequested, xx.PricingCoverage),
                                    DrugStatus = xx.PricingCoverage.DrugStatus != null ? $"{Regex.Replace(xx.PricingCoverage.DrugStatus.DrugStatusCode.ToString(), "(\\B[A-Z])", " $1")}{(!string.IsNullOrEmpty(xx.PricingCoverage.DrugStatus.FreeText) ? $" ({xx.PricingCoverage.DrugStatus.FreeText})" : string.Empty)}" : string.Empty,
                                    FormularyStatus = xx.PricingCoverage.FormularyStatus,
                                    PriorAuthRequired = xx.PricingCoverage.PriorAuthRequiredSpecified ? (xx.PricingCoverage.PriorAuthRequired == BooleanCode.Y ? "Yes" : xx.PricingCoverage.PriorAuthRequired == BooleanCode.N ? "No" : string.Empty) : string.Empty,
                                    PlanPayAmount = string.Empty,
                                    OutOfPocketAppliedAmount = xx.PricingCoverage.OOPAppliedAmount,
                                    OutOfPocketRemainingAmount = xx.PricingCoverage.OOPRemainingAmount,
                                    DeductibleAppliedAmount = xx.PricingCoverage.DeductibleAppliedAmount,
                                    DeductibleRemainingAmount = xx.PricingCoverage.DeductibleRemainingAmount,
                                    CoverageAlerts = xx.PricingCoverage.CoverageAlerts != null ? xx.PricingCoverage.CoverageAlerts
                                .Where(c => c.ReferenceCodeSpecified)
                                .Select(c => $"{Regex.Replace(c.ReferenceCode.ToString(), "(\\B[A-Z])", " $1")}{(!string.IsNullOrEmpty(c.ReferenceText) ? $" ({c.ReferenceText})" : string.Empty)}")
                                .ToArray() : new string[0],
                                    Pharmacy = xx.Pharmacy != null && xx.Pharmacy.Identification != null && !string.IsNullOrEmpty(xx.Pharmacy.Identification.NCPDPID) && PharmacyDictionary.ContainsKey(xx.Pharmacy.Identification.NCPDPID) ? PharmacyDictionary[xx.Pharmacy.Identification.NCPDPID] : null,
                                }).ToArray() : null,
                        });
                    }
                }
            }

            // Final pass over all entries, whatever their source. It has to run after the list is
            // complete because it derives fields from values set above.
            medications.ForEach(x =>
            {
                // A blank description from the reply is replaced by the database drug's
                // description. That description exists only when DrugFetch found the drug by
                // product code.
                if(string.IsNullOrEmpty(x.Description) && x.Drug != null) { x.Description = x.Drug.Description; }
                // The terse formulary and price strings are derived from the full ones by the
                // static SurescriptsCommonRFS converters. An empty DisplaySinglePrice still goes
                // through the converter.
                x.FormularyStatusTerse = SurescriptsCommonRFS.ConvertFormularyStatusTerse(x.FormularyStatus);
                x.DisplayTerseSinglePrice = SurescriptsCommonRFS.ConvertCopayTerse(x.DisplaySinglePrice);
                // DisplayPricingCoverages is null when no coverage produced copay text, so the
                // loop is guarded.
                if(x.DisplayPricingCoverages != null)
                {
                    foreach(var displayCopay in x.DisplayPricingCoverages)
                    {
                        // Each copay line gets a shortened form alongside its full CopayValue.
                        displayCopay.CopayElidedValue = SurescriptsCommonRFS.ConvertCopayTerse(displayCopay.CopayValue);
                    }
                }
            });
            // An empty list becomes null rather than an empty array, so callers must test for
            // null.
            Response.Medications = medications.Count > 0 ? medications.ToArray() : null;
        }

        /// <summary>
        /// Shared end point of the DrugFetch overloads. An empty NDC, or a drug that DrugPreFetch
        /// cannot supply, gives null. Otherwise the returned DrugDto is marked with the given
        /// isAlternative flag before it is returned.
        /// </summary>
        private DrugDto DrugFetch(ObjectContext context, string ndc, bool isAlternative)
        {
            if (string.IsNullOrEmpty(ndc)) { return null; }
            var drugDto = DrugPreFetch(context, ndc);
            if (drugDto == null) { return null; }
            drugDto.IsFormularyAlternative = isAlternative;
            return drugDto;
        }

        /// <summary>
        /// Walks MedicationRequested, DrugCoded and ProductCode and returns null at the first
        /// missing level or an empty code. A drug is looked up only by its product code, never by
        /// its database code.
        /// </summary>
        private DrugDto DrugFetch(ObjectContext context, BenefitResponslanleRiationRequestedInformation mri, bool isAlternative)
        {
            if (mri.MedicationRequested == null) { return null; }
            if (mri.MedicationRequested.DrugCoded == null) { return null; }
            if (mri.MedicationRequested.DrugCoded.ProductCode == null) { return null; }
            if (string.IsNullOrEmpty(mri.MedicationRequested.DrugCoded.ProductCode.Code)) { return null; }
            return DrugFetch(context, mri.MedicationRequested.DrugCoded.ProductCode.Code, isAlternative);
        }

        /// <summary>
        /// Same null walk for an alternative. A drug found here is always flagged as a formulary
        /// alternative.
        /// </summary>
        private DrugDto DrugFetch(ObjectContext context, BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation alternative)
        {
            if (alternative.AlternativlanleRiation == null) { return null; }
            if (alternative.AlternativlanleRiation.DrugCoded == null) { return null; }
            if (alternative.AlternativlanleRiation.DrugCoded.ProductCode == null) { return null; }
            if (string.IsNullOrEmpty(alternative.AlternativlanleRiation.DrugCoded.ProductCode.Code)) { return null; }
            return DrugFetch(context, alternative.AlternativlanleRiation.DrugCoded.ProductCode.Code, isAlternative: true);
        }

        /// <summary>
        /// Reduces all coverage formulary statuses to the highest one. Blank values are ignored,
        /// "U" counts as -1, and the rest are parsed as numbers, so any other non-numeric value
        /// throws FormatException and ends the check in error. With no values the -2 default stays,
        /// and null is passed to AssimilateFormularyStatus.
        /// </summary>
        private string GetFormularyStatus(PricingCoverageFactors[] covFactors, DrugCoded1 drugCoded)
        {
            string formularyStatus = null;
            short status = -2;

            // For statuses "1", "U" and "3" the parsed values are 1, -1 and 3, so status becomes
            // 3.
            status = covFactors.Where(x => !string.IsNullOrEmpty(x.FormularyStatus)).Select(x => x.FormularyStatus).DefaultIfEmpty(status.ToString()).Max(x => x == "U" ? (short)-1 : short.Parse(x));

            // Values above 2 share the one format entry keyed "#" and are formatted with status
            // minus 2, so status 3 formats it with 1. Values from -1 to 2 each look up their own
            // key, such as "-1", and get the same minus-2 argument, so each needs an entry.
            if (status > 2)
            {
                formularyStatus = string.Format(FormularyStatusDictionary["#"], status - 2);
            }
            else if (status > -2)
            {
                formularyStatus = string.Format(FormularyStatusDictionary[status.ToString()], status - 2);
            }

            return AssimilateFormularyStatus(formularyStatus);
        }

        /// <summary>
        /// A Not Covered drug status wins over any amount the coverage carries. With
        /// formatDollarAmount set, a non-blank amount goes through FormatDollarAmount; otherwise
        /// the raw amount string is returned, which may be null or empty. PricingCoverageDto rows
        /// use the raw form, while price and copay text use the formatted one.
        /// </summary>
        private string GetEstimatedPatientPayAmount(PricingCoverageFactors pricingCoverage, bool formatDollarAmount = false)
        {
            if (pricingCoverage.DrugStatus != null && pricingCoverage.DrugStatus.DrugStatusCode == DrugStatusCode.NotCovered)
            {
                return("Not Covered");
            }
            if(formatDollarAmount && !string.IsNullOrEmpty(pricingCoverage.EstimatedPatientPayAmount))
            {
                return(FormatDollarAmount(pricingCoverage.EstimatedPatientPayAmount));
            }
            return(pricingCoverage.EstimatedPatientPayAmount);
        }

        /// <summary>
        /// Collects readable reasons a coverage is limited, in a fixed order: unknown NDC, a
        /// problem drug status, prior authorization, then coded alerts. Copay text only tests
        /// whether the array is empty, while PricingCoverageDto.Restrictions keeps the whole list.
        /// </summary>
        private string[] GetMedicationCoverageRestrictions(PrescribedMedicationBenefitCheckDrugOnly medication, PricingCoverageFactors pricingCoverage)
        {
            List<string> restrictions = new List<string>();
            // A missing medication or product code is converted as an empty string. Such a drug is
            // reported as not matching the database unless its converted key is present in
            // NDCDictionary.
            if(!NDCDictionary.ContainsKey(ConvertNDC2PMID(medication != null && medication.DrugCoded != null && medication.DrugCoded.ProductCode != null ? medication.DrugCoded.ProductCode.Code : string.Empty)))
            {
                restrictions.Add("NDC does not match drug in database");
            }
            if (pricingCoverage != null && pricingCoverage.DrugStatus != null)
            {
                // Covered and CoveredWithRestrictions add nothing here; only the four problem
                // statuses produce text.
                switch (pricingCoverage.DrugStatus.DrugStatusCode)
                {
                    case DrugStatusCode.ErrorProcessingPharmacyType:
                        restrictions.Add("Error Processing Pharmacy Type");
                        break;
                    case DrugStatusCode.NotCovered:
                        restrictions.Add("Not Covered");
                        break;
                    case DrugStatusCode.PharmacyNotFound:
                        restrictions.Add("Pharmacy Not Found");
                        break;
                    case DrugStatusCode.PharmacyTypeNotSupported:
                        restrictions.Add("Pharmacy Type Not Supported");
                        break;
                }
            }
            // Prior authorization counts only when its Specified flag is set.
            // GetDisplayHasRestrictions differs: it reads the value without checking the flag.
            if (pricingCoverage != null && pricingCoverage.PriorAuthRequiredSpecified)
            {
                BooleanCode priorAuthRequired = pricingCoverage.PriorAuthRequired;
                if (priorAuthRequired == BooleanCode.Y)
                {
                    restrictions.Add("Prior Authorization Required");
                }
            }
            if (pricingCoverage != null && pricingCoverage.CoverageAlerts != null && pricingCoverage.CoverageAlerts.Length > 0)
            {
                // Alerts without a reference code are skipped. Each kept code is spaced at inner
                // capitals and followed by its reference text in parentheses when that text is
                // present.
                restrictions.AddRange(pricingCoverage.CoverageAlerts
                    .Where(c => c.ReferenceCodeSpecified)
                    .Select(c => $"{Regex.Replace(c.ReferenceCode.ToString(), "(\\B[A-Z])", " $1")}{(!string.IsNullOrEmpty(c.ReferenceText) ? $" ({c.ReferenceText})" : string.Empty)}")
                    .ToList());
            }
            return (restrictions.ToArray());
        }

        /// <summary>
        /// Returns true only when all of these hold: the reply body is a BenefitResponse, its first
        /// entry lists at least one coverage, a Response section exists, and no reason code is
        /// NotProcessed. Each missing piece returns false.
        /// </summary>
        private bool GetHasFormulary(MessageType responseMessage)
        {
            // Check for coverages
            if (responseMessage == null) { return false; }
            if (responseMessage.Body == null) { return false; }
            var benefitResponse = responseMessage.Body.Item as BenefitResponse;
            if (benefitResponse == null) { return false; }
            if (benefitResponse.MedicationRequestedInformation == null) { return false; }
            if (benefitResponse.MedicationRequestedInformation.Length == 0) { return false; }
            // Only the first entry's coverages are tested. A second entry with pricing does not
            // make the result true.
            if (benefitResponse.MedicationRequestedInformation[0].PatientSpecificPricingCoverages == null) { return false; }
            if (benefitResponse.MedicationRequestedInformation[0].PatientSpecificPricingCoverages.Length == 0) { return false; }

            if (benefitResponse.Response == null) { return false; }
            // A NotProcessed reason code fails the check even when coverages are present.
            if(benefitResponse.Response.ReasonCode != null && benefitResponse.Response.ReasonCode.Any(x => x == ReasonCode20.NotProcessed)) { return false; }
            return true;
        }

        /// <summary>
        /// Returns true when a priced substitute exists. Either the generic alternative that
        /// GetGenericAlternative finds for the requested MedId has a coverage array, or the reply
        /// has a second entry with one. Only null is tested, so an empty coverage array still
        /// counts.
        /// </summary>
        private bool GetSubstituteIsPreferred(ObjectContext context, MessageType responseMessage)
        {
            if (responseMessage == null) { return false; }
            BenefitResponse benefitResponse = responseMessage.Body.Item as BenefitResponse;
            if (benefitResponse == null) { return false; }
            if (benefitResponse.MedicationRequestedInformation == null) { return false; }
            if (benefitResponse.MedicationRequestedInformation.Length == 0) { return false; }
            if (benefitResponse.MedicationRequestedInformation[0] == null) { return false; }

            var mri = benefitResponse.MedicationRequestedInformation[0];
            short status = -2;
            if (mri.PatientSpecificPricingCoverages != null)
            {
                status = mri.PatientSpecificPricingCoverages.Where(x => !string.IsNullOrEmpty(x.PricingCoverage?.FormularyStatus)).Select(x => x.PricingCoverage.FormularyStatus).DefaultIfEmpty(status.ToString()).Max(x => x == "U" ? (short)-1 : short.Parse(x));
            }
            // GetMedId here reads MedicationRequested.DrugCoded of the first entry, so that
            // entry's MedicationRequested must be present.
            var be = GetGenericAlternative(context, mri.AlternativeMedicationInformation, GetMedId(mri.MedicationRequested.DrugCoded));
            if (be != null && be.PatientSpecificPricingCoverages != null) { return true; }
            var mr2 = benefitResponse.MedicationRequestedInformation.Length > 1 ? benefitResponse.MedicationRequestedInformation[1] : null;
            if (mr2 != null && mr2.PatientSpecificPricingCoverages != null) { return true; }
            return false;
        }

        /// <summary>
        /// Returns true at the first Covered or CoveredWithRestrictions coverage whose prior
        /// authorization flag is specified and Y. If some coverage is covered but none needs prior
        /// authorization, it returns false. If none is covered, including null or empty input, it
        /// returns null. For example, a NotCovered entry plus a Covered entry without the flag
        /// gives false, and a lone NotCovered entry gives null.
        /// </summary>
        private bool? GetRequiresPA(BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages[] pricingCoverages)
        {
            if (pricingCoverages == null) { return null; }
            if (pricingCoverages.Length == 0) { return null; }

            bool hasCovered = false;
            foreach (BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages coverage in pricingCoverages)
            {
                if(coverage.PricingCoverage != null && coverage.PricingCoverage.DrugStatus != null)
                {
                    switch (coverage.PricingCoverage.DrugStatus.DrugStatusCode)
                    {
                        case DrugStatusCode.Covered:
                        case DrugStatusCode.CoveredWithRestrictions:
                            {
                                hasCovered = true;
                                if(coverage.PricingCoverage.PriorAuthRequiredSpecified && coverage.PricingCoverage.PriorAuthRequired == BooleanCode.Y)
                                {
                                    return(true);
                                }
                                break;
                            }
                    }
                }
            }

            return hasCovered ? (bool?) false : (bool?) null;
        }

        /// <summary>
        /// Same rule as the overload above, applied to alternative coverages. Both must change
        /// together so requested and alternative entries judge prior authorization alike.
        /// </summary>
        private bool? GetRequiresPA(BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformationPatientSpecificPricingCoverages[] pricingCoverages)
        {
            if (pricingCoverages == null) { return null; }
            if (pricingCoverages.Length == 0) { return null; }

            bool hasCovered = false;
            foreach (BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformationPatientSpecificPricingCoverages coverage in pricingCoverages)
            {
                if (coverage.PricingCoverage != null && coverage.PricingCoverage.DrugStatus != null)
                {
                    switch (coverage.PricingCoverage.DrugStatus.DrugStatusCode)
                    {
                        case DrugStatusCode.Covered:
                        case DrugStatusCode.CoveredWithRestrictions:
                            {
                                hasCovered = true;
                                if (coverage.PricingCoverage.PriorAuthRequiredSpecified && coverage.PricingCoverage.PriorAuthRequired == BooleanCode.Y)
                                {
                                    return (true);
                                }
                                break;
                            }
                    }
                }
            }

            return hasCovered ? (bool?)false : (bool?)null;
        }

        /// <summary>
        /// Turns each coverage of the requested entry into one copay line. A coverage with a
        /// patient pay amount shows the formatted amount, plus a Qty note when the priced quantity
        /// differs from the order. It adds the pharmacy name when that pharmacy is not the anchor,
        /// and " (Restrictions)" when any restriction applies. Without an amount, the drug status
        /// is shown in words. Coverages that yield no text are left out, and an empty result
        /// returns null.
        /// </summary>
        private DisplayCopayDto[] GetDisplayPricingCoverageValues(OptionsDto optionsDto, BenefitResponslanleRiationRequestedInformation mri, string ncpdpid)
        {
            if (mri == null) { return null; }
            if (mri.PatientSpecificPricingCoverages == null) { return null; }
            List<DisplayCopayDto> displayPricingCoverage = new List<DisplayCopayDto>();

            foreach (var pricingCoverage in mri.PatientSpecificPricingCoverages)
            {
                string copayValue = string.Empty;
                string copayLabel = string.Empty;
                string copayPharmacyId = string.Empty;
                // An amount takes priority over status: a coverage carrying both produces the
                // amount line.
                if(!string.IsNullOrEmpty(pricingCoverage.PricingCoverage.EstimatedPatientPayAmount))
                {
                    string qtyPriced = string.Empty;
                    // With SIGDetail_QuantityTrim "30" and a priced quantity that trims to "90",
                    // qtyPriced becomes "   Qty:90". Equal texts add nothing.
                    if(
                        pricingCoverage.PricingCoverage.QuantityPriced != null &&
                        optionsDto.SIGDetail_QuantityTrim != SIGDetail.SurescriptsNumericTrim(pricingCoverage.PricingCoverage.QuantityPriced.Value))
                    {
                        qtyPriced = "   Qty:" + SIGDetail.SurescriptsNumericTrim(pricingCoverage.PricingCoverage.QuantityPriced.Value);
                    }
                    string pharmacy = string.Empty;
                    // Pharmacy text and PharmacyID are filled only when the coverage's NCPDPID
                    // differs from ncpdpid. A null ncpdpid differs from any non-null id, so then
                    // every named pharmacy is shown.
                    if (pricingCoverage.Pharmacy != null && pricingCoverage.Pharmacy.Identification.NCPDPID != ncpdpid)
                    {
                        if(!string.IsNullOrEmpty(pricingCoverage.Pharmacy.Identification.NCPDPID)) { copayPharmacyId = pricingCoverage.Pharmacy.Identification.NCPDPID; }
                        if (!string.IsNullOrEmpty(pricingCoverage.Pharmacy.BusinessName)) { pharmacy = pricingCoverage.Pharmacy.BusinessName; }
                        else if (!string.IsNullOrEmpty(pricingCoverage.Pharmacy.Identification.NCPDPID) && NCPDPDictionary.ContainsKey(pricingCoverage.Pharmacy.Identification.NCPDPID)) { pharmacy = NCPDPDictionary[pricingCoverage.Pharmacy.Identification.NCPDPID]; }
                        else if (!string.IsNullOrEmpty(pricingCoverage.Pharmacy.Identification.NCPDPID)) { pharmacy = "#" + pricingCoverage.Pharmacy.Identification.NCPDPID; }
                    }
                    // Names are lower-cased before title-casing because ToTitleCase leaves
                    // all-capital words unchanged. "MAIN STREET RX" becomes " Main Street Rx",
                    // with a leading space as separator.
                    if (!string.IsNullOrEmpty(pharmacy)) { pharmacy = " " + System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(pharmacy.ToLower()); }
                    string medDescrip = string.Empty;
                    string restrictions = GetMedicationCoverageRestrictions(mri.MedicationRequested, pricingCoverage.PricingCoverage).Length > 0 ? " (Restrictions)" : "";
                    // The line is the formatted amount, then the quantity note, the pharmacy and
                    // the restriction flag. For example: formatted amount + "   Qty:90" + " Main
                    // Street Rx" + " (Restrictions)".
                    copayValue = GetEstimatedPatientPayAmount(pricingCoverage.PricingCoverage, true) + qtyPriced + pharmacy + medDescrip + restrictions;
                }
                else if (pricingCoverage.PricingCoverage.DrugStatus != null)
                {
                    switch (pricingCoverage.PricingCoverage.DrugStatus.DrugStatusCode)
                    {
                        // Covered reads PriorAuthRequired without its Specified flag. The other
                        // statuses map to fixed phrases, and a status not listed leaves the line
                        // empty, so it is dropped.
                        case DrugStatusCode.Covered:
                            {
                                if (pricingCoverage.PricingCoverage.PriorAuthRequired == BooleanCode.Y)
                                {
                                    copayValue = "Covered - Prior Auth Required";
                                }
                                else
                                {
                                    copayValue = "Covered";
                                }
                                break;
                            }
                        case DrugStatusCode.CoveredWithRestrictions:
                            {
                                copayValue = "Covered With Restrictions";
                                break;
                            }
                        case DrugStatusCode.ErrorProcessingPharmacyType:
                            {
                                copayValue = "Error Processing Pharmacy Type";
                                break;
                            }
                        case DrugStatusCode.NotCovered:
                            {
                                copayValue = "Not Covered";
                                break;
                            }
                        case DrugStatusCode.PharmacyNotFound:
                            {
                                copayValue = "Pharmacy Not Found";
                                break;
                            }
                        case DrugStatusCode.PharmacyTypeNotSupported:
                            {
                                copayValue = "Pharmacy Type Not Supported";
                                break;
                            }
                    }
                }
                // A line is labelled with its pharmacy type only when that type has an entry in
                // PharmacyTypeDictionary; otherwise the label stays empty.
                if(!string.IsNullOrEmpty(copayValue))
                {
                    if (pricingCoverage.Pharmacy != null)
                    {
                        if (PharmacyTypeDictionary.ContainsKey(pricingCoverage.Pharmacy.PharmacyType.ToString()))
                        {
                            copayLabel = PharmacyTypeDictionary[pricingCoverage.Pharmacy.PharmacyType.ToString()];
                        }
                    }
                    displayPricingCoverage.Add(new DisplayCopayDto(){CopayLabel = copayLabel, CopayValue = copayValue, PharmacyID = copayPharmacyId});
                }
            }
            // Returns null rather than an empty array when no line was produced.
            if (displayPricingCoverage.Count > 0) { return (displayPricingCoverage.ToArray()); }
            return null;
        }

        /// <summary>
        /// Copy of the requested-entry version for alternative entries. Restrictions are checked
        /// against the alternative's own drug. Keep both versions in step.
        /// </summary>
        private DisplayCopayDto[] GetDisplayPricingCoverageValues(OptionsDto optionsDto, BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation mri, string ncpdpid)
        {
            if (mri == null) { return null; }
            if (mri.PatientSpecificPricingCoverages == null) { return null; }
            List<DisplayCopayDto> displayPricingCoverage = new List<DisplayCopayDto>();

            foreach (var pricingCoverage in mri.PatientSpecificPricingCoverages)
            {
                string copayValue = string.Empty;
                string copayLabel = string.Empty;
                string copayPharmacyId = string.Empty;
                if (!string.IsNullOrEmpty(pricingCoverage.PricingCoverage.EstimatedPatientPayAmount))
                {
                    string qtyPriced = string.Empty;
                    if (
                        pricingCoverage.PricingCoverage.QuantityPriced != null &&
                        optionsDto.SIGDetail_QuantityTrim != SIGDetail.SurescriptsNumericTrim(pricingCoverage.PricingCoverage.QuantityPriced.Value))
                    {
                        qtyPriced = "   Qty:" + SIGDetail.SurescriptsNumericTrim(pricingCoverage.PricingCoverage.QuantityPriced.Value);
                    }
                    string pharmacy = string.Empty;
                    if (pricingCoverage.Pharmacy != null && pricingCoverage.Pharmacy.Identification.NCPDPID != ncpdpid)
                    {
                        if (!string.IsNullOrEmpty(pricingCoverage.Pharmacy.Identification.NCPDPID)) { copayPharmacyId = pricingCoverage.Pharmacy.Identification.NCPDPID; }
                        if (!string.IsNullOrEmpty(pricingCoverage.Pharmacy.BusinessName)) { pharmacy = pricingCoverage.Pharmacy.BusinessName; }
                        else if (!string.IsNullOrEmpty(pricingCoverage.Pharmacy.Identification.NCPDPID) && NCPDPDictionary.ContainsKey(pricingCoverage.Pharmacy.Identification.NCPDPID)) { pharmacy = NCPDPDictionary[pricingCoverage.Pharmacy.Identification.NCPDPID]; }
                        else if (!string.IsNullOrEmpty(pricingCoverage.Pharmacy.Identification.NCPDPID)) { pharmacy = "#" + pricingCoverage.Pharmacy.Identification.NCPDPID; }
                    }
                    if (!string.IsNullOrEmpty(pharmacy)) { pharmacy = " " + System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(pharmacy.ToLower()); }
                    string medDescrip = string.Empty;
                    string restrictions = GetMedicationCoverageRestrictions(mri.AlternativlanleRiation, pricingCoverage.PricingCoverage).Length > 0 ? " (Restrictions)" : "";
                    copayValue = GetEstimatedPatientPayAmount(pricingCoverage.PricingCoverage, true) + qtyPriced + pharmacy + medDescrip + restrictions;
                }
                else if (pricingCoverage.PricingCoverage.DrugStatus != null)
                {
                    switch (pricingCoverage.PricingCoverage.DrugStatus.DrugStatusCode)
                    {
                        case DrugStatusCode.Covered:
                            {
                                if (pricingCoverage.PricingCoverage.PriorAuthRequired == BooleanCode.Y)
                                {
                                    copayValue = "Covered - Prior Auth Required";
                                }
                                else
                                {
                                    copayValue = "Covered";
                                }
                                break;
                            }
                        case DrugStatusCode.CoveredWithRestrictions:
                            {
                                copayValue = "Covered With Restrictions";
                                break;
                            }
                        case DrugStatusCode.ErrorProcessingPharmacyType:
                            {
                                copayValue = "Error Processing Pharmacy Type";
                                break;
                            }
                        case DrugStatusCode.NotCovered:
                            {
                                copayValue = "Not Covered";
                                break;
                            }
                        case DrugStatusCode.PharmacyNotFound:
                            {
                                copayValue = "Pharmacy Not Found";
                                break;
                            }
                        case DrugStatusCode.PharmacyTypeNotSupported:
                            {
                                copayValue = "Pharmacy Type Not Supported";
                                break;
                            }
                    }
                }
                if (!string.IsNullOrEmpty(copayValue))
                {
                    if (pricingCoverage.Pharmacy != null)
                    {
                        if (PharmacyTypeDictionary.ContainsKey(pricingCoverage.Pharmacy.PharmacyType.ToString()))
                        {
                            copayLabel = PharmacyTypeDictionary[pricingCoverage.Pharmacy.PharmacyType.ToString()];
                        }
                    }
                    displayPricingCoverage.Add(new DisplayCopayDto() { CopayLabel = copayLabel, CopayValue = copayValue, PharmacyID = copayPharmacyId });
                }
            }
            // Returns null rather than an empty array when no line was produced, matching the
            // requested-entry version.
            if (displayPricingCoverage.Count > 0) { return (displayPricingCoverage.ToArray()); }
            return null;
        }

        /// <summary>
        /// Produces the single price shown for a medication from the coverage that GetDisplayPick
        /// chose. It gives the formatted amount plus a Qty note when the quantities differ, else a
        /// status phrase, else an empty string. Unlike the copay lines it adds no pharmacy or
        /// restriction text. A null pick gives an empty string.
        /// </summary>
        private string GetDisplaySinglePrice(OptionsDto optionsDto, PricingCoverageFactors pricingCoverage)
        {
            if (pricingCoverage == null) { return string.Empty; }
            if (!string.IsNullOrEmpty(pricingCoverage.EstimatedPatientPayAmount))
            {
                string qtyPriced = string.Empty;
                if (
                    pricingCoverage.QuantityPriced != null &&
                    optionsDto.SIGDetail_QuantityTrim != SIGDetail.SurescriptsNumericTrim(pricingCoverage.QuantityPriced.Value))
                {
                    qtyPriced = "   Qty:" + SIGDetail.SurescriptsNumericTrim(pricingCoverage.QuantityPriced.Value);
                }

                return(GetEstimatedPatientPayAmount(pricingCoverage, true) + qtyPriced);
            }
            // The status phrases match those used in the copay lines, so the single price and the
            // list read alike.
            if (pricingCoverage.DrugStatus != null)
            {
                switch (pricingCoverage.DrugStatus.DrugStatusCode)
                {
                    // Without an amount, Covered becomes "Covered - Prior Auth Required" only when
                    // the flag value is Y, whether or not it is marked specified.
                    case DrugStatusCode.Covered:
                        {
                            if (pricingCoverage.PriorAuthRequired == BooleanCode.Y)
                            {
                                return("Covered - Prior Auth Required");
                            }
                            else
                            {
                                return("Covered");
                            }
                        }
                    case DrugStatusCode.CoveredWithRestrictions:
                        {
                            return("Covered With Restrictions");
                        }
                    case DrugStatusCode.ErrorProcessingPharmacyType:
                        {
                            return("Error Processing Pharmacy Type");
                        }
                    case DrugStatusCode.NotCovered:
                        {
                            return("Not Covered");
                        }
                    case DrugStatusCode.PharmacyNotFound:
                        {
                            return("Pharmacy Not Found");
                        }
                    case DrugStatusCode.PharmacyTypeNotSupported:
                        {
                            return("Pharmacy Type Not Supported");
                        }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Chooses one coverage to drive a medication's single price and restriction flag. It
        /// narrows in steps and returns as soon as a single candidate is left. The steps keep
        /// coverages at the anchor pharmacy, then priced coverages that are not NotCovered, then
        /// one whose pharmacy type matches the patient's pharmacy, then a 90-day-at-retail one for
        /// a retail patient. Failing all of these, it takes the first remaining candidate.
        /// </summary>
        private PricingCoverageFactors GetDisplayPick(BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages[] pricingCoverages, ListPharmacy pharmacy, string ncpdpid)
        {
            if (pricingCoverages == null) { return null; }
            if (pricingCoverages.Length == 0) { return null; }

            /*
                Logic to determine the most relevent pricingCoverage to utilize for assigning the required displayed data
                
                Copay - shows at Pharmacy Row, Office Required Meds, Grids
                Prior Authorization Required - shows at Pharmacy Row, Office Required Meds, Grids
                Restrictions Indicator (red outline around pharmacy row, isopen on grids and colsapsed in required meds) - is true field if any prior auth required, covered with restrictions, NotCovered, ErrorProcessPharmacyType, PharmacyNotFound, PharmacyTypeNotSupported, or Alert Codes are present

            */

            //1 Picking best based off pharmacy id if provided
            List<BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages> pharmacyMatch = new List<BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages>();
            // With no ncpdpid this step matches nothing, and every coverage carries on.
            if (!string.IsNullOrEmpty(ncpdpid))
            {
                foreach (var pricingCoverage in pricingCoverages)
                {
                    if (pricingCoverage.Pharmacy != null && pricingCoverage.Pharmacy.Identification.NCPDPID == ncpdpid)
                    {
                        pharmacyMatch.Add(pricingCoverage);
                    }
                }
            }
            // Exactly one match returns at once, zero widens to all coverages, and two or more
            // keep only the matches. For example, two coverages at the anchor pharmacy, one retail
            // and one mail, both move on to step 2.
            if (pharmacyMatch.Count == 1) { return (pharmacyMatch[0].PricingCoverage); }
            else if (pharmacyMatch.Count == 0)
            {
                foreach (var pricingCoverage in pricingCoverages) { pharmacyMatch.Add(pricingCoverage); }
            }

            // 2 Removing NotCovered if not exclusive
            List<BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages> coveredMatch = new List<BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages>();
            foreach (var pricingCoverage in pharmacyMatch)
            {
                // Keeps coverages that carry an amount and are not NotCovered. A NotCovered
                // coverage is dropped even when it has an amount, and any coverage without an
                // amount is dropped too.
                if (
                    pricingCoverage.PricingCoverage != null &&
                    !string.IsNullOrEmpty(pricingCoverage.PricingCoverage.EstimatedPatientPayAmount))
                {
                    if(
                        pricingCoverage.PricingCoverage.DrugStatus == null ||
                        pricingCoverage.PricingCoverage.DrugStatus.DrugStatusCode != DrugStatusCode.NotCovered)
                    {
                        coveredMatch.Add(pricingCoverage);
                    }
                }
            }
            // If nothing is both priced and covered, all step-1 candidates come back, so the pick
            // can still be NotCovered or unpriced.
            if (coveredMatch.Count == 1) { return (coveredMatch[0].PricingCoverage); }
            else if (coveredMatch.Count == 0)
            {
                foreach (var pricingCoverage in pharmacyMatch) { coveredMatch.Add(pricingCoverage); }
            }

            // 3 Matching pharmacy type to patient pharmacy
            SurescriptsCommonRFS.prmPharmacyTypeEnum pharmacyType = GetDisplayPharmacyType(pharmacy);
            // The patient's pharmacy type comes from GetDisplayPharmacyType. The first candidate
            // in array order whose Retail, Mail or Specialty type matches it wins.
            foreach (var pricingCoverage in coveredMatch)
            {
                if (pricingCoverage.Pharmacy != null && pricingCoverage.PricingCoverage != null)
                {
                    switch (pricingCoverage.Pharmacy.PharmacyType)
                    {
                        case PharmacyType1.Retail: { if (pharmacyType == SurescriptsCommonRFS.prmPharmacyTypeEnum.retail) { return (pricingCoverage.PricingCoverage); } break; }
                        case PharmacyType1.Mail: { if (pharmacyType == SurescriptsCommonRFS.prmPharmacyTypeEnum.mail) { return (pricingCoverage.PricingCoverage); } break; }
                        case PharmacyType1.Specialty: { if (pharmacyType == SurescriptsCommonRFS.prmPharmacyTypeEnum.specialty) { return (pricingCoverage.PricingCoverage); } break; }
                    }
                }
            }

            // 4 Matching 90 Day to patient pharmacy
            foreach (var pricingCoverage in coveredMatch)
            {
                // A 90-day retail coverage counts only for a retail patient pharmacy, and only
                // after no exact type matched.
                if (pricingCoverage.Pharmacy != null && pricingCoverage.PricingCoverage != null)
                {
                    switch (pricingCoverage.Pharmacy.PharmacyType)
                    {
                        case PharmacyType1.Item90DayAtRetail: { if (pharmacyType == SurescriptsCommonRFS.prmPharmacyTypeEnum.retail) { return (pricingCoverage.PricingCoverage); } break; }
                    }
                }
            }

            // Using first
            return (coveredMatch[0].PricingCoverage);
        }

        /// <summary>
        /// Same selection for alternative coverages. The two overloads differ only in element type
        /// and must stay in step.
        /// </summary>
        private PricingCoverageFactors GetDisplayPick(BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformationPatientSpecificPricingCoverages[] pricingCoverages, ListPharmacy pharmacy, string ncpdpid)
        {
            if (pricingCoverages == null) { return null; }
            if (pricingCoverages.Length == 0) { return null; }

            /*
                Logic to determine the most relevent pricingCoverage to utilize for assigning the required displayed data
                
                Copay - shows at Pharmacy Row, Office Required Meds, Grids
                Prior Authorization Required - shows at Pharmacy Row, Office Required Meds, Grids
                Restrictions Indicator (red outline around pharmacy row, isopen on grids and colsapsed in required meds) - is true field if any prior auth required, covered with restrictions, NotCovered, ErrorProcessPharmacyType, PharmacyNotFound, PharmacyTypeNotSupported, or Alert Codes are present

            */

            //1 Picking best based off pharmacy id if provided
            List<BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformationPatientSpecificPricingCoverages> pharmacyMatch = new List<BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformationPatientSpecificPricingCoverages>();
            if (!string.IsNullOrEmpty(ncpdpid))
            {
                foreach (var pricingCoverage in pricingCoverages)
                {
                    if (pricingCoverage.Pharmacy != null && pricingCoverage.Pharmacy.Identification.NCPDPID == ncpdpid)
                    {
                        pharmacyMatch.Add(pricingCoverage);
                    }
                }
            }
            if (pharmacyMatch.Count == 1) { return (pharmacyMatch[0].PricingCoverage); }
            else if (pharmacyMatch.Count == 0)
            {
                foreach (var pricingCoverage in pricingCoverages) { pharmacyMatch.Add(pricingCoverage); }
            }

            // 2 Removing NotCovered if not exclusive
            List<BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformationPatientSpecificPricingCoverages> coveredMatch = new List<BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformationPatientSpecificPricingCoverages>();
            foreach (var pricingCoverage in pharmacyMatch)
            {
                if (
                    pricingCoverage.PricingCoverage != null &&
                    !string.IsNullOrEmpty(pricingCoverage.PricingCoverage.EstimatedPatientPayAmount))
                {
                    if(
                        pricingCoverage.PricingCoverage.DrugStatus == null ||
                        pricingCoverage.PricingCoverage.DrugStatus.DrugStatusCode != DrugStatusCode.NotCovered) { coveredMatch.Add(pricingCoverage); }
                }
            }
            if (coveredMatch.Count == 1) { return (coveredMatch[0].PricingCoverage); }
            else if (coveredMatch.Count == 0)
            {
                foreach (var pricingCoverage in pharmacyMatch) { coveredMatch.Add(pricingCoverage); }
            }

            // 3 Matching pharmacy type to patient pharmacy
            SurescriptsCommonRFS.prmPharmacyTypeEnum pharmacyType = GetDisplayPharmacyType(pharmacy);
            foreach (var pricingCoverage in coveredMatch)
            {
                if (pricingCoverage.Pharmacy != null && pricingCoverage.PricingCoverage != null)
                {
                    switch (pricingCoverage.Pharmacy.PharmacyType)
                    {
                        case PharmacyType1.Retail: { if (pharmacyType == SurescriptsCommonRFS.prmPharmacyTypeEnum.retail) { return (pricingCoverage.PricingCoverage); } break; }
                        case PharmacyType1.Mail: { if (pharmacyType == SurescriptsCommonRFS.prmPharmacyTypeEnum.mail) { return (pricingCoverage.PricingCoverage); } break; }
                        case PharmacyType1.Specialty: { if (pharmacyType == SurescriptsCommonRFS.prmPharmacyTypeEnum.specialty) { return (pricingCoverage.PricingCoverage); } break; }
                    }
                }
            }

            // 4 Matching 90 Day to patient pharmacy
            foreach (var pricingCoverage in coveredMatch)
            {
                if (pricingCoverage.Pharmacy != null && pricingCoverage.PricingCoverage != null)
                {
                    switch (pricingCoverage.Pharmacy.PharmacyType)
                    {
                        case PharmacyType1.Item90DayAtRetail: { if (pharmacyType == SurescriptsCommonRFS.prmPharmacyTypeEnum.retail) { return (pricingCoverage.PricingCoverage); } break; }
                    }
                }
            }

            // Using first
            return (coveredMatch[0].PricingCoverage);
        }

        /// <summary>
        /// Returns true when the picked coverage has a problem drug status, any coverage alert at
        /// all, or a prior authorization value of Y. Alerts count here even without a reference
        /// code, and the prior authorization value is read without checking
        /// PriorAuthRequiredSpecified. A plain Covered coverage with none of these returns false,
        /// as does a null pick.
        /// </summary>
        private bool GetDisplayHasRestrictions(PricingCoverageFactors pricingCoverage)
        {
            // Check for coverages
            if (pricingCoverage == null) { return false; }

            if (pricingCoverage.DrugStatus != null)
            {
                switch (pricingCoverage.DrugStatus.DrugStatusCode)
                {
                    case DrugStatusCode.CoveredWithRestrictions:
                    case DrugStatusCode.ErrorProcessingPharmacyType:
                    case DrugStatusCode.NotCovered:
                    case DrugStatusCode.PharmacyTypeNotSupported:
                    case DrugStatusCode.PharmacyNotFound:
                        return true;
                }
            }
            if (pricingCoverage.CoverageAlerts != null && pricingCoverage.CoverageAlerts.Length > 0)
            {
                return true;
            }
            BooleanCode priorAuthRequired = pricingCoverage.PriorAuthRequired;
            if (priorAuthRequired == BooleanCode.Y)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Translates a strength form code with the NCPDP terminology table and falls back to the
        /// raw code when the table returns nothing. Null or empty codes pass through unchanged.
        /// </summary>
        private string AssimilateStrengthForm(string code)
        {
            if (string.IsNullOrEmpty(code)) { return(code); }
            string temp = cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_StrengthForm_Terminology(code);
            if(!string.IsNullOrEmpty(temp)) { return(temp); }
            return(code);
        }

        /// <summary>
        /// Same fallback pattern as AssimilateStrengthForm, using the dose unit of measure table.
        /// </summary>
        private string AssimilateStrengthUnitOfMeasure (string code)
        {
            if (string.IsNullOrEmpty(code)) { return(code); }
            string temp = cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxMessageCodes.NCPDP_DoseUnitOfMeasure_Terminology(code);
            if(!string.IsNullOrEmpty(temp)) { return(temp); }
            return(code);
        }
        #endregion Deserialize Response
        #endregion Generic Implementation
    }
    #endregion PatientMedicationBenefitCheck implementation class
}
