using System.Xml.Serialization;
namespace Surescripts.RFS
{
	[XmlInclude(typeof(MTMServiceResponseDeniedType))]
	[XmlInclude(typeof(ClinicalInfoResponseDeniedType))]
	[XmlInclude(typeof(CFRxOrderCancelDeniedType))]
	[XmlInclude(typeof(CFProductInquiryResponseDeniedType))]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "DeniedAbstractType", Namespace = "http://specialized.services.pmbc.com")]
	public partial class DeniedAbstractType1
	{
		
		private ReasonCode[] reasonCodeField;
		
		private string referenceNumberField;
		
		private string denialReasonField;
		[System.Xml.Serialization.XmlElementAttribute("ReasonCode")]
		public ReasonCode[] ReasonCode
		{
			get
			{
				return this.reasonCodeField;
			}
			set
			{
				this.reasonCodeField = value;
			}
		}
		
		public string ReferenceNumber
		{
			get
			{
				return this.referenceNumberField;
			}
			set
			{
				this.referenceNumberField = value;
			}
		}
		
		public string DenialReason
		{
			get
			{
				return this.denialReasonField;
			}
			set
			{
				this.denialReasonField = value;
			}
		}
	}
}
