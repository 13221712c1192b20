namespace Surescripts.RFS {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://specialized.services.pmbc.com")]
    public class CFRxOrderCompletion {
        
        private string returnReceiptField;
        
        private MandatoryPharmacy mandatoryPharmacyField;
        
        private Pharmacist pharmacistField;
        
        private Facility faciltyField;
        
        private CFRxOrderTypeMandatoryLot rxOrderField;
        
        private CFOrder cFOrderField;
        
        private CFShipping shippingField;
        
        private CFShipToEntity shipToEntityField;
        
        private Patient patientField;
        
        private CFMedicationLotOptional medicationField;
        
        private SupervisorOptionalType supervisingPrescriberField;
        
        private PrescriberGeneralChoice prescriberField;
        
        private BaseBenefitsCoordination benefitsCoordinationField;
        
        public string ReturnReceipt {
            get {
                return this.returnReceiptField;
            }
            set {
                this.returnReceiptField = value;
            }
        }
        
        public MandatoryPharmacy MandatoryPharmacy {
            get {
                return this.mandatoryPharmacyField;
            }
            set {
                this.mandatoryPharmacyField = value;
            }
        }
        
        public Pharmacist Pharmacist {
            get {
                return this.pharmacistField;
            }
            set {
                this.pharmacistField = value;
            }
        }
        
        public Facility Facilty {
            get {
                return this.faciltyField;
            }
            set {
                this.faciltyField = value;
            }
        }
        
        public CFRxOrderTypeMandatoryLot RxOrder {
            get {
                return this.rxOrderField;
            }
            set {
                this.rxOrderField = value;
            }
        }
        
        public CFOrder CFOrder {
            get {
                return this.cFOrderField;
            }
            set {
                this.cFOrderField = value;
            }
        }
        
        public CFShipping Shipping {
            get {
                return this.shippingField;
            }
            set {
                this.shippingField = value;
            }
        }
        
        public CFShipToEntity ShipToEntity {
            get {
                return this.shipToEntityField;
            }
            set {
                this.shipToEntityField = value;
            }
        }
        
        public Patient Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
            }
        }
        
        public CFMedicationLotOptional Medication {
            get {
                return this.medicationField;
            }
            set {
                this.medicationField = value;
            }
        }
        
        public SupervisorOptionalType SupervisingPrescriber {
            get {
                return this.supervisingPrescriberField;
            }
            set {
                this.supervisingPrescriberField = value;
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
        
        public BaseBenefitsCoordination BenefitsCoordination {
            get {
                return this.benefitsCoordinationField;
            }
            set {
                this.benefitsCoordinationField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CFRxOrderTypeMandatoryLot))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://specialized.services.pmbc.com")]
    public class CFRxOrderType {
        
        private string fillNumberField;
        
        private string rxBarCodeField;
        
        private BooleanCode childResistantPackageField;
        
        private CFGenericSubstitutedForBrand cFGenericSubstitutedForBrandField;
        
        private CFRxEntryTechnician technicianField;
        
        private string rxRefillMessageField;
        
        private CFDrugImprint cFDrugImprintField;
        
        private CFMonograph cFMonographField;
        
        private CFWarningLabel cFWarningLabelField;
        
        private CFCounsel counselField;
        
        private string ingredientCostField;
        
        private string prescriptionSellPriceField;
        
        private string totalAmountBrandPenaltyField;
        
        private string patientPayAmountField;
        
        private string calculatedPrescriptionSellingPriceField;
        
        private string discountAmountField;
        
        private string shippingAmountField;
        
        private string authorizationNumberField;
        
        public string FillNumber {
            get {
                return this.fillNumberField;
            }
            set {
                this.fillNumberField = value;
            }
        }
        
        public string RxBarCode {
            get {
                return this.rxBarCodeField;
            }
            set {
                this.rxBarCodeField = value;
            }
        }
        
        public BooleanCode ChildResistantPackage {
            get {
                return this.childResistantPackageField;
            }
            set {
                this.childResistantPackageField = value;
            }
        }
        
        public CFGenericSubstitutedForBrand CFGenericSubstitutedForBrand {
            get {
                return this.cFGenericSubstitutedForBrandField;
            }
            set {
                this.cFGenericSubstitutedForBrandField = value;
            }
        }
        
        public CFRxEntryTechnician Technician {
            get {
                return this.technicianField;
            }
            set {
                this.technicianField = value;
            }
        }
        
        public string RxRefillMessage {
            get {
                return this.rxRefillMessageField;
            }
            set {
                this.rxRefillMessageField = value;
            }
        }
        
        public CFDrugImprint CFDrugImprint {
            get {
                return this.cFDrugImprintField;
            }
            set {
                this.cFDrugImprintField = value;
            }
        }
        
        public CFMonograph CFMonograph {
            get {
                return this.cFMonographField;
            }
            set {
                this.cFMonographField = value;
            }
        }
        
        public CFWarningLabel CFWarningLabel {
            get {
                return this.cFWarningLabelField;
            }
            set {
                this.cFWarningLabelField = value;
            }
        }
        
        public CFCounsel Counsel {
            get {
                return this.counselField;
            }
            set {
                this.counselField = value;
            }
        }
        
        public string IngredientCost {
            get {
                return this.ingredientCostField;
            }
            set {
                this.ingredientCostField = value;
            }
        }
        
        public string PrescriptionSellPrice {
            get {
                return this.prescriptionSellPriceField;
            }
            set {
                this.prescriptionSellPriceField = value;
            }
        }
        
        public string TotalAmountBrandPenalty {
            get {
                return this.totalAmountBrandPenaltyField;
            }
            set {
                this.totalAmountBrandPenaltyField = value;
            }
        }
        
        public string PatientPayAmount {
            get {
                return this.patientPayAmountField;
            }
            set {
                this.patientPayAmountField = value;
            }
        }
        
        public string CalculatedPrescriptionSellingPrice {
            get {
                return this.calculatedPrescriptionSellingPriceField;
            }
            set {
                this.calculatedPrescriptionSellingPriceField = value;
            }
        }
        
        public string DiscountAmount {
            get {
                return this.discountAmountField;
            }
            set {
                this.discountAmountField = value;
            }
        }
        
        public string ShippingAmount {
            get {
                return this.shippingAmountField;
            }
            set {
                this.shippingAmountField = value;
            }
        }
        
        public string AuthorizationNumber {
            get {
                return this.authorizationNumberField;
            }
            set {
                this.authorizationNumberField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://specialized.services.pmbc.com")]
    public class CFDrugImprint {
        
        private string descriptionField;
        
        private string markingsField;
        
        private string drugShapeField;
        
        private string flavorField;
        
        private string imprint1Field;
        
        private string imprint2Field;
        
        private string colorField;
        
        private string coatingField;
        
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public string Markings {
            get {
                return this.markingsField;
            }
            set {
                this.markingsField = value;
            }
        }
        
        public string DrugShape {
            get {
                return this.drugShapeField;
            }
            set {
                this.drugShapeField = value;
            }
        }
        
        public string Flavor {
            get {
                return this.flavorField;
            }
            set {
                this.flavorField = value;
            }
        }
        
        public string Imprint1 {
            get {
                return this.imprint1Field;
            }
            set {
                this.imprint1Field = value;
            }
        }
        
        public string Imprint2 {
            get {
                return this.imprint2Field;
            }
            set {
                this.imprint2Field = value;
            }
        }
        
        public string Color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
            }
        }
        
        public string Coating {
            get {
                return this.coatingField;
            }
            set {
                this.coatingField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public class CFWarningLabel {
        
        private string labelPriorityField;
        
        private string graphicCodeField;
        
        private string labelCodeField;
        
        private string labelTextField;
        
        public string LabelPriority {
            get {
                return this.labelPriorityField;
            }
            set {
                this.labelPriorityField = value;
            }
        }
        
        public string GraphicCode {
            get {
                return this.graphicCodeField;
            }
            set {
                this.graphicCodeField = value;
            }
        }
        
        public string LabelCode {
            get {
                return this.labelCodeField;
            }
            set {
                this.labelCodeField = value;
            }
        }
        
        public string LabelText {
            get {
                return this.labelTextField;
            }
            set {
                this.labelTextField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://specialized.services.pmbc.com")]
    public class CFOrder {
        
        private string cFOrderIDField;
        
        private string priorityField;
        
        private BooleanCode mailOrderField;
        
        private bool mailOrderFieldSpecified;
        
        public string CFOrderID {
            get {
                return this.cFOrderIDField;
            }
            set {
                this.cFOrderIDField = value;
            }
        }
        
        public string Priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        public BooleanCode MailOrder {
            get {
                return this.mailOrderField;
            }
            set {
                this.mailOrderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MailOrderSpecified {
            get {
                return this.mailOrderFieldSpecified;
            }
            set {
                this.mailOrderFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://specialized.services.pmbc.com")]
    public class CFRxOrderCancel {
        
        private string returnReceiptField;
        
        private MandatoryPharmacy mandatoryPharmacyField;
        
        private CFRxOrderCancelResponseType cFResponseField;
        
        private Pharmacist pharmacistField;
        
        private Facility faciltyField;
        
        private CFPatientType patientField;
        
        private CFOrder cFOrderField;
        
        private CFShipToEntity shipToEntityField;
        
        private CFRxOrderType[] cFRxLabelField;
        
        private CFMedicationLotNotUsedInCompoundIngredient medicationField;
        
        private SupervisorOptionalType supervisingPrescriberField;
        
        private PrescriberGeneralChoice prescriberField;
        
        private CFShipping shippingInstructionsField;
        
        private BaseBenefitsCoordination benefitsCoordinationField;
        
        public string ReturnReceipt {
            get {
                return this.returnReceiptField;
            }
            set {
                this.returnReceiptField = value;
            }
        }
        
        public MandatoryPharmacy MandatoryPharmacy {
            get {
                return this.mandatoryPharmacyField;
            }
            set {
                this.mandatoryPharmacyField = value;
            }
        }
        
        public CFRxOrderCancelResponseType CFResponse {
            get {
                return this.cFResponseField;
            }
            set {
                this.cFResponseField = value;
            }
        }
        
        public Pharmacist Pharmacist {
            get {
                return this.pharmacistField;
            }
            set {
                this.pharmacistField = value;
            }
        }
        
        public Facility Facilty {
            get {
                return this.faciltyField;
            }
            set {
                this.faciltyField = value;
            }
        }
        
        public CFPatientType Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
            }
        }
        
        public CFOrder CFOrder {
            get {
                return this.cFOrderField;
            }
            set {
                this.cFOrderField = value;
            }
        }
        
        public CFShipToEntity ShipToEntity {
            get {
                return this.shipToEntityField;
            }
            set {
                this.shipToEntityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CFRxLabel")]
        public CFRxOrderType[] CFRxLabel {
            get {
                return this.cFRxLabelField;
            }
            set {
                this.cFRxLabelField = value;
            }
        }
        
        public CFMedicationLotNotUsedInCompoundIngredient Medication {
            get {
                return this.medicationField;
            }
            set {
                this.medicationField = value;
            }
        }
        
        public SupervisorOptionalType SupervisingPrescriber {
            get {
                return this.supervisingPrescriberField;
            }
            set {
                this.supervisingPrescriberField = value;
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
        
        public CFShipping ShippingInstructions {
            get {
                return this.shippingInstructionsField;
            }
            set {
                this.shippingInstructionsField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://specialized.services.pmbc.com")]
    public class CFInventoryItem {
        
        private string drugDescriptionField;
        
        private CFDrugCoded drugCodedField;
        
        private BooleanCode unitOfUseField;
        
        private Quantity quantityField;
        
        public string DrugDescription {
            get {
                return this.drugDescriptionField;
            }
            set {
                this.drugDescriptionField = value;
            }
        }
        
        public CFDrugCoded DrugCoded {
            get {
                return this.drugCodedField;
            }
            set {
                this.drugCodedField = value;
            }
        }
        
        public BooleanCode UnitOfUse {
            get {
                return this.unitOfUseField;
            }
            set {
                this.unitOfUseField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://specialized.services.pmbc.com")]
    public class CFInventoryList {
        
        private string[] returnReceiptField;
        
        private DateType effectiveDateField;
        
        private CFInventoryItem[] cFInvListField;
        
        [System.Xml.Serialization.XmlElementAttribute("ReturnReceipt")]
        public string[] ReturnReceipt {
            get {
                return this.returnReceiptField;
            }
            set {
                this.returnReceiptField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute("CFInvList")]
        public CFInventoryItem[] CFInvList {
            get {
                return this.cFInvListField;
            }
            set {
                this.cFInvListField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://specialized.services.pmbc.com")]
    public class CFRxOrderRequest {
        
        private string returnReceiptField;
        
        private MandatoryPharmacy mandatoryPharmacyField;
        
        private Pharmacist pharmacistField;
        
        private Facility faciltyField;
        
        private CFPatientType patientField;
        
        private PrescriberGeneralChoice prescriberField;
        
        private SupervisorOptionalType supervisingPrescriberField;
        
        private CFOrder cFOrderField;
        
        private CFShipping shippingInstructionsField;
        
        private CFShipToEntity shipToEntityField;
        
        private CFMedicationLotNotUsedInCompoundIngredient medicationField;
        
        private CFRxOrderType[] cFRxLabelField;
        
        private BaseBenefitsCoordination benefitsCoordinationField;
        
        public string ReturnReceipt {
            get {
                return this.returnReceiptField;
            }
            set {
                this.returnReceiptField = value;
            }
        }
        
        public MandatoryPharmacy MandatoryPharmacy {
            get {
                return this.mandatoryPharmacyField;
            }
            set {
                this.mandatoryPharmacyField = value;
            }
        }
        
        public Pharmacist Pharmacist {
            get {
                return this.pharmacistField;
            }
            set {
                this.pharmacistField = value;
            }
        }
        
        public Facility Facilty {
            get {
                return this.faciltyField;
            }
            set {
                this.faciltyField = value;
            }
        }
        
        public CFPatientType Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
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
        
        public SupervisorOptionalType SupervisingPrescriber {
            get {
                return this.supervisingPrescriberField;
            }
            set {
                this.supervisingPrescriberField = value;
            }
        }
        
        public CFOrder CFOrder {
            get {
                return this.cFOrderField;
            }
            set {
                this.cFOrderField = value;
            }
        }
        
        public CFShipping ShippingInstructions {
            get {
                return this.shippingInstructionsField;
            }
            set {
                this.shippingInstructionsField = value;
            }
        }
        
        public CFShipToEntity ShipToEntity {
            get {
                return this.shipToEntityField;
            }
            set {
                this.shipToEntityField = value;
            }
        }
        
        public CFMedicationLotNotUsedInCompoundIngredient Medication {
            get {
                return this.medicationField;
            }
            set {
                this.medicationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CFRxLabel")]
        public CFRxOrderType[] CFRxLabel {
            get {
                return this.cFRxLabelField;
            }
            set {
                this.cFRxLabelField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://specialized.services.pmbc.com")]
    public class CFManifestDetail {
        
        private string cFOrderIDField;
        
        private string totalNumberOfVialsField;
        
        private string totalNumberOfPackagesField;
        
        private CFPatientType patientField;
        
        private string rxReferenceNumberField;
        
        private string fillNumberField;
        
        private string rxBarCodeField;
        
        private string drugDescriptionField;
        
        private CFDrugCoded drugCodedField;
        
        private string manufacturerNameField;
        
        private Quantity quantityField;
        
        public string CFOrderID {
            get {
                return this.cFOrderIDField;
            }
            set {
                this.cFOrderIDField = value;
            }
        }
        
        public string TotalNumberOfVials {
            get {
                return this.totalNumberOfVialsField;
            }
            set {
                this.totalNumberOfVialsField = value;
            }
        }
        
        public string TotalNumberOfPackages {
            get {
                return this.totalNumberOfPackagesField;
            }
            set {
                this.totalNumberOfPackagesField = value;
            }
        }
        
        public CFPatientType Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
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
        
        public string FillNumber {
            get {
                return this.fillNumberField;
            }
            set {
                this.fillNumberField = value;
            }
        }
        
        public string RxBarCode {
            get {
                return this.rxBarCodeField;
            }
            set {
                this.rxBarCodeField = value;
            }
        }
        
        public string DrugDescription {
            get {
                return this.drugDescriptionField;
            }
            set {
                this.drugDescriptionField = value;
            }
        }
        
        public CFDrugCoded DrugCoded {
            get {
                return this.drugCodedField;
            }
            set {
                this.drugCodedField = value;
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
        
        public Quantity Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://specialized.services.pmbc.com")]
    public class CFManifest {
        
        private string returnReceiptField;
        
        private CFTote cFToteField;
        
        private CFManifestDetail cFManifestDetailField;
        
        private MandatoryPharmacy mandatoryPharmacyField;
        
        private Pharmacist pharmacistField;
        
        public string ReturnReceipt {
            get {
                return this.returnReceiptField;
            }
            set {
                this.returnReceiptField = value;
            }
        }
        
        public CFTote CFTote {
            get {
                return this.cFToteField;
            }
            set {
                this.cFToteField = value;
            }
        }
        
        public CFManifestDetail CFManifestDetail {
            get {
                return this.cFManifestDetailField;
            }
            set {
                this.cFManifestDetailField = value;
            }
        }
        
        public MandatoryPharmacy MandatoryPharmacy {
            get {
                return this.mandatoryPharmacyField;
            }
            set {
                this.mandatoryPharmacyField = value;
            }
        }
        
        public Pharmacist Pharmacist {
            get {
                return this.pharmacistField;
            }
            set {
                this.pharmacistField = value;
            }
        }
    }
}
