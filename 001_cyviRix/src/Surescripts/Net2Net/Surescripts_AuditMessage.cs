using System;
using System.Xml.Serialization;
using System.Diagnostics;

namespace Surescripts.Net2Net
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class PrescriberTypeRefillRequest
    {

        private MandatoryProviderIDType identificationField;

        private string specialtyField;

        private string clinicNameField;

        private NameType nameField;

        private AddressType addressField;

        private NameType prescriberAgentField;

        private CommunicationType[] communicationNumbersField;

        public MandatoryProviderIDType Identification
        {
            get
            {
                return this.identificationField;
            }
            set
            {
                this.identificationField = value;
            }
        }

        public string Specialty
        {
            get
            {
                return this.specialtyField;
            }
            set
            {
                this.specialtyField = value;
            }
        }

        public string ClinicName
        {
            get
            {
                return this.clinicNameField;
            }
            set
            {
                this.clinicNameField = value;
            }
        }

        public NameType Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public AddressType Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        public NameType PrescriberAgent
        {
            get
            {
                return this.prescriberAgentField;
            }
            set
            {
                this.prescriberAgentField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Communication", IsNullable = false)]
        public CommunicationType[] CommunicationNumbers
        {
            get
            {
                return this.communicationNumbersField;
            }
            set
            {
                this.communicationNumbersField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class MandatoryAddressPharmacyType
    {

        private MandatoryProviderIDType identificationField;

        private string specialtyField;

        private NameType pharmacistField;

        private string storeNameField;

        private MandatoryAddressType addressField;

        private CommunicationType[] communicationNumbersField;

        public MandatoryProviderIDType Identification
        {
            get
            {
                return this.identificationField;
            }
            set
            {
                this.identificationField = value;
            }
        }

        public string Specialty
        {
            get
            {
                return this.specialtyField;
            }
            set
            {
                this.specialtyField = value;
            }
        }

        public NameType Pharmacist
        {
            get
            {
                return this.pharmacistField;
            }
            set
            {
                this.pharmacistField = value;
            }
        }

        public string StoreName
        {
            get
            {
                return this.storeNameField;
            }
            set
            {
                this.storeNameField = value;
            }
        }

        public MandatoryAddressType Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Communication", IsNullable = false)]
        public CommunicationType[] CommunicationNumbers
        {
            get
            {
                return this.communicationNumbersField;
            }
            set
            {
                this.communicationNumbersField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class MandatoryAddressType
    {

        private string addressLine1Field;

        private string addressLine2Field;

        private string cityField;

        private string stateField;

        private string zipCodeField;

        private string placeLocationQualifierField;

        public string AddressLine1
        {
            get
            {
                return this.addressLine1Field;
            }
            set
            {
                this.addressLine1Field = value;
            }
        }

        public string AddressLine2
        {
            get
            {
                return this.addressLine2Field;
            }
            set
            {
                this.addressLine2Field = value;
            }
        }

        public string City
        {
            get
            {
                return this.cityField;
            }
            set
            {
                this.cityField = value;
            }
        }

        public string State
        {
            get
            {
                return this.stateField;
            }
            set
            {
                this.stateField = value;
            }
        }

        public string ZipCode
        {
            get
            {
                return this.zipCodeField;
            }
            set
            {
                this.zipCodeField = value;
            }
        }

        public string PlaceLocationQualifier
        {
            get
            {
                return this.placeLocationQualifierField;
            }
            set
            {
                this.placeLocationQualifierField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class ShortRequestType
    {

        private string returnReceiptField;

        private string requestReferenceNumberField;

        public string ReturnReceipt
        {
            get
            {
                return this.returnReceiptField;
            }
            set
            {
                this.returnReceiptField = value;
            }
        }

        public string RequestReferenceNumber
        {
            get
            {
                return this.requestReferenceNumberField;
            }
            set
            {
                this.requestReferenceNumberField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class BenefitsCoordinationType
    {

        private PayerIDType payerIdentificationField;

        private string payerNameField;

        private string cardholderIDField;

        private OptionalNameType cardHolderNameField;

        private string groupIDField;

        public PayerIDType PayerIdentification
        {
            get
            {
                return this.payerIdentificationField;
            }
            set
            {
                this.payerIdentificationField = value;
            }
        }

        public string PayerName
        {
            get
            {
                return this.payerNameField;
            }
            set
            {
                this.payerNameField = value;
            }
        }

        public string CardholderID
        {
            get
            {
                return this.cardholderIDField;
            }
            set
            {
                this.cardholderIDField = value;
            }
        }

        public OptionalNameType CardHolderName
        {
            get
            {
                return this.cardHolderNameField;
            }
            set
            {
                this.cardHolderNameField = value;
            }
        }

        public string GroupID
        {
            get
            {
                return this.groupIDField;
            }
            set
            {
                this.groupIDField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class MeasurementType
    {

        private string dimensionField;

        private string valueField;

        private DateType observationDateField;

        private string measurementDataQualifierField;

        private string measurementSourceCodeField;

        private string measurementUnitCodeField;

        public string Dimension
        {
            get
            {
                return this.dimensionField;
            }
            set
            {
                this.dimensionField = value;
            }
        }

        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        public DateType ObservationDate
        {
            get
            {
                return this.observationDateField;
            }
            set
            {
                this.observationDateField = value;
            }
        }

        public string MeasurementDataQualifier
        {
            get
            {
                return this.measurementDataQualifierField;
            }
            set
            {
                this.measurementDataQualifierField = value;
            }
        }

        public string MeasurementSourceCode
        {
            get
            {
                return this.measurementSourceCodeField;
            }
            set
            {
                this.measurementSourceCodeField = value;
            }
        }

        public string MeasurementUnitCode
        {
            get
            {
                return this.measurementUnitCodeField;
            }
            set
            {
                this.measurementUnitCodeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class NewRxPrescribedMedicationType
    {

        private string drugDescriptionField;

        private DrugCodedType drugCodedField;

        private QuantityType quantityField;

        private string daysSupplyField;

        private string directionsField;

        private string noteField;

        private NewRxPrescribedMedicationTypeRefills refillsField;

        private string substitutionsField;

        private DateType writtenDateField;

        private DateType lastFillDateField;

        private DateType expirationDateField;

        private DateType effectiveDateField;

        private DateType periodEndField;

        private DateType deliveredOnDateField;

        private DateType dateValidatedField;

        private Diagnosis[] diagnosisField;

        private PriorAuthorizationType priorAuthorizationField;

        private DrugUseEvaluationType[] drugUseEvaluationField;

        private string[] drugCoverageStatusCodeField;

        private string priorAuthorizationStatusField;

        private string doNotFillField;

        private System.DateTime neededNoLaterThanField;

        private bool neededNoLaterThanFieldSpecified;

        private TimeZone timeZoneField;

        private string neededNoLaterThanReasonField;

        private SIGType[] structuredSIGField;

        public string DrugDescription
        {
            get
            {
                return this.drugDescriptionField;
            }
            set
            {
                this.drugDescriptionField = value;
            }
        }

        public DrugCodedType DrugCoded
        {
            get
            {
                return this.drugCodedField;
            }
            set
            {
                this.drugCodedField = value;
            }
        }

        public QuantityType Quantity
        {
            get
            {
                return this.quantityField;
            }
            set
            {
                this.quantityField = value;
            }
        }

        public string DaysSupply
        {
            get
            {
                return this.daysSupplyField;
            }
            set
            {
                this.daysSupplyField = value;
            }
        }

        public string Directions
        {
            get
            {
                return this.directionsField;
            }
            set
            {
                this.directionsField = value;
            }
        }

        public string Note
        {
            get
            {
                return this.noteField;
            }
            set
            {
                this.noteField = value;
            }
        }

        public NewRxPrescribedMedicationTypeRefills Refills
        {
            get
            {
                return this.refillsField;
            }
            set
            {
                this.refillsField = value;
            }
        }

        public string Substitutions
        {
            get
            {
                return this.substitutionsField;
            }
            set
            {
                this.substitutionsField = value;
            }
        }

        public DateType WrittenDate
        {
            get
            {
                return this.writtenDateField;
            }
            set
            {
                this.writtenDateField = value;
            }
        }

        public DateType LastFillDate
        {
            get
            {
                return this.lastFillDateField;
            }
            set
            {
                this.lastFillDateField = value;
            }
        }

        public DateType ExpirationDate
        {
            get
            {
                return this.expirationDateField;
            }
            set
            {
                this.expirationDateField = value;
            }
        }

        public DateType EffectiveDate
        {
            get
            {
                return this.effectiveDateField;
            }
            set
            {
                this.effectiveDateField = value;
            }
        }

        public DateType PeriodEnd
        {
            get
            {
                return this.periodEndField;
            }
            set
            {
                this.periodEndField = value;
            }
        }

        public DateType DeliveredOnDate
        {
            get
            {
                return this.deliveredOnDateField;
            }
            set
            {
                this.deliveredOnDateField = value;
            }
        }

        public DateType DateValidated
        {
            get
            {
                return this.dateValidatedField;
            }
            set
            {
                this.dateValidatedField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Diagnosis")]
        public Diagnosis[] Diagnosis
        {
            get
            {
                return this.diagnosisField;
            }
            set
            {
                this.diagnosisField = value;
            }
        }

        public PriorAuthorizationType PriorAuthorization
        {
            get
            {
                return this.priorAuthorizationField;
            }
            set
            {
                this.priorAuthorizationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DrugUseEvaluation")]
        public DrugUseEvaluationType[] DrugUseEvaluation
        {
            get
            {
                return this.drugUseEvaluationField;
            }
            set
            {
                this.drugUseEvaluationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DrugCoverageStatusCode")]
        public string[] DrugCoverageStatusCode
        {
            get
            {
                return this.drugCoverageStatusCodeField;
            }
            set
            {
                this.drugCoverageStatusCodeField = value;
            }
        }

        public string PriorAuthorizationStatus
        {
            get
            {
                return this.priorAuthorizationStatusField;
            }
            set
            {
                this.priorAuthorizationStatusField = value;
            }
        }

        public string DoNotFill
        {
            get
            {
                return this.doNotFillField;
            }
            set
            {
                this.doNotFillField = value;
            }
        }

        public System.DateTime NeededNoLaterThan
        {
            get
            {
                return this.neededNoLaterThanField;
            }
            set
            {
                this.neededNoLaterThanField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NeededNoLaterThanSpecified
        {
            get
            {
                return this.neededNoLaterThanFieldSpecified;
            }
            set
            {
                this.neededNoLaterThanFieldSpecified = value;
            }
        }

        public TimeZone TimeZone
        {
            get
            {
                return this.timeZoneField;
            }
            set
            {
                this.timeZoneField = value;
            }
        }

        public string NeededNoLaterThanReason
        {
            get
            {
                return this.neededNoLaterThanReasonField;
            }
            set
            {
                this.neededNoLaterThanReasonField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("StructuredSIG")]
        public SIGType[] StructuredSIG
        {
            get
            {
                return this.structuredSIGField;
            }
            set
            {
                this.structuredSIGField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.surescripts.com/messaging")]
    public class NewRxPrescribedMedicationTypeRefills
    {

        private string qualifierField;

        private string valueField;

        public string Qualifier
        {
            get
            {
                return this.qualifierField;
            }
            set
            {
                this.qualifierField = value;
            }
        }

        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class PatientType
    {

        private string patientRelationshipField;

        private PatientIDType identificationField;

        private MandatoryPatientNameType nameField;

        private string genderField;

        private DateType dateOfBirthField;

        private AddressType addressField;

        private CommunicationType[] communicationNumbersField;

        private PatientLocation patientLocationField;

        public string PatientRelationship
        {
            get
            {
                return this.patientRelationshipField;
            }
            set
            {
                this.patientRelationshipField = value;
            }
        }

        public PatientIDType Identification
        {
            get
            {
                return this.identificationField;
            }
            set
            {
                this.identificationField = value;
            }
        }

        public MandatoryPatientNameType Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string Gender
        {
            get
            {
                return this.genderField;
            }
            set
            {
                this.genderField = value;
            }
        }

        public DateType DateOfBirth
        {
            get
            {
                return this.dateOfBirthField;
            }
            set
            {
                this.dateOfBirthField = value;
            }
        }

        public AddressType Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Communication", IsNullable = false)]
        public CommunicationType[] CommunicationNumbers
        {
            get
            {
                return this.communicationNumbersField;
            }
            set
            {
                this.communicationNumbersField = value;
            }
        }

        public PatientLocation PatientLocation
        {
            get
            {
                return this.patientLocationField;
            }
            set
            {
                this.patientLocationField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class MandatoryFaciltyType
    {

        private MandatoryProviderIDType identificationField;

        private string facilityNameField;

        private AddressType addressField;

        private CommunicationType[] communicationNumbersField;

        public MandatoryProviderIDType Identification
        {
            get
            {
                return this.identificationField;
            }
            set
            {
                this.identificationField = value;
            }
        }

        public string FacilityName
        {
            get
            {
                return this.facilityNameField;
            }
            set
            {
                this.facilityNameField = value;
            }
        }

        public AddressType Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Communication", IsNullable = false)]
        public CommunicationType[] CommunicationNumbers
        {
            get
            {
                return this.communicationNumbersField;
            }
            set
            {
                this.communicationNumbersField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class MandatorySupervisorType
    {

        private MandatoryProviderIDType identificationField;

        private string specialtyField;

        private MandatoryNameType nameField;

        private string clinicNameField;

        private MandatoryAddressType addressField;

        private CommunicationType[] communicationNumbersField;

        public MandatoryProviderIDType Identification
        {
            get
            {
                return this.identificationField;
            }
            set
            {
                this.identificationField = value;
            }
        }

        public string Specialty
        {
            get
            {
                return this.specialtyField;
            }
            set
            {
                this.specialtyField = value;
            }
        }

        public MandatoryNameType Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string ClinicName
        {
            get
            {
                return this.clinicNameField;
            }
            set
            {
                this.clinicNameField = value;
            }
        }

        public MandatoryAddressType Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Communication", IsNullable = false)]
        public CommunicationType[] CommunicationNumbers
        {
            get
            {
                return this.communicationNumbersField;
            }
            set
            {
                this.communicationNumbersField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class MandatoryPrescriberType
    {

        private MandatoryProviderIDType identificationField;

        private string specialtyField;

        private string clinicNameField;

        private MandatoryNameType nameField;

        private MandatoryAddressType addressField;

        private NameType prescriberAgentField;

        private CommunicationType[] communicationNumbersField;

        public MandatoryProviderIDType Identification
        {
            get
            {
                return this.identificationField;
            }
            set
            {
                this.identificationField = value;
            }
        }

        public string Specialty
        {
            get
            {
                return this.specialtyField;
            }
            set
            {
                this.specialtyField = value;
            }
        }

        public string ClinicName
        {
            get
            {
                return this.clinicNameField;
            }
            set
            {
                this.clinicNameField = value;
            }
        }

        public MandatoryNameType Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public MandatoryAddressType Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        public NameType PrescriberAgent
        {
            get
            {
                return this.prescriberAgentField;
            }
            set
            {
                this.prescriberAgentField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Communication", IsNullable = false)]
        public CommunicationType[] CommunicationNumbers
        {
            get
            {
                return this.communicationNumbersField;
            }
            set
            {
                this.communicationNumbersField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class MandatoryPharmacyType
    {

        private MandatoryProviderIDType identificationField;

        private string specialtyField;

        private NameType pharmacistField;

        private string storeNameField;

        private AddressType addressField;

        private CommunicationType[] communicationNumbersField;

        public MandatoryProviderIDType Identification
        {
            get
            {
                return this.identificationField;
            }
            set
            {
                this.identificationField = value;
            }
        }

        public string Specialty
        {
            get
            {
                return this.specialtyField;
            }
            set
            {
                this.specialtyField = value;
            }
        }

        public NameType Pharmacist
        {
            get
            {
                return this.pharmacistField;
            }
            set
            {
                this.pharmacistField = value;
            }
        }

        public string StoreName
        {
            get
            {
                return this.storeNameField;
            }
            set
            {
                this.storeNameField = value;
            }
        }

        public AddressType Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Communication", IsNullable = false)]
        public CommunicationType[] CommunicationNumbers
        {
            get
            {
                return this.communicationNumbersField;
            }
            set
            {
                this.communicationNumbersField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class NewRxRequestType
    {

        private string changeRequestTypeField;

        private string returnReceiptField;

        private string requestReferenceNumberField;

        public string ChangeRequestType
        {
            get
            {
                return this.changeRequestTypeField;
            }
            set
            {
                this.changeRequestTypeField = value;
            }
        }

        public string ReturnReceipt
        {
            get
            {
                return this.returnReceiptField;
            }
            set
            {
                this.returnReceiptField = value;
            }
        }

        public string RequestReferenceNumber
        {
            get
            {
                return this.requestReferenceNumberField;
            }
            set
            {
                this.requestReferenceNumberField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    public class BodyType
    {

        private object itemField;

        [System.Xml.Serialization.XmlElementAttribute("CancelRx", typeof(CancelRx))]
        [System.Xml.Serialization.XmlElementAttribute("CancelRxResponse", typeof(CancelRxResponse))]
        [System.Xml.Serialization.XmlElementAttribute("Census", typeof(Census))]
        [System.Xml.Serialization.XmlElementAttribute("Error", typeof(Error))]
        [System.Xml.Serialization.XmlElementAttribute("GetMessage", typeof(GetMessage))]
        [System.Xml.Serialization.XmlElementAttribute("NewRx", typeof(NewRx))]
        [System.Xml.Serialization.XmlElementAttribute("PasswordChange", typeof(PasswordChange))]
        [System.Xml.Serialization.XmlElementAttribute("RefillRequest", typeof(RefillRequest))]
        [System.Xml.Serialization.XmlElementAttribute("RefillResponse", typeof(RefillResponse))]
        [System.Xml.Serialization.XmlElementAttribute("Resupply", typeof(Resupply))]
        [System.Xml.Serialization.XmlElementAttribute("RxChangeRequest", typeof(RxChangeRequest))]
        [System.Xml.Serialization.XmlElementAttribute("RxChangeResponse", typeof(RxChangeResponse))]
        [System.Xml.Serialization.XmlElementAttribute("RxFill", typeof(RxFill))]
        [System.Xml.Serialization.XmlElementAttribute("RxHistoryRequest", typeof(RxHistoryRequest))]
        [System.Xml.Serialization.XmlElementAttribute("RxHistoryResponse", typeof(RxHistoryResponse))]
        [System.Xml.Serialization.XmlElementAttribute("Status", typeof(Status))]
        [System.Xml.Serialization.XmlElementAttribute("Verify", typeof(Verify))]
        public object Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.surescripts.com/messaging", IsNullable = false)]
    public class CancelRx
    {

        private CancelRequestType requestField;

        private MandatoryPharmacyType pharmacyField;

        private CancelPrescriberType prescriberField;

        private CancelSupervisorType supervisorField;

        private MandatoryFaciltyType facilityField;

        private PatientType patientField;

        private PrescribedMedicationType medicationPrescribedField;

        public CancelRequestType Request
        {
            get
            {
                return this.requestField;
            }
            set
            {
                this.requestField = value;
            }
        }

        public MandatoryPharmacyType Pharmacy
        {
            get
            {
                return this.pharmacyField;
            }
            set
            {
                this.pharmacyField = value;
            }
        }

        public CancelPrescriberType Prescriber
        {
            get
            {
                return this.prescriberField;
            }
            set
            {
                this.prescriberField = value;
            }
        }

        public CancelSupervisorType Supervisor
        {
            get
            {
                return this.supervisorField;
            }
            set
            {
                this.supervisorField = value;
            }
        }

        public MandatoryFaciltyType Facility
        {
            get
            {
                return this.facilityField;
            }
            set
            {
                this.facilityField = value;
            }
        }

        public PatientType Patient
        {
            get
            {
                return this.patientField;
            }
            set
            {
                this.patientField = value;
            }
        }

        public PrescribedMedicationType MedicationPrescribed
        {
            get
            {
                return this.medicationPrescribedField;
            }
            set
            {
                this.medicationPrescribedField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.surescripts.com/messaging", IsNullable = false)]
    public class CancelRxResponse
    {

        private CancelRequestType requestField;

        private ChangeResponseType responseField;

        public CancelRequestType Request
        {
            get
            {
                return this.requestField;
            }
            set
            {
                this.requestField = value;
            }
        }

        public ChangeResponseType Response
        {
            get
            {
                return this.responseField;
            }
            set
            {
                this.responseField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.surescripts.com/messaging", IsNullable = false)]
    public class Census
    {

        private CensusRequestType requestField;

        private PrescriberRxFillType prescriberField;

        private MandatoryFaciltyType facilityField;

        private PatientType patientField;

        private CensusBenefitsCoordinationType[] benefitsCoordinationField;

        private AllergyType[] allergyField;

        private DiagnosisTypeGeneral[] diagnosisGeneralField;

        public CensusRequestType Request
        {
            get
            {
                return this.requestField;
            }
            set
            {
                this.requestField = value;
            }
        }

        public PrescriberRxFillType Prescriber
        {
            get
            {
                return this.prescriberField;
            }
            set
            {
                this.prescriberField = value;
            }
        }

        public MandatoryFaciltyType Facility
        {
            get
            {
                return this.facilityField;
            }
            set
            {
                this.facilityField = value;
            }
        }

        public PatientType Patient
        {
            get
            {
                return this.patientField;
            }
            set
            {
                this.patientField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("BenefitsCoordination")]
        public CensusBenefitsCoordinationType[] BenefitsCoordination
        {
            get
            {
                return this.benefitsCoordinationField;
            }
            set
            {
                this.benefitsCoordinationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Allergy")]
        public AllergyType[] Allergy
        {
            get
            {
                return this.allergyField;
            }
            set
            {
                this.allergyField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DiagnosisGeneral")]
        public DiagnosisTypeGeneral[] DiagnosisGeneral
        {
            get
            {
                return this.diagnosisGeneralField;
            }
            set
            {
                this.diagnosisGeneralField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute("Allergy", Namespace = "http://www.surescripts.com/messaging", IsNullable = false)]
    public class AllergyType
    {

        private string noKnownAllergiesField;

        private string sourceOfInformationField;

        private DateType effectiveDateField;

        private DateType expirationDateField;

        private AllergyTypeAdverseEvent adverseEventField;

        private AllergyTypeDrugProductCoded drugProductCodedField;

        private AllergyTypeReactionCoded reactionCodedField;

        private AllergyTypeSeverityCoded severityCodedField;

        public string NoKnownAllergies
        {
            get
            {
                return this.noKnownAllergiesField;
            }
            set
            {
                this.noKnownAllergiesField = value;
            }
        }

        public string SourceOfInformation
        {
            get
            {
                return this.sourceOfInformationField;
            }
            set
            {
                this.sourceOfInformationField = value;
            }
        }

        public DateType EffectiveDate
        {
            get
            {
                return this.effectiveDateField;
            }
            set
            {
                this.effectiveDateField = value;
            }
        }

        public DateType ExpirationDate
        {
            get
            {
                return this.expirationDateField;
            }
            set
            {
                this.expirationDateField = value;
            }
        }

        public AllergyTypeAdverseEvent AdverseEvent
        {
            get
            {
                return this.adverseEventField;
            }
            set
            {
                this.adverseEventField = value;
            }
        }

        public AllergyTypeDrugProductCoded DrugProductCoded
        {
            get
            {
                return this.drugProductCodedField;
            }
            set
            {
                this.drugProductCodedField = value;
            }
        }

        public AllergyTypeReactionCoded ReactionCoded
        {
            get
            {
                return this.reactionCodedField;
            }
            set
            {
                this.reactionCodedField = value;
            }
        }

        public AllergyTypeSeverityCoded SeverityCoded
        {
            get
            {
                return this.severityCodedField;
            }
            set
            {
                this.severityCodedField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.surescripts.com/messaging")]
    public class AllergyTypeAdverseEvent
    {

        private string itemDescriptionLongField;

        private string itemNumberField;

        private string codeListQualifierField;

        public string ItemDescriptionLong
        {
            get
            {
                return this.itemDescriptionLongField;
            }
            set
            {
                this.itemDescriptionLongField = value;
            }
        }

        public string ItemNumber
        {
            get
            {
                return this.itemNumberField;
            }
            set
            {
                this.itemNumberField = value;
            }
        }

        public string CodeListQualifier
        {
            get
            {
                return this.codeListQualifierField;
            }
            set
            {
                this.codeListQualifierField = value;
            }
        }
    }
}
