namespace Surescripts.RFS {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://transport.services.pmbc.com")]
    [System.Xml.Serialization.XmlRootAttribute("Message", Namespace="http://transport.services.pmbc.com", IsNullable=false)]
    public class MessageType {
        
        private HeaderType headerField;
        
        private BodyType bodyField;
        
        private string datatypesVersionField;
        
        private string transportVersionField;
        
        private TransactionDomainVersionQualifierCode transactionDomainField;
        
        private string transactionVersionField;
        
        private string structuresVersionField;
        
        private string eCLVersionField;
        
        private string pAStructuresVersionField;
        
        public HeaderType Header {
            get {
                return this.headerField;
            }
            set {
                this.headerField = value;
            }
        }
        
        public BodyType Body {
            get {
                return this.bodyField;
            }
            set {
                this.bodyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DatatypesVersion {
            get {
                return this.datatypesVersionField;
            }
            set {
                this.datatypesVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TransportVersion {
            get {
                return this.transportVersionField;
            }
            set {
                this.transportVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TransactionDomainVersionQualifierCode TransactionDomain {
            get {
                return this.transactionDomainField;
            }
            set {
                this.transactionDomainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TransactionVersion {
            get {
                return this.transactionVersionField;
            }
            set {
                this.transactionVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StructuresVersion {
            get {
                return this.structuresVersionField;
            }
            set {
                this.structuresVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ECLVersion {
            get {
                return this.eCLVersionField;
            }
            set {
                this.eCLVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("PA-StructuresVersion")]
        public string PAStructuresVersion {
            get {
                return this.pAStructuresVersionField;
            }
            set {
                this.pAStructuresVersionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://transport.services.pmbc.com")]
    public class HeaderType {
        
        private QualifiedAddress toField;
        
        private QualifiedAddress fromField;
        
        private string messageIDField;
        
        private string relatesToMessageIDField;
        
        private System.DateTime sentTimeField;
        
        private SecurityType securityField;
        
        private SenderSoftwareType senderSoftwareField;
        
        private MailboxType mailboxField;
        
        private string testMessageField;
        
        private string rxReferenceNumberField;
        
        private string tertiaryIdentifierField;
        
        private string prescriberOrderNumberField;
        
        private DigitalSignature digitalSignatureField;
        
        public QualifiedAddress To {
            get {
                return this.toField;
            }
            set {
                this.toField = value;
            }
        }
        
        public QualifiedAddress From {
            get {
                return this.fromField;
            }
            set {
                this.fromField = value;
            }
        }
        
        public string MessageID {
            get {
                return this.messageIDField;
            }
            set {
                this.messageIDField = value;
            }
        }
        
        public string RelatesToMessageID {
            get {
                return this.relatesToMessageIDField;
            }
            set {
                this.relatesToMessageIDField = value;
            }
        }
        
        public System.DateTime SentTime {
            get {
                return this.sentTimeField;
            }
            set {
                this.sentTimeField = value;
            }
        }
        
        public SecurityType Security {
            get {
                return this.securityField;
            }
            set {
                this.securityField = value;
            }
        }
        
        public SenderSoftwareType SenderSoftware {
            get {
                return this.senderSoftwareField;
            }
            set {
                this.senderSoftwareField = value;
            }
        }
        
        public MailboxType Mailbox {
            get {
                return this.mailboxField;
            }
            set {
                this.mailboxField = value;
            }
        }
        
        public string TestMessage {
            get {
                return this.testMessageField;
            }
            set {
                this.testMessageField = value;
            }
        }
        
        public string RxReferenceNumber {
            get {
                return this.rxReferenceNumberField;
            }
            set {
                this.rxReferenceNumberField = value;
            }
        }
        
        public string TertiaryIdentifier {
            get {
                return this.tertiaryIdentifierField;
            }
            set {
                this.tertiaryIdentifierField = value;
            }
        }
        
        public string PrescriberOrderNumber {
            get {
                return this.prescriberOrderNumberField;
            }
            set {
                this.prescriberOrderNumberField = value;
            }
        }
        
        public DigitalSignature DigitalSignature {
            get {
                return this.digitalSignatureField;
            }
            set {
                this.digitalSignatureField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public class CopayFactors {
        
        private string productTypeField;
        
        private PharmacyType pharmacyTypeField;
        
        private bool pharmacyTypeFieldSpecified;
        
        private double outOfPocketRangeStartField;
        
        private bool outOfPocketRangeStartFieldSpecified;
        
        private double outOfPocketRangeEndField;
        
        private bool outOfPocketRangeEndFieldSpecified;
        
        private double flatCopayAmountField;
        
        private bool flatCopayAmountFieldSpecified;
        
        private double percentCopayRateField;
        
        private bool percentCopayRateFieldSpecified;
        
        private FirstCopayTerms firstCopayTermField;
        
        private bool firstCopayTermFieldSpecified;
        
        private double minimumCopayField;
        
        private bool minimumCopayFieldSpecified;
        
        private double maximumCopayField;
        
        private bool maximumCopayFieldSpecified;
        
        private int daysSupplyPerCopayField;
        
        private bool daysSupplyPerCopayFieldSpecified;
        
        private int copayTierField;
        
        private bool copayTierFieldSpecified;
        
        private int maximumCopayTierField;
        
        private bool maximumCopayTierFieldSpecified;
        
        public string ProductType {
            get {
                return this.productTypeField;
            }
            set {
                this.productTypeField = value;
            }
        }
        
        public PharmacyType PharmacyType {
            get {
                return this.pharmacyTypeField;
            }
            set {
                this.pharmacyTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PharmacyTypeSpecified {
            get {
                return this.pharmacyTypeFieldSpecified;
            }
            set {
                this.pharmacyTypeFieldSpecified = value;
            }
        }
        
        public double OutOfPocketRangeStart {
            get {
                return this.outOfPocketRangeStartField;
            }
            set {
                this.outOfPocketRangeStartField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OutOfPocketRangeStartSpecified {
            get {
                return this.outOfPocketRangeStartFieldSpecified;
            }
            set {
                this.outOfPocketRangeStartFieldSpecified = value;
            }
        }
        
        public double OutOfPocketRangeEnd {
            get {
                return this.outOfPocketRangeEndField;
            }
            set {
                this.outOfPocketRangeEndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OutOfPocketRangeEndSpecified {
            get {
                return this.outOfPocketRangeEndFieldSpecified;
            }
            set {
                this.outOfPocketRangeEndFieldSpecified = value;
            }
        }
        
        public double FlatCopayAmount {
            get {
                return this.flatCopayAmountField;
            }
            set {
                this.flatCopayAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FlatCopayAmountSpecified {
            get {
                return this.flatCopayAmountFieldSpecified;
            }
            set {
                this.flatCopayAmountFieldSpecified = value;
            }
        }
        
        public double PercentCopayRate {
            get {
                return this.percentCopayRateField;
            }
            set {
                this.percentCopayRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PercentCopayRateSpecified {
            get {
                return this.percentCopayRateFieldSpecified;
            }
            set {
                this.percentCopayRateFieldSpecified = value;
            }
        }
        
        public FirstCopayTerms FirstCopayTerm {
            get {
                return this.firstCopayTermField;
            }
            set {
                this.firstCopayTermField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FirstCopayTermSpecified {
            get {
                return this.firstCopayTermFieldSpecified;
            }
            set {
                this.firstCopayTermFieldSpecified = value;
            }
        }
        
        public double MinimumCopay {
            get {
                return this.minimumCopayField;
            }
            set {
                this.minimumCopayField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinimumCopaySpecified {
            get {
                return this.minimumCopayFieldSpecified;
            }
            set {
                this.minimumCopayFieldSpecified = value;
            }
        }
        
        public double MaximumCopay {
            get {
                return this.maximumCopayField;
            }
            set {
                this.maximumCopayField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumCopaySpecified {
            get {
                return this.maximumCopayFieldSpecified;
            }
            set {
                this.maximumCopayFieldSpecified = value;
            }
        }
        
        public int DaysSupplyPerCopay {
            get {
                return this.daysSupplyPerCopayField;
            }
            set {
                this.daysSupplyPerCopayField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DaysSupplyPerCopaySpecified {
            get {
                return this.daysSupplyPerCopayFieldSpecified;
            }
            set {
                this.daysSupplyPerCopayFieldSpecified = value;
            }
        }
        
        public int CopayTier {
            get {
                return this.copayTierField;
            }
            set {
                this.copayTierField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CopayTierSpecified {
            get {
                return this.copayTierFieldSpecified;
            }
            set {
                this.copayTierFieldSpecified = value;
            }
        }
        
        public int MaximumCopayTier {
            get {
                return this.maximumCopayTierField;
            }
            set {
                this.maximumCopayTierField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumCopayTierSpecified {
            get {
                return this.maximumCopayTierFieldSpecified;
            }
            set {
                this.maximumCopayTierFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public class StepDrug {
        
        private DrugCoded stepDrugCodedField;
        
        private string stepDrugNameField;
        
        private string stepOrderField;
        
        private string numberToTryField;
        
        private string diagnosisCodeField;
        
        private DiagnosisCodeQualifiers diagnosisCodeQualifierField;
        
        private bool diagnosisCodeQualifierFieldSpecified;
        
        private Otc oTCField;
        
        private BooleanCode supplyField;
        
        private BooleanCode genericField;
        
        public DrugCoded StepDrugCoded {
            get {
                return this.stepDrugCodedField;
            }
            set {
                this.stepDrugCodedField = value;
            }
        }
        
        public string StepDrugName {
            get {
                return this.stepDrugNameField;
            }
            set {
                this.stepDrugNameField = value;
            }
        }
        
        public string StepOrder {
            get {
                return this.stepOrderField;
            }
            set {
                this.stepOrderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string NumberToTry {
            get {
                return this.numberToTryField;
            }
            set {
                this.numberToTryField = value;
            }
        }
        
        public string DiagnosisCode {
            get {
                return this.diagnosisCodeField;
            }
            set {
                this.diagnosisCodeField = value;
            }
        }
        
        public DiagnosisCodeQualifiers DiagnosisCodeQualifier {
            get {
                return this.diagnosisCodeQualifierField;
            }
            set {
                this.diagnosisCodeQualifierField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiagnosisCodeQualifierSpecified {
            get {
                return this.diagnosisCodeQualifierFieldSpecified;
            }
            set {
                this.diagnosisCodeQualifierFieldSpecified = value;
            }
        }
        
        public Otc OTC {
            get {
                return this.oTCField;
            }
            set {
                this.oTCField = value;
            }
        }
        
        public BooleanCode Supply {
            get {
                return this.supplyField;
            }
            set {
                this.supplyField = value;
            }
        }
        
        public BooleanCode Generic {
            get {
                return this.genericField;
            }
            set {
                this.genericField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://datatypes.services.pmbc.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CFDrugCoded))]
    public class DrugCoded {
        
        private ProductCode productCodeField;
        
        private Strength strengthField;
        
        private DrugDBCode drugDBCodeField;
        
        private NCICode dEAScheduleField;
        
        public ProductCode ProductCode {
            get {
                return this.productCodeField;
            }
            set {
                this.productCodeField = value;
            }
        }
        
        public Strength Strength {
            get {
                return this.strengthField;
            }
            set {
                this.strengthField = value;
            }
        }
        
        public DrugDBCode DrugDBCode {
            get {
                return this.drugDBCodeField;
            }
            set {
                this.drugDBCodeField = value;
            }
        }
        
        public NCICode DEASchedule {
            get {
                return this.dEAScheduleField;
            }
            set {
                this.dEAScheduleField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public class QuantityLimit {
        
        private BooleanCode quantityLimitApplicableField;
        
        private double maximumAmountField;
        
        private bool maximumAmountFieldSpecified;
        
        private string maximumAmountQualifierField;
        
        private string maximumAmountTimePeriodField;
        
        private System.DateTime maximumAmountTimePeriodStartDateField;
        
        private bool maximumAmountTimePeriodStartDateFieldSpecified;
        
        private System.DateTime maximumAmountTimePeriodEndDateField;
        
        private bool maximumAmountTimePeriodEndDateFieldSpecified;
        
        private int maximumAmountTimePeriodUnitsField;
        
        private bool maximumAmountTimePeriodUnitsFieldSpecified;
        
        public BooleanCode QuantityLimitApplicable {
            get {
                return this.quantityLimitApplicableField;
            }
            set {
                this.quantityLimitApplicableField = value;
            }
        }
        
        public double MaximumAmount {
            get {
                return this.maximumAmountField;
            }
            set {
                this.maximumAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumAmountSpecified {
            get {
                return this.maximumAmountFieldSpecified;
            }
            set {
                this.maximumAmountFieldSpecified = value;
            }
        }
        
        public string MaximumAmountQualifier {
            get {
                return this.maximumAmountQualifierField;
            }
            set {
                this.maximumAmountQualifierField = value;
            }
        }
        
        public string MaximumAmountTimePeriod {
            get {
                return this.maximumAmountTimePeriodField;
            }
            set {
                this.maximumAmountTimePeriodField = value;
            }
        }
        
        public System.DateTime MaximumAmountTimePeriodStartDate {
            get {
                return this.maximumAmountTimePeriodStartDateField;
            }
            set {
                this.maximumAmountTimePeriodStartDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumAmountTimePeriodStartDateSpecified {
            get {
                return this.maximumAmountTimePeriodStartDateFieldSpecified;
            }
            set {
                this.maximumAmountTimePeriodStartDateFieldSpecified = value;
            }
        }
        
        public System.DateTime MaximumAmountTimePeriodEndDate {
            get {
                return this.maximumAmountTimePeriodEndDateField;
            }
            set {
                this.maximumAmountTimePeriodEndDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumAmountTimePeriodEndDateSpecified {
            get {
                return this.maximumAmountTimePeriodEndDateFieldSpecified;
            }
            set {
                this.maximumAmountTimePeriodEndDateFieldSpecified = value;
            }
        }
        
        public int MaximumAmountTimePeriodUnits {
            get {
                return this.maximumAmountTimePeriodUnitsField;
            }
            set {
                this.maximumAmountTimePeriodUnitsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumAmountTimePeriodUnitsSpecified {
            get {
                return this.maximumAmountTimePeriodUnitsFieldSpecified;
            }
            set {
                this.maximumAmountTimePeriodUnitsFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public class AgeLimit {
        
        private BooleanCode ageLimitApplicableField;
        
        private int minimumAgeField;
        
        private bool minimumAgeFieldSpecified;
        
        private string minimumAgeQualifierField;
        
        private int maximumAgeField;
        
        private bool maximumAgeFieldSpecified;
        
        private string maximumAgeQualifierField;
        
        public BooleanCode AgeLimitApplicable {
            get {
                return this.ageLimitApplicableField;
            }
            set {
                this.ageLimitApplicableField = value;
            }
        }
        
        public int MinimumAge {
            get {
                return this.minimumAgeField;
            }
            set {
                this.minimumAgeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinimumAgeSpecified {
            get {
                return this.minimumAgeFieldSpecified;
            }
            set {
                this.minimumAgeFieldSpecified = value;
            }
        }
        
        public string MinimumAgeQualifier {
            get {
                return this.minimumAgeQualifierField;
            }
            set {
                this.minimumAgeQualifierField = value;
            }
        }
        
        public int MaximumAge {
            get {
                return this.maximumAgeField;
            }
            set {
                this.maximumAgeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumAgeSpecified {
            get {
                return this.maximumAgeFieldSpecified;
            }
            set {
                this.maximumAgeFieldSpecified = value;
            }
        }
        
        public string MaximumAgeQualifier {
            get {
                return this.maximumAgeQualifierField;
            }
            set {
                this.maximumAgeQualifierField = value;
            }
        }
    }
}
