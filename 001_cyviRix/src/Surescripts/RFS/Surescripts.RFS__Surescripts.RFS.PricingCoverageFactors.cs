using System.Xml.Serialization;

namespace Surescripts.RFS
{
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public class PricingCoverageFactors {
        
        private PricingCoverageFactorsDrugStatus drugStatusField;
        
        private Quantity quantityPricedField;
        
        private string daysSupplyPricedField;
        
        private string planPayAmountField;
        
        private string estimatedPatientPayAmountField;
        
        private string oOPAppliedAmountField;
        
        private string oOPRemainingAmountField;
        
        private string deductibleAppliedAmountField;
        
        private string deductibleRemainingAmountField;
        
        private PricingCoverageFactorsCoverageAlerts[] coverageAlertsField;
        
        private string formularyStatusField;
        
        private BooleanCode priorAuthRequiredField;
        
        private bool priorAuthRequiredFieldSpecified;
        public PricingCoverageFactorsDrugStatus DrugStatus {
            get {
                return this.drugStatusField;
            }
            set {
                this.drugStatusField = value;
            }
        }
        
        public Quantity QuantityPriced {
            get {
                return this.quantityPricedField;
            }
            set {
                this.quantityPricedField = value;
            }
        }
        
        public string DaysSupplyPriced {
            get {
                return this.daysSupplyPricedField;
            }
            set {
                this.daysSupplyPricedField = value;
            }
        }
        
        public string PlanPayAmount {
            get {
                return this.planPayAmountField;
            }
            set {
                this.planPayAmountField = value;
            }
        }
        
        public string EstimatedPatientPayAmount {
            get {
                return this.estimatedPatientPayAmountField;
            }
            set {
                this.estimatedPatientPayAmountField = value;
            }
        }
        
        public string OOPAppliedAmount {
            get {
                return this.oOPAppliedAmountField;
            }
            set {
                this.oOPAppliedAmountField = value;
            }
        }
        
        public string OOPRemainingAmount {
            get {
                return this.oOPRemainingAmountField;
            }
            set {
                this.oOPRemainingAmountField = value;
            }
        }
        
        public string DeductibleAppliedAmount {
            get {
                return this.deductibleAppliedAmountField;
            }
            set {
                this.deductibleAppliedAmountField = value;
            }
        }
        
        public string DeductibleRemainingAmount {
            get {
                return this.deductibleRemainingAmountField;
            }
            set {
                this.deductibleRemainingAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CoverageAlerts")]
        public PricingCoverageFactorsCoverageAlerts[] CoverageAlerts {
            get {
                return this.coverageAlertsField;
            }
            set {
                this.coverageAlertsField = value;
            }
        }
        
        public string FormularyStatus {
            get {
                return this.formularyStatusField;
            }
            set {
                this.formularyStatusField = value;
            }
        }
        
        public BooleanCode PriorAuthRequired {
            get {
                return this.priorAuthRequiredField;
            }
            set {
                this.priorAuthRequiredField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PriorAuthRequiredSpecified {
            get {
                return this.priorAuthRequiredFieldSpecified;
            }
            set {
                this.priorAuthRequiredFieldSpecified = value;
            }
        }

        
    }
}
