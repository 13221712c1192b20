namespace Surescripts.RFS {
    using System.Xml.Serialization;


    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PAResponseAbstract))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PAResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PAInitiationResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PAAppealResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PARequestAbstract))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PARequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PAInitiationRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PACancelRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PAAppealRequest))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://script.services.pmbc.com")]
    public abstract class PACommon {
        private string requestReferenceNumberField;
        private string pAReferenceIDField;
        private BenefitsCoordinationRestricted[] benefitsCoordinationField;
        private PatientMandatoryAddressType patientField;
        private MandatoryPharmacy pharmacyField;
        private MandatoryPrescriberChoice prescriberField;
        private PAPrescribedMedication medicationPrescribedField;
        private Facility facilityField;
        private SupervisorOptionalType supervisorField;
        private Provider providerField;
        public string RequestReferenceNumber {
            get {
                return this.requestReferenceNumberField;
            }
            set {
                this.requestReferenceNumberField = value;
            }
        }
        public string PAReferenceID {
            get {
                return this.pAReferenceIDField;
            }
            set {
                this.pAReferenceIDField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute("BenefitsCoordination")]
        public BenefitsCoordinationRestricted[] BenefitsCoordination {
            get {
                return this.benefitsCoordinationField;
            }
            set {
                this.benefitsCoordinationField = value;
            }
        }
        public PatientMandatoryAddressType Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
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
        public MandatoryPrescriberChoice Prescriber {
            get {
                return this.prescriberField;
            }
            set {
                this.prescriberField = value;
            }
        }
        public PAPrescribedMedication MedicationPrescribed {
            get {
                return this.medicationPrescribedField;
            }
            set {
                this.medicationPrescribedField = value;
            }
        }
        public Facility Facility {
            get {
                return this.facilityField;
            }
            set {
                this.facilityField = value;
            }
        }
        public SupervisorOptionalType Supervisor {
            get {
                return this.supervisorField;
            }
            set {
                this.supervisorField = value;
            }
        }
        public Provider Provider {
            get {
                return this.providerField;
            }
            set {
                this.providerField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://script.services.pmbc.com")]
    public class NewRxRequest {
        private MessageFunctionCode messageRequestCodeField;
        private bool messageRequestCodeFieldSpecified;
        private string returnReceiptField;
        private string requestReferenceNumberField;
        private string followUpRequestField;
        private ChangeOfPrescriptionStatusCode changeOfPrescriptionStatusFlagField;
        private bool changeOfPrescriptionStatusFlagFieldSpecified;
        private BaseBenefitsCoordination benefitsCoordinationField;
        private DiagnosisGeneral diagnosisGeneralField;
        private Facility facilityField;
        private FillStatus fillStatusField;
        private PatientType patientField;
        private MandatoryAddressPharmacy pharmacyField;
        private MandatoryPrescriberChoice prescriberField;
        private DrugAdministrationRequest drugAdministrationRequestField;
        private Observation observationField;
        private Medication medicationDispensedField;
        private Medication medicationPrescribedField;
        private NewRxRequestMedication medicationRequestedField;
        private SupervisorOptionalType supervisorField;
        private DateRange requestedDatesField;
        private bool prohibitRefillRequestField;
        private bool prohibitRefillRequestFieldSpecified;
        private string changeReasonTextField;
        private string noteField;
        public MessageFunctionCode MessageRequestCode {
            get {
                return this.messageRequestCodeField;
            }
            set {
                this.messageRequestCodeField = value;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MessageRequestCodeSpecified {
            get {
                return this.messageRequestCodeFieldSpecified;
            }
            set {
                this.messageRequestCodeFieldSpecified = value;
            }
        }
        public string ReturnReceipt {
            get {
                return this.returnReceiptField;
            }
            set {
                this.returnReceiptField = value;
            }
        }
        public string RequestReferenceNumber {
            get {
                return this.requestReferenceNumberField;
            }
            set {
                this.requestReferenceNumberField = value;
            }
        }
        public string FollowUpRequest {
            get {
                return this.followUpRequestField;
            }
            set {
                this.followUpRequestField = value;
            }
        }
        public ChangeOfPrescriptionStatusCode ChangeOfPrescriptionStatusFlag {
            get {
                return this.changeOfPrescriptionStatusFlagField;
            }
            set {
                this.changeOfPrescriptionStatusFlagField = value;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChangeOfPrescriptionStatusFlagSpecified {
            get {
                return this.changeOfPrescriptionStatusFlagFieldSpecified;
            }
            set {
                this.changeOfPrescriptionStatusFlagFieldSpecified = value;
            }
        }
        public BaseBenefitsCoordination BenefitsCoordination {
            get {
                return this.benefitsCoordinationField;
            }
            set {
                this.benefitsCoordinationField = value;
            }
        }
        public DiagnosisGeneral DiagnosisGeneral {
            get {
                return this.diagnosisGeneralField;
            }
            set {
                this.diagnosisGeneralField = value;
            }
        }
        public Facility Facility {
            get {
                return this.facilityField;
            }
            set {
                this.facilityField = value;
            }
        }
        public FillStatus FillStatus {
            get {
                return this.fillStatusField;
            }
            set {
                this.fillStatusField = value;
            }
        }
        public PatientType Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
            }
        }
        public MandatoryAddressPharmacy Pharmacy {
            get {
                return this.pharmacyField;
            }
            set {
                this.pharmacyField = value;
            }
        }
        public MandatoryPrescriberChoice Prescriber {
            get {
                return this.prescriberField;
            }
            set {
                this.prescriberField = value;
            }
        }
        public DrugAdministrationRequest DrugAdministrationRequest {
            get {
                return this.drugAdministrationRequestField;
            }
            set {
                this.drugAdministrationRequestField = value;
            }
        }
        public Observation Observation {
            get {
                return this.observationField;
            }
            set {
                this.observationField = value;
            }
        }
        public Medication MedicationDispensed {
            get {
                return this.medicationDispensedField;
            }
            set {
                this.medicationDispensedField = value;
            }
        }
        public Medication MedicationPrescribed {
            get {
                return this.medicationPrescribedField;
            }
            set {
                this.medicationPrescribedField = value;
            }
        }
        public NewRxRequestMedication MedicationRequested {
            get {
                return this.medicationRequestedField;
            }
            set {
                this.medicationRequestedField = value;
            }
        }
        public SupervisorOptionalType Supervisor {
            get {
                return this.supervisorField;
            }
            set {
                this.supervisorField = value;
            }
        }
        public DateRange RequestedDates {
            get {
                return this.requestedDatesField;
            }
            set {
                this.requestedDatesField = value;
            }
        }
        public bool ProhibitRefillRequest {
            get {
                return this.prohibitRefillRequestField;
            }
            set {
                this.prohibitRefillRequestField = value;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProhibitRefillRequestSpecified {
            get {
                return this.prohibitRefillRequestFieldSpecified;
            }
            set {
                this.prohibitRefillRequestFieldSpecified = value;
            }
        }
        public string ChangeReasonText {
            get {
                return this.changeReasonTextField;
            }
            set {
                this.changeReasonTextField = value;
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public class NewRxRequestMedication {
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
        private OptionalPharmacy pharmacyField;
        private HistoryPrescriberChoice prescriberField;
        private HistorySource historySourceField;
        private ReasonForSubstitutionCodeUsed reasonForSubstitutionCodeUsedField;
        private bool reasonForSubstitutionCodeUsedFieldSpecified;
        private SplitScriptIndicator splitScriptField;
        private bool splitScriptFieldSpecified;
        private string manufacturerNameField;
        private LotNumber lotNumberField;
        private RxFillIndicatorType rxFillIndicatorField;
        private bool rxFillIndicatorFieldSpecified;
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

        public string PriorAuthorization
        {
            get { return this.priorAuthorizationField; }
            set { this.priorAuthorizationField = value; }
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
        public OptionalPharmacy Pharmacy {
            get {
                return this.pharmacyField;
            }
            set {
                this.pharmacyField = value;
            }
        }
        public HistoryPrescriberChoice Prescriber {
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
        public RxFillIndicatorType RxFillIndicator {
            get {
                return this.rxFillIndicatorField;
            }
            set {
                this.rxFillIndicatorField = value;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RxFillIndicatorSpecified {
            get {
                return this.rxFillIndicatorFieldSpecified;
            }
            set {
                this.rxFillIndicatorFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://script.services.pmbc.com")]
    public class NewRxResponseDenied {
        private string returnReceiptField;
        private string requestReferenceNumberField;
        private NewRxResponseDeniedType responseField;
        private Facility facilityField;
        private PatientType patientField;
        private MandatoryAddressPharmacy pharmacyField;
        private MandatoryPrescriberChoice prescriberField;
        private NewRxRequestMedication medicationRequestedField;
        private string noteField;
        public string ReturnReceipt {
            get {
                return this.returnReceiptField;
            }
            set {
                this.returnReceiptField = value;
            }
        }
        public string RequestReferenceNumber {
            get {
                return this.requestReferenceNumberField;
            }
            set {
                this.requestReferenceNumberField = value;
            }
        }
        public NewRxResponseDeniedType Response {
            get {
                return this.responseField;
            }
            set {
                this.responseField = value;
            }
        }
        public Facility Facility {
            get {
                return this.facilityField;
            }
            set {
                this.facilityField = value;
            }
        }
        public PatientType Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
            }
        }
        public MandatoryAddressPharmacy Pharmacy {
            get {
                return this.pharmacyField;
            }
            set {
                this.pharmacyField = value;
            }
        }
        public MandatoryPrescriberChoice Prescriber {
            get {
                return this.prescriberField;
            }
            set {
                this.prescriberField = value;
            }
        }
        public NewRxRequestMedication MedicationRequested {
            get {
                return this.medicationRequestedField;
            }
            set {
                this.medicationRequestedField = value;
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
    }
}
