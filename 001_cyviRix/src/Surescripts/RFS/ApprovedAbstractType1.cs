using System.Xml.Serialization;
namespace Surescripts.RFS
{
	[XmlInclude(typeof(BasicApprovedType))]
	[XmlInclude(typeof(ApprovedWithoutReasonTypeForClinicalInfoResponse))]
	[XmlInclude(typeof(ApprovedWithoutReasonType1))]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(TypeName = "ApprovedAbstractType", Namespace = "http://specialized.services.pmbc.com")]
	public partial class ApprovedAbstractType1
	{
		
		private ReasonCode[] reasonCodeField;
		
		private string referenceNumberField;
		
		private string noteField;
		
		private bool additionalMessageIndicatorField;
		
		private bool additionalMessageIndicatorFieldSpecified;
		
		private string[] messageToFollowMessageIdentifierField;
		
		private NoKnownType[] noKnownField;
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
		
		public string Note
		{
			get
			{
				return this.noteField;
			}
			set
			{
				this.noteField = value;
			}
		}
		
		public bool AdditionalMessageIndicator
		{
			get
			{
				return this.additionalMessageIndicatorField;
			}
			set
			{
				this.additionalMessageIndicatorField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool AdditionalMessageIndicatorSpecified
		{
			get
			{
				return this.additionalMessageIndicatorFieldSpecified;
			}
			set
			{
				this.additionalMessageIndicatorFieldSpecified = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("MessageToFollowMessageIdentifier")]
		public string[] MessageToFollowMessageIdentifier
		{
			get
			{
				return this.messageToFollowMessageIdentifierField;
			}
			set
			{
				this.messageToFollowMessageIdentifierField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("NoKnown")]
		public NoKnownType[] NoKnown
		{
			get
			{
				return this.noKnownField;
			}
			set
			{
				this.noKnownField = value;
			}
		}
	}
}
