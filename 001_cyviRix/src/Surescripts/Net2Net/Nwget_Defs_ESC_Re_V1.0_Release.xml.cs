namespace Surescripts.Net2Net {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class OptionalDatlanleRiationType {
        
        private string drugDescriptionField;
        
        private DrugCodedType drugCodedField;
        
        private QuantityType quantityField;
        
        private string daysSupplyField;
        
        private string directionsField;
        
        private string noteField;
        
        private RefillsType refillsField;
        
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
        
        private SIGType[] structuredSIGField;
        
        /// <remarks/>
        public string DrugDescription {
            get {
                return this.drugDescriptionField;
            }
            set {
                this.drugDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public DrugCodedType DrugCoded {
            get {
                return this.drugCodedField;
            }
            set {
                this.drugCodedField = value;
            }
        }
        
        /// <remarks/>
        public QuantityType Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        /// <remarks/>
        public string DaysSupply {
            get {
                return this.daysSupplyField;
            }
            set {
                this.daysSupplyField = value;
            }
        }
        
        /// <remarks/>
        public string Directions {
            get {
                return this.directionsField;
            }
            set {
                this.directionsField = value;
            }
        }
        
        /// <remarks/>
        public string Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        /// <remarks/>
        public RefillsType Refills {
            get {
                return this.refillsField;
            }
            set {
                this.refillsField = value;
            }
        }
        
        /// <remarks/>
        public string Substitutions {
            get {
                return this.substitutionsField;
            }
            set {
                this.substitutionsField = value;
            }
        }
        
        /// <remarks/>
        public DateType WrittenDate {
            get {
                return this.writtenDateField;
            }
            set {
                this.writtenDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType LastFillDate {
            get {
                return this.lastFillDateField;
            }
            set {
                this.lastFillDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType ExpirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType EffectiveDate {
            get {
                return this.effectiveDateField;
            }
            set {
                this.effectiveDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType PeriodEnd {
            get {
                return this.periodEndField;
            }
            set {
                this.periodEndField = value;
            }
        }
        
        /// <remarks/>
        public DateType DeliveredOnDate {
            get {
                return this.deliveredOnDateField;
            }
            set {
                this.deliveredOnDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType DateValidated {
            get {
                return this.dateValidatedField;
            }
            set {
                this.dateValidatedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Diagnosis")]
        public Diagnosis[] Diagnosis {
            get {
                return this.diagnosisField;
            }
            set {
                this.diagnosisField = value;
            }
        }
        
        /// <remarks/>
        public PriorAuthorizationType PriorAuthorization {
            get {
                return this.priorAuthorizationField;
            }
            set {
                this.priorAuthorizationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrugUseEvaluation")]
        public DrugUseEvaluationType[] DrugUseEvaluation {
            get {
                return this.drugUseEvaluationField;
            }
            set {
                this.drugUseEvaluationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrugCoverageStatusCode")]
        public string[] DrugCoverageStatusCode {
            get {
                return this.drugCoverageStatusCodeField;
            }
            set {
                this.drugCoverageStatusCodeField = value;
            }
        }
        
        /// <remarks/>
        public string PriorAuthorizationStatus {
            get {
                return this.priorAuthorizationStatusField;
            }
            set {
                this.priorAuthorizationStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("StructuredSIG")]
        public SIGType[] StructuredSIG {
            get {
                return this.structuredSIGField;
            }
            set {
                this.structuredSIGField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class QuantityType {
        
        private string valueField;
        
        private string codeListQualifierField;
        
        private string unitSourceCodeField;
        
        private string potencyUnitCodeField;
        
        /// <remarks/>
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <remarks/>
        public string CodeListQualifier {
            get {
                return this.codeListQualifierField;
            }
            set {
                this.codeListQualifierField = value;
            }
        }
        
        /// <remarks/>
        public string UnitSourceCode {
            get {
                return this.unitSourceCodeField;
            }
            set {
                this.unitSourceCodeField = value;
            }
        }
        
        /// <remarks/>
        public string PotencyUnitCode {
            get {
                return this.potencyUnitCodeField;
            }
            set {
                this.potencyUnitCodeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute("Refills", Namespace="http://www.surescripts.com/messaging", IsNullable=false)]
    public class RefillsType {
        
        private string qualifierField;
        
        private string valueField;
        
        /// <remarks/>
        public string Qualifier {
            get {
                return this.qualifierField;
            }
            set {
                this.qualifierField = value;
            }
        }
        
        /// <remarks/>
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute("DrugUseEvaluation", Namespace="http://www.surescripts.com/messaging", IsNullable=false)]
    public class DrugUseEvaluationType {
        
        private string serviceReasonCodeField;
        
        private string professionalServiceCodeField;
        
        private string serviceResultCodeField;
        
        private CoAgentType coAgentField;
        
        private string clinicalSignificanceCodeField;
        
        private string acknowledgementReasonField;
        
        /// <remarks/>
        public string ServiceReasonCode {
            get {
                return this.serviceReasonCodeField;
            }
            set {
                this.serviceReasonCodeField = value;
            }
        }
        
        /// <remarks/>
        public string ProfessionalServiceCode {
            get {
                return this.professionalServiceCodeField;
            }
            set {
                this.professionalServiceCodeField = value;
            }
        }
        
        /// <remarks/>
        public string ServiceResultCode {
            get {
                return this.serviceResultCodeField;
            }
            set {
                this.serviceResultCodeField = value;
            }
        }
        
        /// <remarks/>
        public CoAgentType CoAgent {
            get {
                return this.coAgentField;
            }
            set {
                this.coAgentField = value;
            }
        }
        
        /// <remarks/>
        public string ClinicalSignificanceCode {
            get {
                return this.clinicalSignificanceCodeField;
            }
            set {
                this.clinicalSignificanceCodeField = value;
            }
        }
        
        /// <remarks/>
        public string AcknowledgementReason {
            get {
                return this.acknowledgementReasonField;
            }
            set {
                this.acknowledgementReasonField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class CoAgentType {
        
        private string coAgentIDField;
        
        private string coAgentQualifierField;
        
        /// <remarks/>
        public string CoAgentID {
            get {
                return this.coAgentIDField;
            }
            set {
                this.coAgentIDField = value;
            }
        }
        
        /// <remarks/>
        public string CoAgentQualifier {
            get {
                return this.coAgentQualifierField;
            }
            set {
                this.coAgentQualifierField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class DispensedMedicationType {
        
        private string drugDescriptionField;
        
        private DrugCodedType drugCodedField;
        
        private QuantityType quantityField;
        
        private string daysSupplyField;
        
        private string directionsField;
        
        private string noteField;
        
        private RefillsType refillsField;
        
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
        
        private SIGType[] structuredSIGField;
        
        /// <remarks/>
        public string DrugDescription {
            get {
                return this.drugDescriptionField;
            }
            set {
                this.drugDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public DrugCodedType DrugCoded {
            get {
                return this.drugCodedField;
            }
            set {
                this.drugCodedField = value;
            }
        }
        
        /// <remarks/>
        public QuantityType Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        /// <remarks/>
        public string DaysSupply {
            get {
                return this.daysSupplyField;
            }
            set {
                this.daysSupplyField = value;
            }
        }
        
        /// <remarks/>
        public string Directions {
            get {
                return this.directionsField;
            }
            set {
                this.directionsField = value;
            }
        }
        
        /// <remarks/>
        public string Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        /// <remarks/>
        public RefillsType Refills {
            get {
                return this.refillsField;
            }
            set {
                this.refillsField = value;
            }
        }
        
        /// <remarks/>
        public string Substitutions {
            get {
                return this.substitutionsField;
            }
            set {
                this.substitutionsField = value;
            }
        }
        
        /// <remarks/>
        public DateType WrittenDate {
            get {
                return this.writtenDateField;
            }
            set {
                this.writtenDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType LastFillDate {
            get {
                return this.lastFillDateField;
            }
            set {
                this.lastFillDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType ExpirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType EffectiveDate {
            get {
                return this.effectiveDateField;
            }
            set {
                this.effectiveDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType PeriodEnd {
            get {
                return this.periodEndField;
            }
            set {
                this.periodEndField = value;
            }
        }
        
        /// <remarks/>
        public DateType DeliveredOnDate {
            get {
                return this.deliveredOnDateField;
            }
            set {
                this.deliveredOnDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType DateValidated {
            get {
                return this.dateValidatedField;
            }
            set {
                this.dateValidatedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Diagnosis")]
        public Diagnosis[] Diagnosis {
            get {
                return this.diagnosisField;
            }
            set {
                this.diagnosisField = value;
            }
        }
        
        /// <remarks/>
        public PriorAuthorizationType PriorAuthorization {
            get {
                return this.priorAuthorizationField;
            }
            set {
                this.priorAuthorizationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrugUseEvaluation")]
        public DrugUseEvaluationType[] DrugUseEvaluation {
            get {
                return this.drugUseEvaluationField;
            }
            set {
                this.drugUseEvaluationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrugCoverageStatusCode")]
        public string[] DrugCoverageStatusCode {
            get {
                return this.drugCoverageStatusCodeField;
            }
            set {
                this.drugCoverageStatusCodeField = value;
            }
        }
        
        /// <remarks/>
        public string PriorAuthorizationStatus {
            get {
                return this.priorAuthorizationStatusField;
            }
            set {
                this.priorAuthorizationStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("StructuredSIG")]
        public SIGType[] StructuredSIG {
            get {
                return this.structuredSIGField;
            }
            set {
                this.structuredSIGField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class ResupplyMedicationType {
        
        private string drugDescriptionField;
        
        private DrugCodedType drugCodedField;
        
        private QuantityType quantityField;
        
        private string daysSupplyField;
        
        private string directionsField;
        
        private string noteField;
        
        private ResupplyMedicationTypeRefills refillsField;
        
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
        
        private System.DateTime neededNoLaterThanField;
        
        private bool neededNoLaterThanFieldSpecified;
        
        private TimeZone timeZoneField;
        
        private string neededNoLaterThanReasonField;
        
        private SIGType[] structuredSIGField;
        
        /// <remarks/>
        public string DrugDescription {
            get {
                return this.drugDescriptionField;
            }
            set {
                this.drugDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public DrugCodedType DrugCoded {
            get {
                return this.drugCodedField;
            }
            set {
                this.drugCodedField = value;
            }
        }
        
        /// <remarks/>
        public QuantityType Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        /// <remarks/>
        public string DaysSupply {
            get {
                return this.daysSupplyField;
            }
            set {
                this.daysSupplyField = value;
            }
        }
        
        /// <remarks/>
        public string Directions {
            get {
                return this.directionsField;
            }
            set {
                this.directionsField = value;
            }
        }
        
        /// <remarks/>
        public string Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        /// <remarks/>
        public ResupplyMedicationTypeRefills Refills {
            get {
                return this.refillsField;
            }
            set {
                this.refillsField = value;
            }
        }
        
        /// <remarks/>
        public string Substitutions {
            get {
                return this.substitutionsField;
            }
            set {
                this.substitutionsField = value;
            }
        }
        
        /// <remarks/>
        public DateType WrittenDate {
            get {
                return this.writtenDateField;
            }
            set {
                this.writtenDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType LastFillDate {
            get {
                return this.lastFillDateField;
            }
            set {
                this.lastFillDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType ExpirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType EffectiveDate {
            get {
                return this.effectiveDateField;
            }
            set {
                this.effectiveDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType PeriodEnd {
            get {
                return this.periodEndField;
            }
            set {
                this.periodEndField = value;
            }
        }
        
        /// <remarks/>
        public DateType DeliveredOnDate {
            get {
                return this.deliveredOnDateField;
            }
            set {
                this.deliveredOnDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType DateValidated {
            get {
                return this.dateValidatedField;
            }
            set {
                this.dateValidatedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Diagnosis")]
        public Diagnosis[] Diagnosis {
            get {
                return this.diagnosisField;
            }
            set {
                this.diagnosisField = value;
            }
        }
        
        /// <remarks/>
        public PriorAuthorizationType PriorAuthorization {
            get {
                return this.priorAuthorizationField;
            }
            set {
                this.priorAuthorizationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrugUseEvaluation")]
        public DrugUseEvaluationType[] DrugUseEvaluation {
            get {
                return this.drugUseEvaluationField;
            }
            set {
                this.drugUseEvaluationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrugCoverageStatusCode")]
        public string[] DrugCoverageStatusCode {
            get {
                return this.drugCoverageStatusCodeField;
            }
            set {
                this.drugCoverageStatusCodeField = value;
            }
        }
        
        /// <remarks/>
        public string PriorAuthorizationStatus {
            get {
                return this.priorAuthorizationStatusField;
            }
            set {
                this.priorAuthorizationStatusField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime NeededNoLaterThan {
            get {
                return this.neededNoLaterThanField;
            }
            set {
                this.neededNoLaterThanField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NeededNoLaterThanSpecified {
            get {
                return this.neededNoLaterThanFieldSpecified;
            }
            set {
                this.neededNoLaterThanFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public TimeZone TimeZone {
            get {
                return this.timeZoneField;
            }
            set {
                this.timeZoneField = value;
            }
        }
        
        /// <remarks/>
        public string NeededNoLaterThanReason {
            get {
                return this.neededNoLaterThanReasonField;
            }
            set {
                this.neededNoLaterThanReasonField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("StructuredSIG")]
        public SIGType[] StructuredSIG {
            get {
                return this.structuredSIGField;
            }
            set {
                this.structuredSIGField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public class ResupplyMedicationTypeRefills {
        
        private string qualifierField;
        
        private string valueField;
        
        /// <remarks/>
        public string Qualifier {
            get {
                return this.qualifierField;
            }
            set {
                this.qualifierField = value;
            }
        }
        
        /// <remarks/>
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.surescripts.com/messaging", IsNullable=false)]
    public class TimeZone {
        
        private string timeZoneIdentifierField;
        
        private string timeZoneDifferenceQuantityField;
        
        /// <remarks/>
        public string TimeZoneIdentifier {
            get {
                return this.timeZoneIdentifierField;
            }
            set {
                this.timeZoneIdentifierField = value;
            }
        }
        
        /// <remarks/>
        public string TimeZoneDifferenceQuantity {
            get {
                return this.timeZoneDifferenceQuantityField;
            }
            set {
                this.timeZoneDifferenceQuantityField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class PrescribedMedicationType {
        
        private string drugDescriptionField;
        
        private DrugCodedType drugCodedField;
        
        private QuantityType quantityField;
        
        private string daysSupplyField;
        
        private string directionsField;
        
        private string noteField;
        
        private RefillsType refillsField;
        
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
        
        private SIGType[] structuredSIGField;
        
        /// <remarks/>
        public string DrugDescription {
            get {
                return this.drugDescriptionField;
            }
            set {
                this.drugDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public DrugCodedType DrugCoded {
            get {
                return this.drugCodedField;
            }
            set {
                this.drugCodedField = value;
            }
        }
        
        /// <remarks/>
        public QuantityType Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        /// <remarks/>
        public string DaysSupply {
            get {
                return this.daysSupplyField;
            }
            set {
                this.daysSupplyField = value;
            }
        }
        
        /// <remarks/>
        public string Directions {
            get {
                return this.directionsField;
            }
            set {
                this.directionsField = value;
            }
        }
        
        /// <remarks/>
        public string Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        /// <remarks/>
        public RefillsType Refills {
            get {
                return this.refillsField;
            }
            set {
                this.refillsField = value;
            }
        }
        
        /// <remarks/>
        public string Substitutions {
            get {
                return this.substitutionsField;
            }
            set {
                this.substitutionsField = value;
            }
        }
        
        /// <remarks/>
        public DateType WrittenDate {
            get {
                return this.writtenDateField;
            }
            set {
                this.writtenDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType LastFillDate {
            get {
                return this.lastFillDateField;
            }
            set {
                this.lastFillDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType ExpirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType EffectiveDate {
            get {
                return this.effectiveDateField;
            }
            set {
                this.effectiveDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType PeriodEnd {
            get {
                return this.periodEndField;
            }
            set {
                this.periodEndField = value;
            }
        }
        
        /// <remarks/>
        public DateType DeliveredOnDate {
            get {
                return this.deliveredOnDateField;
            }
            set {
                this.deliveredOnDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType DateValidated {
            get {
                return this.dateValidatedField;
            }
            set {
                this.dateValidatedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Diagnosis")]
        public Diagnosis[] Diagnosis {
            get {
                return this.diagnosisField;
            }
            set {
                this.diagnosisField = value;
            }
        }
        
        /// <remarks/>
        public PriorAuthorizationType PriorAuthorization {
            get {
                return this.priorAuthorizationField;
            }
            set {
                this.priorAuthorizationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrugUseEvaluation")]
        public DrugUseEvaluationType[] DrugUseEvaluation {
            get {
                return this.drugUseEvaluationField;
            }
            set {
                this.drugUseEvaluationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrugCoverageStatusCode")]
        public string[] DrugCoverageStatusCode {
            get {
                return this.drugCoverageStatusCodeField;
            }
            set {
                this.drugCoverageStatusCodeField = value;
            }
        }
        
        /// <remarks/>
        public string PriorAuthorizationStatus {
            get {
                return this.priorAuthorizationStatusField;
            }
            set {
                this.priorAuthorizationStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("StructuredSIG")]
        public SIGType[] StructuredSIG {
            get {
                return this.structuredSIGField;
            }
            set {
                this.structuredSIGField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class MedicationType {
        
        private string drugDescriptionField;
        
        private DrugCodedType drugCodedField;
        
        private QuantityType quantityField;
        
        private string daysSupplyField;
        
        private string directionsField;
        
        private string noteField;
        
        private RefillsType refillsField;
        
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
        
        private SIGType[] structuredSIGField;
        
        /// <remarks/>
        public string DrugDescription {
            get {
                return this.drugDescriptionField;
            }
            set {
                this.drugDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public DrugCodedType DrugCoded {
            get {
                return this.drugCodedField;
            }
            set {
                this.drugCodedField = value;
            }
        }
        
        /// <remarks/>
        public QuantityType Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        /// <remarks/>
        public string DaysSupply {
            get {
                return this.daysSupplyField;
            }
            set {
                this.daysSupplyField = value;
            }
        }
        
        /// <remarks/>
        public string Directions {
            get {
                return this.directionsField;
            }
            set {
                this.directionsField = value;
            }
        }
        
        /// <remarks/>
        public string Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        /// <remarks/>
        public RefillsType Refills {
            get {
                return this.refillsField;
            }
            set {
                this.refillsField = value;
            }
        }
        
        /// <remarks/>
        public string Substitutions {
            get {
                return this.substitutionsField;
            }
            set {
                this.substitutionsField = value;
            }
        }
        
        /// <remarks/>
        public DateType WrittenDate {
            get {
                return this.writtenDateField;
            }
            set {
                this.writtenDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType LastFillDate {
            get {
                return this.lastFillDateField;
            }
            set {
                this.lastFillDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType ExpirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType EffectiveDate {
            get {
                return this.effectiveDateField;
            }
            set {
                this.effectiveDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType PeriodEnd {
            get {
                return this.periodEndField;
            }
            set {
                this.periodEndField = value;
            }
        }
        
        /// <remarks/>
        public DateType DeliveredOnDate {
            get {
                return this.deliveredOnDateField;
            }
            set {
                this.deliveredOnDateField = value;
            }
        }
        
        /// <remarks/>
        public DateType DateValidated {
            get {
                return this.dateValidatedField;
            }
            set {
                this.dateValidatedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Diagnosis")]
        public Diagnosis[] Diagnosis {
            get {
                return this.diagnosisField;
            }
            set {
                this.diagnosisField = value;
            }
        }
        
        /// <remarks/>
        public PriorAuthorizationType PriorAuthorization {
            get {
                return this.priorAuthorizationField;
            }
            set {
                this.priorAuthorizationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrugUseEvaluation")]
        public DrugUseEvaluationType[] DrugUseEvaluation {
            get {
                return this.drugUseEvaluationField;
            }
            set {
                this.drugUseEvaluationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrugCoverageStatusCode")]
        public string[] DrugCoverageStatusCode {
            get {
                return this.drugCoverageStatusCodeField;
            }
            set {
                this.drugCoverageStatusCodeField = value;
            }
        }
        
        /// <remarks/>
        public string PriorAuthorizationStatus {
            get {
                return this.priorAuthorizationStatusField;
            }
            set {
                this.priorAuthorizationStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("StructuredSIG")]
        public SIGType[] StructuredSIG {
            get {
                return this.structuredSIGField;
            }
            set {
                this.structuredSIGField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class CensusBenefitsCoordinationType {
        
        private PayerIDType payerIdentificationField;
        
        private string payerNameField;
        
        private string cardholderIDField;
        
        private NameType responsiblePartyField;
        
        private string groupIDField;
        
        private string groupNameField;
        
        private AddressType addressField;
        
        private string insuranceTypeCodeField;
        
        private CommunicationType[] communicationNumbersField;
        
        /// <remarks/>
        public PayerIDType PayerIdentification {
            get {
                return this.payerIdentificationField;
            }
            set {
                this.payerIdentificationField = value;
            }
        }
        
        /// <remarks/>
        public string PayerName {
            get {
                return this.payerNameField;
            }
            set {
                this.payerNameField = value;
            }
        }
        
        /// <remarks/>
        public string CardholderID {
            get {
                return this.cardholderIDField;
            }
            set {
                this.cardholderIDField = value;
            }
        }
        
        /// <remarks/>
        public NameType ResponsibleParty {
            get {
                return this.responsiblePartyField;
            }
            set {
                this.responsiblePartyField = value;
            }
        }
        
        /// <remarks/>
        public string GroupID {
            get {
                return this.groupIDField;
            }
            set {
                this.groupIDField = value;
            }
        }
        
        /// <remarks/>
        public string GroupName {
            get {
                return this.groupNameField;
            }
            set {
                this.groupNameField = value;
            }
        }
        
        /// <remarks/>
        public AddressType Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        /// <remarks/>
        public string InsuranceTypeCode {
            get {
                return this.insuranceTypeCodeField;
            }
            set {
                this.insuranceTypeCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Communication", IsNullable=false)]
        public CommunicationType[] CommunicationNumbers {
            get {
                return this.communicationNumbersField;
            }
            set {
                this.communicationNumbersField = value;
            }
        }
    }
}
