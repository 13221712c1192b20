namespace Surescripts.RFS {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://pa-structures.services.pmbc.com")]
    public partial class PAAuthorizationDetails {
        
        private PharmacyType pharmacyTypeField;
        
        private bool pharmacyTypeFieldSpecified;
        
        private Quantity quantityField;
        
        private string daysSupplyField;
        
        private string numberOfCyclesField;
        
        private string numberOfRefillsField;
        
        private string pANoteField;
        
        public PharmacyType PharmacyType {
            get {
                return this.pharmacyTypeField;
            }
            set {
                this.pharmacyTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PharmacyTypeSpecified {
            get {
                return this.pharmacyTypeFieldSpecified;
            }
            set {
                this.pharmacyTypeFieldSpecified = value;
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
        
        public string NumberOfCycles {
            get {
                return this.numberOfCyclesField;
            }
            set {
                this.numberOfCyclesField = value;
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
        
        public string PANote {
            get {
                return this.pANoteField;
            }
            set {
                this.pANoteField = value;
            }
        }
    }
}
