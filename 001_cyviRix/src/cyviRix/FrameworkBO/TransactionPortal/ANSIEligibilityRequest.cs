using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>An ANSI eligibility or claim status request (Attachment: the X12 content).</summary>
	[Serializable]
	[XmlType(Namespace="java:com.hpTransactionPortal.dataobjects")]
	public class ANSIEligibilityRequest
	{
		public string User { get; set; }
		public string Pass { get; set; }
		public string AcctId { get; set; }
		public string PayerCode { get; set; }
		public byte[] Attachment { get; set; }
		public string ResponseType { get; set; }
	}
}
