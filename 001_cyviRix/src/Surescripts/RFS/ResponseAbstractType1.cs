using System.Xml.Serialization;
namespace Surescripts.RFS
{
	[XmlInclude(typeof(MTMResponseType))]
	[XmlInclude(typeof(ClinicalInformationResponseType))]
	[XmlInclude(typeof(CFRxOrderCancelResponseType))]
	[XmlInclude(typeof(CFProductInquiryResponseType))]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "ResponseAbstractType", Namespace = "http://specialized.services.pmbc.com")]
	public partial class ResponseAbstractType1
	{
		
		private object itemField;
		[System.Xml.Serialization.XmlElementAttribute("Approved", typeof(ApprovedAbstractType1))]
		[System.Xml.Serialization.XmlElementAttribute("ApprovedWithChanges", typeof(ApprovedWithChangesType))]
		[System.Xml.Serialization.XmlElementAttribute("Denied", typeof(DeniedAbstractType1))]
		public object Item
		{
			get
			{
				return this.itemField;
			}
			set
			{
				this.itemField = value;
			}
		}
	}
}
