using System.Xml.Serialization;

namespace Surescripts.RFS {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://datatypes.services.pmbc.com")]
    public class MeasurementType {
        
        private string vitalSignField;
        
        private string lOINCVersionField;
        
        private string valueField;
        
        private string unitOfMeasureField;
        
        private string uCUMVersionField;
        
        private DateType observationDateField;
        
        public string VitalSign {
            get {
                return this.vitalSignField;
            }
            set {
                this.vitalSignField = value;
            }
        }
        
        public string LOINCVersion {
            get {
                return this.lOINCVersionField;
            }
            set {
                this.lOINCVersionField = value;
            }
        }
        
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        public string UnitOfMeasure {
            get {
                return this.unitOfMeasureField;
            }
            set {
                this.unitOfMeasureField = value;
            }
        }
        
        public string UCUMVersion {
            get {
                return this.uCUMVersionField;
            }
            set {
                this.uCUMVersionField = value;
            }
        }
        
        public DateType ObservationDate {
            get {
                return this.observationDateField;
            }
            set {
                this.observationDateField = value;
            }
        }
    }
}
