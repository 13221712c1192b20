using System.Xml.Serialization;
namespace Surescripts.RFS
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://specialized.services.pmbc.com")]
	public partial class CFProductInquiryResponse
	{
		
		private string returnReceiptField;
		
		private CFProductInquiryResponseType cFResponseField;
		
		private MandatoryPharmacy mandatoryPharmacyField;
		
		private Pharmacist pharmacistField;
		
		private CFMedicationLotNotUsedInCompoundIngredient medicationField;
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
		
		public CFProductInquiryResponseType CFResponse
		{
			get
			{
				return this.cFResponseField;
			}
			set
			{
				this.cFResponseField = value;
			}
		}
		
		public MandatoryPharmacy MandatoryPharmacy
		{
			get
			{
				return this.mandatoryPharmacyField;
			}
			set
			{
				this.mandatoryPharmacyField = value;
			}
		}
		
		public Pharmacist Pharmacist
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
		
		public CFMedicationLotNotUsedInCompoundIngredient Medication
		{
			get
			{
				return this.medicationField;
			}
			set
			{
				this.medicationField = value;
			}
		}
	}
}
