#pragma warning disable 1591

namespace Surescripts.Net2Net {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute("DrugCoded", Namespace="http://www.surescripts.com/messaging", IsNullable=false)]
    public class DrugCodedType {
        
        private string productCodeField;
        
        private string productCodeQualifierField;
        
        private string strengthField;
        
        private string drugDBCodeField;
        
        private string drugDBCodeQualifierField;
        
        private string formSourceCodeField;
        
        private string formCodeField;
        
        private string strengthSourceCodeField;
        
        private string strengthCodeField;
        
        private DrugCodedTypeDEASchedule dEAScheduleField;
        
        private bool dEAScheduleFieldSpecified;
        
        public string ProductCode {
            get {
                return this.productCodeField;
            }
            set {
                this.productCodeField = value;
            }
        }
        
        public string ProductCodeQualifier {
            get {
                return this.productCodeQualifierField;
            }
            set {
                this.productCodeQualifierField = value;
            }
        }
        
        public string Strength {
            get {
                return this.strengthField;
            }
            set {
                this.strengthField = value;
            }
        }
        
        public string DrugDBCode {
            get {
                return this.drugDBCodeField;
            }
            set {
                this.drugDBCodeField = value;
            }
        }
        
        public string DrugDBCodeQualifier {
            get {
                return this.drugDBCodeQualifierField;
            }
            set {
                this.drugDBCodeQualifierField = value;
            }
        }
        
        public string FormSourceCode {
            get {
                return this.formSourceCodeField;
            }
            set {
                this.formSourceCodeField = value;
            }
        }
        
        public string FormCode {
            get {
                return this.formCodeField;
            }
            set {
                this.formCodeField = value;
            }
        }
        
        public string StrengthSourceCode {
            get {
                return this.strengthSourceCodeField;
            }
            set {
                this.strengthSourceCodeField = value;
            }
        }
        
        public string StrengthCode {
            get {
                return this.strengthCodeField;
            }
            set {
                this.strengthCodeField = value;
            }
        }
        
        public DrugCodedTypeDEASchedule DEASchedule {
            get {
                return this.dEAScheduleField;
            }
            set {
                this.dEAScheduleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DEAScheduleSpecified {
            get {
                return this.dEAScheduleFieldSpecified;
            }
            set {
                this.dEAScheduleFieldSpecified = value;
            }
        }

    }
}

#pragma warning restore 1591
