namespace Surescripts.RFS {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RxHistoryDeniedType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RxChangeResponseDeniedType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RefillResponseDeniedType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NewRxResponseDeniedType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeniedTransferredTypeForTxRx))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeniedTransferredType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeniedTransferredResponseType))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://script.services.pmbc.com")]
    public partial class DeniedAbstractType {
        private ReasonCode[] reasonCodeField;

        private string referenceNumberField;

        private string denialReasonField;

        private MandatoryPharmacy pharmacyField;

        [System.Xml.Serialization.XmlElementAttribute("ReasonCode")]
        public ReasonCode[] ReasonCode {
            get {
                return this.reasonCodeField;
            }
            set {
                this.reasonCodeField = value;
            }
        }

        public string ReferenceNumber {
            get {
                return this.referenceNumberField;
            }
            set {
                this.referenceNumberField = value;
            }
        }

        public string DenialReason {
            get {
                return this.denialReasonField;
            }
            set {
                this.denialReasonField = value;
            }
        }

        public MandatoryPharmacy Pharmacy {
            get {
                return this.pharmacyField;
            }
            set {
                this.pharmacyField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupervisorType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupervisorOptionalType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupervisorMandatoryAddressType))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public partial class SupervisorTypeAbstract {
        private object itemField;

        [System.Xml.Serialization.XmlElementAttribute("NonVeterinarian", typeof(SupervisorOptional))]
        [System.Xml.Serialization.XmlElementAttribute("Veterinarian", typeof(VetSupervisorMirrorSupervisorOptional))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://script.services.pmbc.com")]
    public partial class RxTransferResponslanleRiationTransferred {
        private TransferDispensedMedication[] medicationDispensedField;

        private TransferResponslanleRiation medicationPrescribedField;

        private BooleanCode prescriptionPreviouslyFilledField;

        private Attachment[] attachmentField;

        [System.Xml.Serialization.XmlElementAttribute("MedicationDispensed")]
        public TransferDispensedMedication[] MedicationDispensed {
            get {
                return this.medicationDispensedField;
            }
            set {
                this.medicationDispensedField = value;
            }
        }

        public TransferResponslanleRiation MedicationPrescribed {
            get {
                return this.medicationPrescribedField;
            }
            set {
                this.medicationPrescribedField = value;
            }
        }

        public BooleanCode PrescriptionPreviouslyFilled {
            get {
                return this.prescriptionPreviouslyFilledField;
            }
            set {
                this.prescriptionPreviouslyFilledField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Attachment")]
        public Attachment[] Attachment {
            get {
                return this.attachmentField;
            }
            set {
                this.attachmentField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public partial class Attachment {
        private string attachmentSourceField;

        private byte[] attachmentDataField;

        private string[] cDAField;

        private CCRVersion cCRField;

        private MIMETypeCode mIMETypeField;

        public string AttachmentSource {
            get {
                return this.attachmentSourceField;
            }
            set {
                this.attachmentSourceField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] AttachmentData {
            get {
                return this.attachmentDataField;
            }
            set {
                this.attachmentDataField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("TemplateID", IsNullable=false)]
        public string[] CDA {
            get {
                return this.cDAField;
            }
            set {
                this.cDAField = value;
            }
        }

        public CCRVersion CCR {
            get {
                return this.cCRField;
            }
            set {
                this.cCRField = value;
            }
        }

        public MIMETypeCode MIMEType {
            get {
                return this.mIMETypeField;
            }
            set {
                this.mIMETypeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public partial class TransferMedication {
        private string drugDescriptionField;

        private DrugCoded drugCodedField;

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

        private DrugUseEvaluation drugUseEvaluationField;

        private DrugCoverageStatusCode drugCoverageStatusCodeField;

        private bool drugCoverageStatusCodeFieldSpecified;

        private PriorAuthorizationStatusCode priorAuthorizationStatusField;

        private bool priorAuthorizationStatusFieldSpecified;

        private OtherCompoundInformationType otherCompoundInformationField;

        private Sig sigField;

        private CompoundIngredientLotNotUsed compoundField;

        private DateType soldDateField;

        private string pharmacyRequestedRefillsField;

        private DoNotFillCode doNotFillField;

        private bool doNotFillFieldSpecified;

        private System.DateTime neededNoLaterThanDateField;

        private bool neededNoLaterThanDateFieldSpecified;

        private TimeZone timeZoneField;

        private string neededNoLaterThanReasonField;

        private string refillsRemainingField;

        private string historyPrescriberOrderNumberField;

        private OrderCaptureMethodCode orderCaptureMethodField;

        private bool orderCaptureMethodFieldSpecified;

        private Pharmacy pharmacyField;

        private PrescriberGeneralChoice prescriberField;

        private HistorySource historySourceField;

        private ReasonForSubstitutionCodeUsed reasonForSubstitutionCodeUsedField;

        private bool reasonForSubstitutionCodeUsedFieldSpecified;

        private SplitScriptIndicator splitScriptField;

        private bool splitScriptFieldSpecified;

        private string manufacturerNameField;

        private LotNumber lotNumberField;

        private DateType dateOfPreviousRefillField;

        private DateType originalFillDateField;

        private BooleanCode prescriptionPreviouslyFilledField;

        private bool prescriptionPreviouslyFilledFieldSpecified;

        public string DrugDescription {
            get {
                return this.drugDescriptionField;
            }
            set {
                this.drugDescriptionField = value;
            }
        }

        public DrugCoded DrugCoded {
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

        [System.Xml.Serialization.XmlIgnoreAttribute()]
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

        [System.Xml.Serialization.XmlElementAttribute("Diagnosis")]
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

        public DrugUseEvaluation DrugUseEvaluation {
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

        [System.Xml.Serialization.XmlIgnoreAttribute()]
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

        [System.Xml.Serialization.XmlIgnoreAttribute()]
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

        public CompoundIngredientLotNotUsed Compound {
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

        [System.Xml.Serialization.XmlIgnoreAttribute()]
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

        [System.Xml.Serialization.XmlIgnoreAttribute()]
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

        public string HistoryPrescriberOrderNumber {
            get {
                return this.historyPrescriberOrderNumberField;
            }
            set {
                this.historyPrescriberOrderNumberField = value;
            }
        }

        public OrderCaptureMethodCode OrderCaptureMethod {
            get {
                return this.orderCaptureMethodField;
            }
            set {
                this.orderCaptureMethodField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OrderCaptureMethodSpecified {
            get {
                return this.orderCaptureMethodFieldSpecified;
            }
            set {
                this.orderCaptureMethodFieldSpecified = value;
            }
        }

        public Pharmacy Pharmacy {
            get {
                return this.pharmacyField;
            }
            set {
                this.pharmacyField = value;
            }
        }

        public PrescriberGeneralChoice Prescriber {
            get {
                return this.prescriberField;
            }
            set {
                this.prescriberField = value;
            }
        }

        public HistorySource HistorySource {
            get {
                return this.historySourceField;
            }
            set {
                this.historySourceField = value;
            }
        }

        public ReasonForSubstitutionCodeUsed ReasonForSubstitutionCodeUsed {
            get {
                return this.reasonForSubstitutionCodeUsedField;
            }
            set {
                this.reasonForSubstitutionCodeUsedField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReasonForSubstitutionCodeUsedSpecified {
            get {
                return this.reasonForSubstitutionCodeUsedFieldSpecified;
            }
            set {
                this.reasonForSubstitutionCodeUsedFieldSpecified = value;
            }
        }

        public SplitScriptIndicator SplitScript {
            get {
                return this.splitScriptField;
            }
            set {
                this.splitScriptField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SplitScriptSpecified {
            get {
                return this.splitScriptFieldSpecified;
            }
            set {
                this.splitScriptFieldSpecified = value;
            }
        }

        public string ManufacturerName {
            get {
                return this.manufacturerNameField;
            }
            set {
                this.manufacturerNameField = value;
            }
        }

        public LotNumber LotNumber {
            get {
                return this.lotNumberField;
            }
            set {
                this.lotNumberField = value;
            }
        }

        public DateType DateOfPreviousRefill {
            get {
                return this.dateOfPreviousRefillField;
            }
            set {
                this.dateOfPreviousRefillField = value;
            }
        }

        public DateType OriginalFillDate {
            get {
                return this.originalFillDateField;
            }
            set {
                this.originalFillDateField = value;
            }
        }

        public BooleanCode PrescriptionPreviouslyFilled {
            get {
                return this.prescriptionPreviouslyFilledField;
            }
            set {
                this.prescriptionPreviouslyFilledField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrescriptionPreviouslyFilledSpecified {
            get {
                return this.prescriptionPreviouslyFilledFieldSpecified;
            }
            set {
                this.prescriptionPreviouslyFilledFieldSpecified = value;
            }
        }
    }
}
