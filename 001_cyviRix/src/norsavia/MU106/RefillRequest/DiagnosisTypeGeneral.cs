namespace norsavia.MU106.RefillRequest {
    using System.Xml.Serialization;

    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ncpdp.org/schema/SCRIPT")]
    [System.Xml.Serialization.XmlRootAttribute("DiagnosisGeneral", Namespace="http://www.ncpdp.org/schema/SCRIPT", IsNullable=false)]
    public class DiagnosisTypeGeneral {
        
        private string sourceOfInformationField;
        
        private DateType effectiveDateField;
        
        private DateType expirationDateField;
        
        private DiagnosisTypeGeneralProblemType problemTypeField;
        
        private DiagnosisTypeGeneralProblemNameCoded problemNameCodedField;
        
        public string SourceOfInformation {
            get {
                return this.sourceOfInformationField;
            }
            set {
                this.sourceOfInformationField = value;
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
        
        public DateType ExpirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
            }
        }
        
        public DiagnosisTypeGeneralProblemType ProblemType {
            get {
                return this.problemTypeField;
            }
            set {
                this.problemTypeField = value;
            }
        }
        
        public DiagnosisTypeGeneralProblemNameCoded ProblemNameCoded {
            get {
                return this.problemNameCodedField;
            }
            set {
                this.problemNameCodedField = value;
            }
        }
    }

}
