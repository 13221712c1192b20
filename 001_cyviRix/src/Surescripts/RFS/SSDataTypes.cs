using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Surescripts.RFS {
    [GeneratedCode("xsd", "4.6.1055.0")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlInclude(typeof(DiagnosisQualifiedCodeWithDescription))]
    [XmlInclude(typeof(CoAgentQualifiedCodeWithDescription))]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class QualifiedCodeWithDescription {

        private string codeField;

        private string qualifierField;

        private string descriptionField;

        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }

        public string Qualifier {
            get {
                return this.qualifierField;
            }
            set {
                this.qualifierField = value;
            }
        }

        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.6.1055.0")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class DrugUseEvaluation {

        private DUEReasonForServiceCode serviceReasonCodeField;

        private DUEProfessionalServiceCode professionalServiceCodeField;

        private bool professionalServiceCodeFieldSpecified;

        private DUEResultOfServiceCode serviceResultCodeField;

        private bool serviceResultCodeFieldSpecified;

        private CoAgentCode coAgentField;

        private DUEClinicalSignificanceCode clinicalSignificanceCodeField;

        private bool clinicalSignificanceCodeFieldSpecified;

        private string acknowledgementReasonField;

        public DUEReasonForServiceCode ServiceReasonCode {
            get {
                return this.serviceReasonCodeField;
            }
            set {
                this.serviceReasonCodeField = value;
            }
        }

        public DUEProfessionalServiceCode ProfessionalServiceCode {
            get {
                return this.professionalServiceCodeField;
            }
            set {
                this.professionalServiceCodeField = value;
            }
        }

        [XmlIgnore]
        public bool ProfessionalServiceCodeSpecified {
            get {
                return this.professionalServiceCodeFieldSpecified;
            }
            set {
                this.professionalServiceCodeFieldSpecified = value;
            }
        }

        public DUEResultOfServiceCode ServiceResultCode {
            get {
                return this.serviceResultCodeField;
            }
            set {
                this.serviceResultCodeField = value;
            }
        }

        [XmlIgnore]
        public bool ServiceResultCodeSpecified {
            get {
                return this.serviceResultCodeFieldSpecified;
            }
            set {
                this.serviceResultCodeFieldSpecified = value;
            }
        }

        public CoAgentCode CoAgent {
            get {
                return this.coAgentField;
            }
            set {
                this.coAgentField = value;
            }
        }

        public DUEClinicalSignificanceCode ClinicalSignificanceCode {
            get {
                return this.clinicalSignificanceCodeField;
            }
            set {
                this.clinicalSignificanceCodeField = value;
            }
        }

        [XmlIgnore]
        public bool ClinicalSignificanceCodeSpecified {
            get {
                return this.clinicalSignificanceCodeFieldSpecified;
            }
            set {
                this.clinicalSignificanceCodeFieldSpecified = value;
            }
        }

        public string AcknowledgementReason {
            get {
                return this.acknowledgementReasonField;
            }
            set {
                this.acknowledgementReasonField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.6.1055.0")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class PrescribedMedicationBenefitCheckDrugOnly {
        
        private string drugDescriptionField;

        private DrugCoded1 drugCodedField;

        private Quantity quantityField;

        private string daysSupplyField;

        private DateType writtenDateField;

        private DateType lastFillDateField;

        private DateType expirationDateField;

        private DateType effectiveDateField;

        private DateType periodEndField;

        private DateType deliveredOnDateField;

        private DateType dateValidatedField;

        private SubstitutionCodeRestricted substitutionsField;

        private bool substitutionsFieldSpecified;

        private string numberOfRefillsField;

        private Diagnosis[] diagnosisField;

        private string couponNumberField;

        private string priorAuthorizationField;

        private string noteField;

        private DrugUseEvaluation[] drugUseEvaluationField;

        private DrugCoverageStatusCode drugCoverageStatusCodeField;

        private bool drugCoverageStatusCodeFieldSpecified;

        private PriorAuthorizationStatusCode priorAuthorizationStatusField;

        private bool priorAuthorizationStatusFieldSpecified;

        private OtherCompoundInformationType otherCompoundInformationField;

        private Sig sigField;

        private CompoundIngredientLotNotUsed[] compoundField;

        private DateType soldDateField;

        private string pharmacyRequestedRefillsField;

        private DoNotFillCode doNotFillField;

        private bool doNotFillFieldSpecified;

        private System.DateTime neededNoLaterThanDateField;

        private bool neededNoLaterThanDateFieldSpecified;

        private TimeZone timeZoneField;

        private string neededNoLaterThanReasonField;

        private string refillsRemainingField;

        private BooleanCode refillsLimitField;

        private bool refillsLimitFieldSpecified;

        public string DrugDescription {
            get {
                return this.drugDescriptionField;
            }
            set {
                this.drugDescriptionField = value;
            }
        }

        public DrugCoded1 DrugCoded {
            get {
                return this.drugCodedField;
            }
            set {
                this.drugCodedField = value;
            }
        }

        public Quantity Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }

        public string DaysSupply {
            get {
                return this.daysSupplyField;
            }
            set {
                this.daysSupplyField = value;
            }
        }

        public DateType WrittenDate {
            get {
                return this.writtenDateField;
            }
            set {
                this.writtenDateField = value;
            }
        }

        public DateType LastFillDate {
            get {
                return this.lastFillDateField;
            }
            set {
                this.lastFillDateField = value;
            }
        }

        public DateType ExpirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
            }
        }

        public DateType EffectiveDate {
            get {
                return this.effectiveDateField;
            }
            set {
                this.effectiveDateField = value;
            }
        }

        public DateType PeriodEnd {
            get {
                return this.periodEndField;
            }
            set {
                this.periodEndField = value;
            }
        }

        public DateType DeliveredOnDate {
            get {
                return this.deliveredOnDateField;
            }
            set {
                this.deliveredOnDateField = value;
            }
        }

        public DateType DateValidated {
            get {
                return this.dateValidatedField;
            }
            set {
                this.dateValidatedField = value;
            }
        }

        public SubstitutionCodeRestricted Substitutions {
            get {
                return this.substitutionsField;
            }
            set {
                this.substitutionsField = value;
            }
        }

        [XmlIgnore]
        public bool SubstitutionsSpecified {
            get {
                return this.substitutionsFieldSpecified;
            }
            set {
                this.substitutionsFieldSpecified = value;
            }
        }

        public string NumberOfRefills {
            get {
                return this.numberOfRefillsField;
            }
            set {
                this.numberOfRefillsField = value;
            }
        }

        [XmlElement("Diagnosis")]
        public Diagnosis[] Diagnosis {
            get {
                return this.diagnosisField;
            }
            set {
                this.diagnosisField = value;
            }
        }

        public string CouponNumber {
            get {
                return this.couponNumberField;
            }
            set {
                this.couponNumberField = value;
            }
        }

        public string PriorAuthorization {
            get {
                return this.priorAuthorizationField;
            }
            set {
                this.priorAuthorizationField = value;
            }
        }

        public string Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }

        [XmlElement("DrugUseEvaluation")]
        public DrugUseEvaluation[] DrugUseEvaluation {
            get {
                return this.drugUseEvaluationField;
            }
            set {
                this.drugUseEvaluationField = value;
            }
        }

        public DrugCoverageStatusCode DrugCoverageStatusCode {
            get {
                return this.drugCoverageStatusCodeField;
            }
            set {
                this.drugCoverageStatusCodeField = value;
            }
        }

        [XmlIgnore]
        public bool DrugCoverageStatusCodeSpecified {
            get {
                return this.drugCoverageStatusCodeFieldSpecified;
            }
            set {
                this.drugCoverageStatusCodeFieldSpecified = value;
            }
        }

        public PriorAuthorizationStatusCode PriorAuthorizationStatus {
            get {
                return this.priorAuthorizationStatusField;
            }
            set {
                this.priorAuthorizationStatusField = value;
            }
        }

        [XmlIgnore]
        public bool PriorAuthorizationStatusSpecified {
            get {
                return this.priorAuthorizationStatusFieldSpecified;
            }
            set {
                this.priorAuthorizationStatusFieldSpecified = value;
            }
        }

        public OtherCompoundInformationType OtherCompoundInformation {
            get {
                return this.otherCompoundInformationField;
            }
            set {
                this.otherCompoundInformationField = value;
            }
        }

        public Sig Sig {
            get {
                return this.sigField;
            }
            set {
                this.sigField = value;
            }
        }

        [XmlElement("Compound")]
        public CompoundIngredientLotNotUsed[] Compound {
            get {
                return this.compoundField;
            }
            set {
                this.compoundField = value;
            }
        }

        public DateType SoldDate {
            get {
                return this.soldDateField;
            }
            set {
                this.soldDateField = value;
            }
        }

        public string PharmacyRequestedRefills {
            get {
                return this.pharmacyRequestedRefillsField;
            }
            set {
                this.pharmacyRequestedRefillsField = value;
            }
        }

        public DoNotFillCode DoNotFill {
            get {
                return this.doNotFillField;
            }
            set {
                this.doNotFillField = value;
            }
        }

        [XmlIgnore]
        public bool DoNotFillSpecified {
            get {
                return this.doNotFillFieldSpecified;
            }
            set {
                this.doNotFillFieldSpecified = value;
            }
        }

        public System.DateTime NeededNoLaterThanDate {
            get {
                return this.neededNoLaterThanDateField;
            }
            set {
                this.neededNoLaterThanDateField = value;
            }
        }

        [XmlIgnore]
        public bool NeededNoLaterThanDateSpecified {
            get {
                return this.neededNoLaterThanDateFieldSpecified;
            }
            set {
                this.neededNoLaterThanDateFieldSpecified = value;
            }
        }

        public TimeZone TimeZone {
            get {
                return this.timeZoneField;
            }
            set {
                this.timeZoneField = value;
            }
        }

        public string NeededNoLaterThanReason {
            get {
                return this.neededNoLaterThanReasonField;
            }
            set {
                this.neededNoLaterThanReasonField = value;
            }
        }

        public string RefillsRemaining {
            get {
                return this.refillsRemainingField;
            }
            set {
                this.refillsRemainingField = value;
            }
        }

        public BooleanCode RefillsLimit {
            get {
                return this.refillsLimitField;
            }
            set {
                this.refillsLimitField = value;
            }
        }

        [XmlIgnore]
        public bool RefillsLimitSpecified {
            get {
                return this.refillsLimitFieldSpecified;
            }
            set {
                this.refillsLimitFieldSpecified = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.6.1055.0")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class Sig {

        private string sigTextField;

        private SigCodeSystem codeSystemField;

        private Instruction instructionField;

        private string[] multipleInstructionModifierField;

        private Instruction[] instruction1Field;

        private Indication[] indicationForUseField;

        private MaximumDoseRestriction[] maximumDoseRestrictionField;

        private string clarifyingFreeTextField;

        [XmlElement(Order = 0)]
        public string SigText {
            get {
                return this.sigTextField;
            }
            set {
                this.sigTextField = value;
            }
        }

        [XmlElement(Order = 1)]
        public SigCodeSystem CodeSystem {
            get {
                return this.codeSystemField;
            }
            set {
                this.codeSystemField = value;
            }
        }

        [XmlElement(Order = 2)]
        public Instruction Instruction {
            get {
                return this.instructionField;
            }
            set {
                this.instructionField = value;
            }
        }

        [XmlElement("MultipleInstructionModifier", Order = 3)]
        public string[] MultipleInstructionModifier {
            get {
                return this.multipleInstructionModifierField;
            }
            set {
                this.multipleInstructionModifierField = value;
            }
        }

        [XmlElement("Instruction", Order = 4)]
        public Instruction[] Instruction1 {
            get {
                return this.instruction1Field;
            }
            set {
                this.instruction1Field = value;
            }
        }

        [XmlElement("IndicationForUse", Order = 5)]
        public Indication[] IndicationForUse {
            get {
                return this.indicationForUseField;
            }
            set {
                this.indicationForUseField = value;
            }
        }

        [XmlElement("MaximumDoseRestriction", Order = 6)]
        public MaximumDoseRestriction[] MaximumDoseRestriction {
            get {
                return this.maximumDoseRestrictionField;
            }
            set {
                this.maximumDoseRestrictionField = value;
            }
        }

        [XmlElement(Order = 7)]
        public string ClarifyingFreeText {
            get {
                return this.clarifyingFreeTextField;
            }
            set {
                this.clarifyingFreeTextField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.6.1055.0")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class DoseAdministration {

        private SigCode doseDeliveryMethodField;

        private SigCode doseDeliveryMethodModifierField;

        private object[] itemsField;

        private DoseFormCode doseFormField;

        private Vehicle vehicleField;

        private SigCode routeOfAdministrationField;

        private string routeOfAdministrationClarifyingFreeTextField;

        private SigCode siteOfAdministrationField;

        private string siteOfAdministrationClarifyingFreeTextField;

        public SigCode DoseDeliveryMethod {
            get {
                return this.doseDeliveryMethodField;
            }
            set {
                this.doseDeliveryMethodField = value;
            }
        }

        public SigCode DoseDeliveryMethodModifier {
            get {
                return this.doseDeliveryMethodModifierField;
            }
            set {
                this.doseDeliveryMethodModifierField = value;
            }
        }

        [XmlElement("Dosage", typeof(Dosage))]
        [XmlElement("DoseAmount", typeof(SigCode))]
        [XmlElement("DoseCalculation", typeof(DoseCalculation))]
        [XmlElement("DoseClarifyingFreeText", typeof(string))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }

        public DoseFormCode DoseForm {
            get {
                return this.doseFormField;
            }
            set {
                this.doseFormField = value;
            }
        }

        public Vehicle Vehicle {
            get {
                return this.vehicleField;
            }
            set {
                this.vehicleField = value;
            }
        }

        public SigCode RouteOfAdministration {
            get {
                return this.routeOfAdministrationField;
            }
            set {
                this.routeOfAdministrationField = value;
            }
        }

        public string RouteOfAdministrationClarifyingFreeText {
            get {
                return this.routeOfAdministrationClarifyingFreeTextField;
            }
            set {
                this.routeOfAdministrationClarifyingFreeTextField = value;
            }
        }

        public SigCode SiteOfAdministration {
            get {
                return this.siteOfAdministrationField;
            }
            set {
                this.siteOfAdministrationField = value;
            }
        }

        public string SiteOfAdministrationClarifyingFreeText {
            get {
                return this.siteOfAdministrationClarifyingFreeTextField;
            }
            set {
                this.siteOfAdministrationClarifyingFreeTextField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.6.1055.0")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class Dosage {

        private string doseQuantityField;

        private string doseRangeModifierField;

        private string doseQuantity1Field;

        [XmlElement(Order = 0)]
        public string DoseQuantity {
            get {
                return this.doseQuantityField;
            }
            set {
                this.doseQuantityField = value;
            }
        }

        [XmlElement(Order = 1)]
        public string DoseRangeModifier {
            get {
                return this.doseRangeModifierField;
            }
            set {
                this.doseRangeModifierField = value;
            }
        }

        [XmlElement("DoseQuantity", Order = 2)]
        public string DoseQuantity1 {
            get {
                return this.doseQuantity1Field;
            }
            set {
                this.doseQuantity1Field = value;
            }
        }
    }
}
