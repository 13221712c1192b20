namespace Surescripts.RFS {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://pa-structures.services.pmbc.com")]
    public partial class PANumericValueType {
        
        private string lowerBoundComparisonValueField;
        
        private ComparisonOperatorCodeRestricted lowerBoundComparisonOperatorField;
        
        private string upperBoundComparisonValueField;
        
        private ComparisonOperatorCodeRestricted upperBoundComparisonOperatorField;
        
        private string nextQuestionIDField;
        
        public string LowerBoundComparisonValue {
            get {
                return this.lowerBoundComparisonValueField;
            }
            set {
                this.lowerBoundComparisonValueField = value;
            }
        }
        
        public ComparisonOperatorCodeRestricted LowerBoundComparisonOperator {
            get {
                return this.lowerBoundComparisonOperatorField;
            }
            set {
                this.lowerBoundComparisonOperatorField = value;
            }
        }
        
        public string UpperBoundComparisonValue {
            get {
                return this.upperBoundComparisonValueField;
            }
            set {
                this.upperBoundComparisonValueField = value;
            }
        }
        
        public ComparisonOperatorCodeRestricted UpperBoundComparisonOperator {
            get {
                return this.upperBoundComparisonOperatorField;
            }
            set {
                this.upperBoundComparisonOperatorField = value;
            }
        }
        
        public string NextQuestionID {
            get {
                return this.nextQuestionIDField;
            }
            set {
                this.nextQuestionIDField = value;
            }
        }
    }
}
