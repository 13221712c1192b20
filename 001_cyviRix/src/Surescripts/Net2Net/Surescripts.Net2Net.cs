namespace Surescripts.Net2Net {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using System.Xml;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public partial class SIGTypeFreeText {
        
        private string sigFreeTextStringIndicatorField;
        
        private string sigFreeTextField;
        
        public string SigFreeTextStringIndicator {
            get {
                return this.sigFreeTextStringIndicatorField;
            }
            set {
                this.sigFreeTextStringIndicatorField = value;
            }
        }
        
        public string SigFreeText {
            get {
                return this.sigFreeTextField;
            }
            set {
                this.sigFreeTextField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public partial class SIGTypeDose {
        
        private string doseCompositeIndicatorField;
        
        private string doseDeliveryMethodTextField;
        
        private string doseDeliveryMethodCodeQualifierField;
        
        private string doseDeliveryMethodCodeField;
        
        private string doseDeliveryMethodModifierTextField;
        
        private string doseDeliveryMethodModifierCodeQualifierField;
        
        private string doseDeliveryMethodModifierCodeField;
        
        private string doseQuantityField;
        
        private string doseFormTextField;
        
        private string doseFormCodeQualifierField;
        
        private string doseFormCodeField;
        
        private string doseRangeModifierField;
        
        public string DoseCompositeIndicator {
            get {
                return this.doseCompositeIndicatorField;
            }
            set {
                this.doseCompositeIndicatorField = value;
            }
        }
        
        public string DoseDeliveryMethodText {
            get {
                return this.doseDeliveryMethodTextField;
            }
            set {
                this.doseDeliveryMethodTextField = value;
            }
        }
        
        public string DoseDeliveryMethodCodeQualifier {
            get {
                return this.doseDeliveryMethodCodeQualifierField;
            }
            set {
                this.doseDeliveryMethodCodeQualifierField = value;
            }
        }
        
        public string DoseDeliveryMethodCode {
            get {
                return this.doseDeliveryMethodCodeField;
            }
            set {
                this.doseDeliveryMethodCodeField = value;
            }
        }
        
        public string DoseDeliveryMethodModifierText {
            get {
                return this.doseDeliveryMethodModifierTextField;
            }
            set {
                this.doseDeliveryMethodModifierTextField = value;
            }
        }
        
        public string DoseDeliveryMethodModifierCodeQualifier {
            get {
                return this.doseDeliveryMethodModifierCodeQualifierField;
            }
            set {
                this.doseDeliveryMethodModifierCodeQualifierField = value;
            }
        }
        
        public string DoseDeliveryMethodModifierCode {
            get {
                return this.doseDeliveryMethodModifierCodeField;
            }
            set {
                this.doseDeliveryMethodModifierCodeField = value;
            }
        }
        
        public string DoseQuantity {
            get {
                return this.doseQuantityField;
            }
            set {
                this.doseQuantityField = value;
            }
        }
        
        public string DoseFormText {
            get {
                return this.doseFormTextField;
            }
            set {
                this.doseFormTextField = value;
            }
        }
        
        public string DoseFormCodeQualifier {
            get {
                return this.doseFormCodeQualifierField;
            }
            set {
                this.doseFormCodeQualifierField = value;
            }
        }
        
        public string DoseFormCode {
            get {
                return this.doseFormCodeField;
            }
            set {
                this.doseFormCodeField = value;
            }
        }
        
        public string DoseRangeModifier {
            get {
                return this.doseRangeModifierField;
            }
            set {
                this.doseRangeModifierField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public partial class SIGTypeDoseCalculation {
        
        private string dosingBasisNumericValueField;
        
        private string dosingBasisUnitofMeasureTextField;
        
        private string dosingBasisUnitofMeasureCodeQualifierField;
        
        private string dosingBasisUnitofMeasureCodeField;
        
        private string bodyMetricQualifierField;
        
        private string bodyMetricValueField;
        
        private string calculatedDoseNumericField;
        
        private string calculatedDoseUnitofMeasureTextField;
        
        private string calculatedDoseUnitofMeasureCodeQualifierField;
        
        private string calculatedDoseUnitofMeasureCodeField;
        
        private string dosingBasisRangeModifierField;
        
        public string DosingBasisNumericValue {
            get {
                return this.dosingBasisNumericValueField;
            }
            set {
                this.dosingBasisNumericValueField = value;
            }
        }
        
        public string DosingBasisUnitofMeasureText {
            get {
                return this.dosingBasisUnitofMeasureTextField;
            }
            set {
                this.dosingBasisUnitofMeasureTextField = value;
            }
        }
        
        public string DosingBasisUnitofMeasureCodeQualifier {
            get {
                return this.dosingBasisUnitofMeasureCodeQualifierField;
            }
            set {
                this.dosingBasisUnitofMeasureCodeQualifierField = value;
            }
        }
        
        public string DosingBasisUnitofMeasureCode {
            get {
                return this.dosingBasisUnitofMeasureCodeField;
            }
            set {
                this.dosingBasisUnitofMeasureCodeField = value;
            }
        }
        
        public string BodyMetricQualifier {
            get {
                return this.bodyMetricQualifierField;
            }
            set {
                this.bodyMetricQualifierField = value;
            }
        }
        
        public string BodyMetricValue {
            get {
                return this.bodyMetricValueField;
            }
            set {
                this.bodyMetricValueField = value;
            }
        }
        
        public string CalculatedDoseNumeric {
            get {
                return this.calculatedDoseNumericField;
            }
            set {
                this.calculatedDoseNumericField = value;
            }
        }
        
        public string CalculatedDoseUnitofMeasureText {
            get {
                return this.calculatedDoseUnitofMeasureTextField;
            }
            set {
                this.calculatedDoseUnitofMeasureTextField = value;
            }
        }
        
        public string CalculatedDoseUnitofMeasureCodeQualifier {
            get {
                return this.calculatedDoseUnitofMeasureCodeQualifierField;
            }
            set {
                this.calculatedDoseUnitofMeasureCodeQualifierField = value;
            }
        }
        
        public string CalculatedDoseUnitofMeasureCode {
            get {
                return this.calculatedDoseUnitofMeasureCodeField;
            }
            set {
                this.calculatedDoseUnitofMeasureCodeField = value;
            }
        }
        
        public string DosingBasisRangeModifier {
            get {
                return this.dosingBasisRangeModifierField;
            }
            set {
                this.dosingBasisRangeModifierField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public partial class SIGTypeVehicle {
        
        private string vehicleNameField;
        
        private string vehicleNameCodeQualifierField;
        
        private string vehicleNameCodeField;
        
        private string vehicleQuantityField;
        
        private string vehicleUnitOfMeasureTextField;
        
        private string vehicleUnitOfMeasureCodeQualifierField;
        
        private string vehicleUnitOfMeasureCodeField;
        
        private string multipleVehicleModifierField;
        
        public string VehicleName {
            get {
                return this.vehicleNameField;
            }
            set {
                this.vehicleNameField = value;
            }
        }
        
        public string VehicleNameCodeQualifier {
            get {
                return this.vehicleNameCodeQualifierField;
            }
            set {
                this.vehicleNameCodeQualifierField = value;
            }
        }
        
        public string VehicleNameCode {
            get {
                return this.vehicleNameCodeField;
            }
            set {
                this.vehicleNameCodeField = value;
            }
        }
        
        public string VehicleQuantity {
            get {
                return this.vehicleQuantityField;
            }
            set {
                this.vehicleQuantityField = value;
            }
        }
        
        public string VehicleUnitOfMeasureText {
            get {
                return this.vehicleUnitOfMeasureTextField;
            }
            set {
                this.vehicleUnitOfMeasureTextField = value;
            }
        }
        
        public string VehicleUnitOfMeasureCodeQualifier {
            get {
                return this.vehicleUnitOfMeasureCodeQualifierField;
            }
            set {
                this.vehicleUnitOfMeasureCodeQualifierField = value;
            }
        }
        
        public string VehicleUnitOfMeasureCode {
            get {
                return this.vehicleUnitOfMeasureCodeField;
            }
            set {
                this.vehicleUnitOfMeasureCodeField = value;
            }
        }
        
        public string MultipleVehicleModifier {
            get {
                return this.multipleVehicleModifierField;
            }
            set {
                this.multipleVehicleModifierField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.surescripts.com/messaging", IsNullable=false)]
    public partial class RouteofAdministration {
        
        private string routeofAdministrationTextField;
        
        private string routeofAdministrationCodeQualifierField;
        
        private string routeofAdministrationCodeField;
        
        private string multipleRouteofAdministrationModifierField;
        
        public string RouteofAdministrationText {
            get {
                return this.routeofAdministrationTextField;
            }
            set {
                this.routeofAdministrationTextField = value;
            }
        }
        
        public string RouteofAdministrationCodeQualifier {
            get {
                return this.routeofAdministrationCodeQualifierField;
            }
            set {
                this.routeofAdministrationCodeQualifierField = value;
            }
        }
        
        public string RouteofAdministrationCode {
            get {
                return this.routeofAdministrationCodeField;
            }
            set {
                this.routeofAdministrationCodeField = value;
            }
        }
        
        public string MultipleRouteofAdministrationModifier {
            get {
                return this.multipleRouteofAdministrationModifierField;
            }
            set {
                this.multipleRouteofAdministrationModifierField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public partial class SIGTypeSiteofAdministration {
        
        private string siteofAdministrationTextField;
        
        private string siteofAdministrationCodeQualifierField;
        
        private string siteofAdministrationCodeField;
        
        private string multipleAdministrationTimingModifierField;
        
        public string SiteofAdministrationText {
            get {
                return this.siteofAdministrationTextField;
            }
            set {
                this.siteofAdministrationTextField = value;
            }
        }
        
        public string SiteofAdministrationCodeQualifier {
            get {
                return this.siteofAdministrationCodeQualifierField;
            }
            set {
                this.siteofAdministrationCodeQualifierField = value;
            }
        }
        
        public string SiteofAdministrationCode {
            get {
                return this.siteofAdministrationCodeField;
            }
            set {
                this.siteofAdministrationCodeField = value;
            }
        }
        
        public string MultipleAdministrationTimingModifier {
            get {
                return this.multipleAdministrationTimingModifierField;
            }
            set {
                this.multipleAdministrationTimingModifierField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public partial class SIGTypeTiming {
        
        private string administrationTimingTextField;
        
        private string administrationTimingCodeQualifierField;
        
        private string administrationTimingCodeField;
        
        private string multipleAdministrationTimingModifierField;
        
        private string rateofAdministrationField;
        
        private string rateUnitofMeasureTextField;
        
        private string rateUnitofMeasureCodeQualifierField;
        
        private string rateUnitofMeasureCodeField;
        
        private string timePeriodBasisTextField;
        
        private string timePeriodBasisCodeQualifierField;
        
        private string timePeriodBasisCodeField;
        
        private string frequencyNumericValueField;
        
        private string frequencyUnitsTextField;
        
        private string frequencyUnitsCodeQualifierField;
        
        private string frequencyUnitsCodeField;
        
        private string variableFrequencyModifierField;
        
        private string intervalNumericValueField;
        
        private string intervalUnitsTextField;
        
        private string intervalUnitsCodeQualifierField;
        
        private string intervalUnitsCodeField;
        
        private string variableIntervalModifierField;
        
        public string AdministrationTimingText {
            get {
                return this.administrationTimingTextField;
            }
            set {
                this.administrationTimingTextField = value;
            }
        }
        
        public string AdministrationTimingCodeQualifier {
            get {
                return this.administrationTimingCodeQualifierField;
            }
            set {
                this.administrationTimingCodeQualifierField = value;
            }
        }
        
        public string AdministrationTimingCode {
            get {
                return this.administrationTimingCodeField;
            }
            set {
                this.administrationTimingCodeField = value;
            }
        }
        
        public string MultipleAdministrationTimingModifier {
            get {
                return this.multipleAdministrationTimingModifierField;
            }
            set {
                this.multipleAdministrationTimingModifierField = value;
            }
        }
        
        public string RateofAdministration {
            get {
                return this.rateofAdministrationField;
            }
            set {
                this.rateofAdministrationField = value;
            }
        }
        
        public string RateUnitofMeasureText {
            get {
                return this.rateUnitofMeasureTextField;
            }
            set {
                this.rateUnitofMeasureTextField = value;
            }
        }
        
        public string RateUnitofMeasureCodeQualifier {
            get {
                return this.rateUnitofMeasureCodeQualifierField;
            }
            set {
                this.rateUnitofMeasureCodeQualifierField = value;
            }
        }
        
        public string RateUnitofMeasureCode {
            get {
                return this.rateUnitofMeasureCodeField;
            }
            set {
                this.rateUnitofMeasureCodeField = value;
            }
        }
        
        public string TimePeriodBasisText {
            get {
                return this.timePeriodBasisTextField;
            }
            set {
                this.timePeriodBasisTextField = value;
            }
        }
        
        public string TimePeriodBasisCodeQualifier {
            get {
                return this.timePeriodBasisCodeQualifierField;
            }
            set {
                this.timePeriodBasisCodeQualifierField = value;
            }
        }
        
        public string TimePeriodBasisCode {
            get {
                return this.timePeriodBasisCodeField;
            }
            set {
                this.timePeriodBasisCodeField = value;
            }
        }
        
        public string FrequencyNumericValue {
            get {
                return this.frequencyNumericValueField;
            }
            set {
                this.frequencyNumericValueField = value;
            }
        }
        
        public string FrequencyUnitsText {
            get {
                return this.frequencyUnitsTextField;
            }
            set {
                this.frequencyUnitsTextField = value;
            }
        }
        
        public string FrequencyUnitsCodeQualifier {
            get {
                return this.frequencyUnitsCodeQualifierField;
            }
            set {
                this.frequencyUnitsCodeQualifierField = value;
            }
        }
        
        public string FrequencyUnitsCode {
            get {
                return this.frequencyUnitsCodeField;
            }
            set {
                this.frequencyUnitsCodeField = value;
            }
        }
        
        public string VariableFrequencyModifier {
            get {
                return this.variableFrequencyModifierField;
            }
            set {
                this.variableFrequencyModifierField = value;
            }
        }
        
        public string IntervalNumericValue {
            get {
                return this.intervalNumericValueField;
            }
            set {
                this.intervalNumericValueField = value;
            }
        }
        
        public string IntervalUnitsText {
            get {
                return this.intervalUnitsTextField;
            }
            set {
                this.intervalUnitsTextField = value;
            }
        }
        
        public string IntervalUnitsCodeQualifier {
            get {
                return this.intervalUnitsCodeQualifierField;
            }
            set {
                this.intervalUnitsCodeQualifierField = value;
            }
        }
        
        public string IntervalUnitsCode {
            get {
                return this.intervalUnitsCodeField;
            }
            set {
                this.intervalUnitsCodeField = value;
            }
        }
        
        public string VariableIntervalModifier {
            get {
                return this.variableIntervalModifierField;
            }
            set {
                this.variableIntervalModifierField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public partial class SIGTypeDuration {
        
        private string durationNumericValueField;
        
        private string durationTextField;
        
        private string durationTextCodeQualifierField;
        
        private string durationTextCodeField;
        
        public string DurationNumericValue {
            get {
                return this.durationNumericValueField;
            }
            set {
                this.durationNumericValueField = value;
            }
        }
        
        public string DurationText {
            get {
                return this.durationTextField;
            }
            set {
                this.durationTextField = value;
            }
        }
        
        public string DurationTextCodeQualifier {
            get {
                return this.durationTextCodeQualifierField;
            }
            set {
                this.durationTextCodeQualifierField = value;
            }
        }
        
        public string DurationTextCode {
            get {
                return this.durationTextCodeField;
            }
            set {
                this.durationTextCodeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public partial class SIGTypeMaximumDoseRestriction {
        
        private string maximumDoseRestrictionNumericValueField;
        
        private string maximumDoseRestrictionUnitsTextField;
        
        private string maximumDoseRestrictionCodeQualifierField;
        
        private string maximumDoseRestrictionUnitsCodeField;
        
        private string maximumDoseRestrictionVariableNumericValueField;
        
        private string maximumDoseRestrictionVariableUnitsTextField;
        
        private string maximumDoseRestrictionVariableUnitsCodeQualifierField;
        
        private string maximumDoseRestrictionVariableUnitsCodeField;
        
        private string maximumDoseRestrictionVariableDurationModifierField;
        
        public string MaximumDoseRestrictionNumericValue {
            get {
                return this.maximumDoseRestrictionNumericValueField;
            }
            set {
                this.maximumDoseRestrictionNumericValueField = value;
            }
        }
        
        public string MaximumDoseRestrictionUnitsText {
            get {
                return this.maximumDoseRestrictionUnitsTextField;
            }
            set {
                this.maximumDoseRestrictionUnitsTextField = value;
            }
        }
        
        public string MaximumDoseRestrictionCodeQualifier {
            get {
                return this.maximumDoseRestrictionCodeQualifierField;
            }
            set {
                this.maximumDoseRestrictionCodeQualifierField = value;
            }
        }
        
        public string MaximumDoseRestrictionUnitsCode {
            get {
                return this.maximumDoseRestrictionUnitsCodeField;
            }
            set {
                this.maximumDoseRestrictionUnitsCodeField = value;
            }
        }
        
        public string MaximumDoseRestrictionVariableNumericValue {
            get {
                return this.maximumDoseRestrictionVariableNumericValueField;
            }
            set {
                this.maximumDoseRestrictionVariableNumericValueField = value;
            }
        }
        
        public string MaximumDoseRestrictionVariableUnitsText {
            get {
                return this.maximumDoseRestrictionVariableUnitsTextField;
            }
            set {
                this.maximumDoseRestrictionVariableUnitsTextField = value;
            }
        }
        
        public string MaximumDoseRestrictionVariableUnitsCodeQualifier {
            get {
                return this.maximumDoseRestrictionVariableUnitsCodeQualifierField;
            }
            set {
                this.maximumDoseRestrictionVariableUnitsCodeQualifierField = value;
            }
        }
        
        public string MaximumDoseRestrictionVariableUnitsCode {
            get {
                return this.maximumDoseRestrictionVariableUnitsCodeField;
            }
            set {
                this.maximumDoseRestrictionVariableUnitsCodeField = value;
            }
        }
        
        public string MaximumDoseRestrictionVariableDurationModifier {
            get {
                return this.maximumDoseRestrictionVariableDurationModifierField;
            }
            set {
                this.maximumDoseRestrictionVariableDurationModifierField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public partial class SIGTypeIndication {
        
        private string indicationPrecursorTextField;
        
        private string indicationPrecursorCodeQualifierField;
        
        private string indicationPrecursorCodeField;
        
        private string indicationTextField;
        
        private string indicationTextCodeQualifierField;
        
        private string indicationTextCodeField;
        
        private string indicationValueTextField;
        
        private string indicationValueUnitField;
        
        private string indicationValueUnitofMeasureTextField;
        
        private string indicationValueUnitofMeasureCodeQualifierField;
        
        private string indicationValueUnitofMeasureCodeField;
        
        private string indicationVariableModifierField;
        
        public string IndicationPrecursorText {
            get {
                return this.indicationPrecursorTextField;
            }
            set {
                this.indicationPrecursorTextField = value;
            }
        }
        
        public string IndicationPrecursorCodeQualifier {
            get {
                return this.indicationPrecursorCodeQualifierField;
            }
            set {
                this.indicationPrecursorCodeQualifierField = value;
            }
        }
        
        public string IndicationPrecursorCode {
            get {
                return this.indicationPrecursorCodeField;
            }
            set {
                this.indicationPrecursorCodeField = value;
            }
        }
        
        public string IndicationText {
            get {
                return this.indicationTextField;
            }
            set {
                this.indicationTextField = value;
            }
        }
        
        public string IndicationTextCodeQualifier {
            get {
                return this.indicationTextCodeQualifierField;
            }
            set {
                this.indicationTextCodeQualifierField = value;
            }
        }
        
        public string IndicationTextCode {
            get {
                return this.indicationTextCodeField;
            }
            set {
                this.indicationTextCodeField = value;
            }
        }
        
        public string IndicationValueText {
            get {
                return this.indicationValueTextField;
            }
            set {
                this.indicationValueTextField = value;
            }
        }
        
        public string IndicationValueUnit {
            get {
                return this.indicationValueUnitField;
            }
            set {
                this.indicationValueUnitField = value;
            }
        }
        
        public string IndicationValueUnitofMeasureText {
            get {
                return this.indicationValueUnitofMeasureTextField;
            }
            set {
                this.indicationValueUnitofMeasureTextField = value;
            }
        }
        
        public string IndicationValueUnitofMeasureCodeQualifier {
            get {
                return this.indicationValueUnitofMeasureCodeQualifierField;
            }
            set {
                this.indicationValueUnitofMeasureCodeQualifierField = value;
            }
        }
        
        public string IndicationValueUnitofMeasureCode {
            get {
                return this.indicationValueUnitofMeasureCodeField;
            }
            set {
                this.indicationValueUnitofMeasureCodeField = value;
            }
        }
        
        public string IndicationVariableModifier {
            get {
                return this.indicationVariableModifierField;
            }
            set {
                this.indicationVariableModifierField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public partial class SIGTypeStop {
        
        private string stopIndicatorField;
        
        public string StopIndicator {
            get {
                return this.stopIndicatorField;
            }
            set {
                this.stopIndicatorField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public partial class HistorySourceType {
        
        private HistorySourceTypeSource sourceField;
        
        private string sourceReferenceField;
        
        private string fillNumberField;
        
        public HistorySourceTypeSource Source {
            get {
                return this.sourceField;
            }
            set {
                this.sourceField = value;
            }
        }
        
        public string SourceReference {
            get {
                return this.sourceReferenceField;
            }
            set {
                this.sourceReferenceField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public partial class HistorySourceTypeSource {
        
        private string sourceQualifierField;
        
        private string sourceDescriptionField;
        
        private IDMandatoryType referenceField;
        
        public string SourceQualifier {
            get {
                return this.sourceQualifierField;
            }
            set {
                this.sourceQualifierField = value;
            }
        }
        
        public string SourceDescription {
            get {
                return this.sourceDescriptionField;
            }
            set {
                this.sourceDescriptionField = value;
            }
        }
        
        public IDMandatoryType Reference {
            get {
                return this.referenceField;
            }
            set {
                this.referenceField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public partial class IDMandatoryType {
        
        private string iDValueField;
        
        private string iDQualifierField;
        
        public string IDValue {
            get {
                return this.iDValueField;
            }
            set {
                this.iDValueField = value;
            }
        }
        
        public string IDQualifier {
            get {
                return this.iDQualifierField;
            }
            set {
                this.iDQualifierField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public partial class HistoryDispensedMedicationType {
        
        private string drugDescriptionField;
        
        private DrugCodedType drugCodedField;
        
        private HistoryQuantityType[] quantityField;
        
        private string daysSupplyField;
        
        private string directionsField;
        
        private string noteField;
        
        private MedicationHistoryRefillsType[] refillsField;
        
        private string substitutionsField;
        
        private DateType writtenDateField;
        
        private DateType lastFillDateField;
        
        private DateType expirationDateField;
        
        private DateType effectiveDateField;
        
        private DateType periodEndField;
        
        private DateType deliveredOnDateField;
        
        private DateType dateValidatedField;
        
        private DateType soldDateField;
        
        private Diagnosis[] diagnosisField;
        
        private PriorAuthorizationType priorAuthorizationField;
        
        private OptionalPharmacyType pharmacyField;
        
        private HistoryPrescriberType prescriberField;
        
        private HistoryDrugUseEvaluationType[] drugUseEvaluationField;
        
        private string[] drugCoverageStatusCodeField;
        
        private string priorAuthorizationStatusField;
        
        private SIGType[] structuredSIGField;
        
        private HistorySourceType historySourceField;
        
        public string DrugDescription {
            get {
                return this.drugDescriptionField;
            }
            set {
                this.drugDescriptionField = value;
            }
        }
        
        public DrugCodedType DrugCoded {
            get {
                return this.drugCodedField;
            }
            set {
                this.drugCodedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Quantity")]
        public HistoryQuantityType[] Quantity {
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
        
        public string Directions {
            get {
                return this.directionsField;
            }
            set {
                this.directionsField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute("Refills")]
        public MedicationHistoryRefillsType[] Refills {
            get {
                return this.refillsField;
            }
            set {
                this.refillsField = value;
            }
        }
        
        public string Substitutions {
            get {
                return this.substitutionsField;
            }
            set {
                this.substitutionsField = value;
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
        
        public DateType SoldDate {
            get {
                return this.soldDateField;
            }
            set {
                this.soldDateField = value;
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
        
        public PriorAuthorizationType PriorAuthorization {
            get {
                return this.priorAuthorizationField;
            }
            set {
                this.priorAuthorizationField = value;
            }
        }
        
        public OptionalPharmacyType Pharmacy {
            get {
                return this.pharmacyField;
            }
            set {
                this.pharmacyField = value;
            }
        }
        
        public HistoryPrescriberType Prescriber {
            get {
                return this.prescriberField;
            }
            set {
                this.prescriberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DrugUseEvaluation")]
        public HistoryDrugUseEvaluationType[] DrugUseEvaluation {
            get {
                return this.drugUseEvaluationField;
            }
            set {
                this.drugUseEvaluationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DrugCoverageStatusCode")]
        public string[] DrugCoverageStatusCode {
            get {
                return this.drugCoverageStatusCodeField;
            }
            set {
                this.drugCoverageStatusCodeField = value;
            }
        }
        
        public string PriorAuthorizationStatus {
            get {
                return this.priorAuthorizationStatusField;
            }
            set {
                this.priorAuthorizationStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("StructuredSIG")]
        public SIGType[] StructuredSIG {
            get {
                return this.structuredSIGField;
            }
            set {
                this.structuredSIGField = value;
            }
        }
        
        public HistorySourceType HistorySource {
            get {
                return this.historySourceField;
            }
            set {
                this.historySourceField = value;
            }
        }
    }
}
