#pragma warning disable 1591

namespace Surescripts.Net2Net {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute("StructuredSIG", Namespace="http://www.surescripts.com/messaging", IsNullable=false)]
    public class SIGType {
        
        private SIGTypeRepeatingSIG repeatingSIGField;

        private SIGTypeCodeSystem codeSystemField;
        
        private SIGTypeFreeText freeTextField;
        
        private SIGTypeDose doseField;
        
        private SIGTypeDoseCalculation doseCalculationField;
        
        private SIGTypeVehicle vehicleField;
        
        private RouteofAdministration routeofAdministrationField;
        
        private SIGTypeSiteofAdministration siteofAdministrationField;
        
        private SIGTypeTiming timingField;
        
        private SIGTypeDuration durationField;
        
        private SIGTypeMaximumDoseRestriction maximumDoseRestrictionField;
        
        private SIGTypeIndication indicationField;
        
        private SIGTypeStop stopField;
        
        public SIGTypeRepeatingSIG RepeatingSIG {
            get {
                return this.repeatingSIGField;
            }
            set {
                this.repeatingSIGField = value;
            }
        }

        public SIGTypeCodeSystem CodeSystem {
            get {
                return this.codeSystemField;
            }
            set {
                this.codeSystemField = value;
            }
        }
        
        public SIGTypeFreeText FreeText {
            get {
                return this.freeTextField;
            }
            set {
                this.freeTextField = value;
            }
        }
        
        public SIGTypeDose Dose {
            get {
                return this.doseField;
            }
            set {
                this.doseField = value;
            }
        }
        
        public SIGTypeDoseCalculation DoseCalculation {
            get {
                return this.doseCalculationField;
            }
            set {
                this.doseCalculationField = value;
            }
        }
        
        public SIGTypeVehicle Vehicle {
            get {
                return this.vehicleField;
            }
            set {
                this.vehicleField = value;
            }
        }
        
        public RouteofAdministration RouteofAdministration {
            get {
                return this.routeofAdministrationField;
            }
            set {
                this.routeofAdministrationField = value;
            }
        }
        
        public SIGTypeSiteofAdministration SiteofAdministration {
            get {
                return this.siteofAdministrationField;
            }
            set {
                this.siteofAdministrationField = value;
            }
        }
        
        public SIGTypeTiming Timing {
            get {
                return this.timingField;
            }
            set {
                this.timingField = value;
            }
        }
        
        public SIGTypeDuration Duration {
            get {
                return this.durationField;
            }
            set {
                this.durationField = value;
            }
        }
        
        public SIGTypeMaximumDoseRestriction MaximumDoseRestriction {
            get {
                return this.maximumDoseRestrictionField;
            }
            set {
                this.maximumDoseRestrictionField = value;
            }
        }
        
        public SIGTypeIndication Indication {
            get {
                return this.indicationField;
            }
            set {
                this.indicationField = value;
            }
        }
        
        public SIGTypeStop Stop {
            get {
                return this.stopField;
            }
            set {
                this.stopField = value;
            }
        }
    }
}

#pragma warning restore 1591
