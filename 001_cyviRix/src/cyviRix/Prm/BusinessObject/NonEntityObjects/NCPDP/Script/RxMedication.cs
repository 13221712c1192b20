using System.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script
{
    /// <summary>A medication of an NCPDP SCRIPT message (prescribed, dispensed or requested).</summary>
    public class RxMedication
    {
        public string DrugDescription { get; set; }
        /// <summary>The NDC product code.</summary>
        public string NDC { get; set; }
        public string Strength { get; set; }
        /// <summary>NCPDP (NCI) code of the strength unit of measure.</summary>
        public string StrengthUnits { get; set; }
        /// <summary>NCPDP (NCI) code of the strength form.</summary>
        public string StrengthForm { get; set; }
        /// <summary>NCPDP (NCI) code of the DEA schedule.</summary>
        public string DEASchedule { get; set; }
        public string Quantity { get; set; }
        /// <summary>NCPDP (NCI) code of the quantity unit of measure.</summary>
        public string QuantityUnitOfMeasure { get; set; }
        public string DaysSupply { get; set; }
        /// <summary>The number of refills; the first value is the one read.</summary>
        public string[] NumberOfRefills { get; set; }
        /// <summary>The refills the pharmacy asks for (renewal requests).</summary>
        public string[] PharmacyRequestedRefills { get; set; }
        /// <summary>The RxNorm code of the drug, when the message gives one.</summary>
        public string RxNorm { get; set; }
        /// <summary>NCPDP substitution code: 0 substitution allowed, 1 substitution not allowed by the prescriber.</summary>
        public string Substitutions { get; set; }
        public string Directions { get; set; }
        public string Note { get; set; }
        public string PriorAuthorizationNumber { get; set; }
        public string ReasonForSubstitutionCodeUsed { get; set; }
        public RxDiagnosis[] Diagnosis { get; set; }
        public RxSig[] Sig { get; set; }

        public string GetComment() { return Note; }
        public string GetDirections() { return Directions; }
        public string GetDrugDescription() { return DrugDescription; }
        public string GetNDC() { return NDC; }
        public string GetRxNorm() { return string.IsNullOrEmpty(RxNorm) ? null : RxNorm; }
        public string GetQuantity() { return Quantity; }
        public string GetStrength() { return Strength; }
        public string GetStrengthUnits() { return RxMessageCodes.NCPDP_DoseUnitOfMeasure_Terminology(StrengthUnits); }
        public string GetDEASchedule() { return RxMessageCodes.NCPDP_DEASchedule(DEASchedule); }
        public bool GetDispenseAsWritten() { return Substitutions == "1"; }

        public short? GetDaysSupply()
        {
            decimal days;
            return decimal.TryParse(DaysSupply, out days) ? (short?)days : null;
        }

        public short? GetRefillQuantity()
        {
            short refills;
            return short.TryParse(NumberOfRefills?.FirstOrDefault(), out refills) ? (short?)refills : null;
        }

        /// <summary>The FDB MEDID of the medication's NDC, or null when the NDC is unknown.</summary>
        public int? GetMedId(ObjectContext objectContext)
        {
            if (string.IsNullOrEmpty(NDC)) return null;
            ViewFindNDC found = new ViewFindNDCFactory(objectContext).FetchEntityList("LoadViewFindNDC", new object[] { "@ndc", NDC }).FirstOrDefault(n => n.medid.HasValue);
            return found != null ? found.medid : null;
        }

        /// <summary>The SIG quantity unit whose NCI code is the quantity's unit of measure.</summary>
        public ListSIGQuantityUnitOfMeasure GetSIGQuantityUnitOfMeasure(ObjectContext objectContext)
        {
            return string.IsNullOrEmpty(QuantityUnitOfMeasure) ? null : new ListSIGQuantityUnitOfMeasureFactory(objectContext).FindFirst("NCItCode = {0}", QuantityUnitOfMeasure);
        }

        /// <summary>A diagnosis of the prescription.</summary>
        public class RxDiagnosis
        {
            /// <summary>1 = from the prescriber, 2 = from the pharmacy.</summary>
            public string ClinicalInformationQualifier { get; set; }
            public RxDiagnosisItem Primary { get; set; }
            public RxDiagnosisItem Secondary { get; set; }

            public class RxDiagnosisItem
            {
                public RxDiagnosisCode Code { get; set; }
                public string Description { get; set; }
            }

            /// <summary>A diagnosis code and its code system qualifier (ABF = ICD-10-CM, LD = SNOMED).</summary>
            public class RxDiagnosisCode
            {
                public string Code { get; set; }
                public string Qualifier { get; set; }
            }
        }

        /// <summary>A coded value of a structured sig, with its text.</summary>
        public class RxCode
        {
            public string Code { get; set; }
            public string Text { get; set; }
        }

        /// <summary>The structured sig of a medication.</summary>
        public class RxSig
        {
            public string SigSequencePositionNumber { get; set; }
            public string[] MultipleInstructionModifier { get; set; } = new string[0];
            public string ClarifyingFreeText { get; set; }
            public RxIndicationForUse[] IndicationForUse { get; set; }
            public RxInstruction[] Instructions { get; set; } = new RxInstruction[0];
            public RxMaximumDoseRestriction[] MaximumDoseRestriction { get; set; }

            public class RxInstruction
            {
                public RxDoseAdministration DoseAdministration { get; set; }
                public RxTimingAndDuration[] TimingAndDuration { get; set; }
                public RxIndicationForUse[] IndicationForUse { get; set; }
                public string IndicationClarifyingFreeText { get; set; }
            }

            public class RxMaximumDoseRestriction
            {
                public string MaximumDoseRestrictionNumericValue { get; set; }
                public RxCode MaximumDoseRestrictionForm { get; set; }
                public string MaximumDoseRestrictionDurationValue { get; set; }
                public RxCode MaximumDoseRestrictionDurationUnit { get; set; }
            }

            public class RxIndicationForUse
            {
                public RxCode IndicationPrecursor { get; set; }
                public RxCode Indication { get; set; }
                public string[] IndicationValue { get; set; }
                public RxCode IndicationValueUnit { get; set; }
                public RxCode IndicationValueUnitOfMeasure { get; set; }
                public string IndicationVariableModifier { get; set; }
            }

            public class RxDoseAdministration
            {
                public RxCode DoseDeliveryMethod { get; set; }
                public RxCode DoseDeliveryMethodModifier { get; set; }
                public RxDosage[] Dosage { get; set; }
                public RxCode DoseAmount { get; set; }
                public string DoseClarifyingFreeText { get; set; }
                public RxCode DoseCalculation { get; set; }
                public RxCode Vehicle { get; set; }
                public RxCode RouteOfAdministration { get; set; }
                public string RouteOfAdministrationClarifyingFreeText { get; set; }
                public RxCode SiteOfAdministration { get; set; }
                public string SiteOfAdministrationClarifyingFreeText { get; set; }

                public class RxDosage
                {
                    public string DoseQuantity { get; set; }
                    public RxCode DoseUnitOfMeasure { get; set; }
                    public string DoseRangeModifier { get; set; }
                }
            }
        }

        /// <summary>One timing and duration item of a sig instruction.</summary>
        public class RxTimingAndDuration
        {
            public enum RxTimingAndDurationItemType
            {
                IntervalOfTime,
                TherapeuticTimesPerTimeInterval,
                TimingException,
                DosingEvent,
                TimingConjunction,
                TreatmentPeriod,
                DosingConstraint,
                DoseForVariableDosing
            }

            public RxTimingAndDurationItemType Type { get; set; }
            public string[] NumericValue { get; set; }
            public string VariableModifier { get; set; }
            public RxCode UnitsCode { get; set; }
            public RxCode DurationCode { get; set; }
            public RxCode ModifierCode { get; set; }
            public RxCode EventCode { get; set; }
            public RxCode TriggerCode { get; set; }
            public string ClarifyingFreeText { get; set; }
        }
    }
}
