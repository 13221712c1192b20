using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>Outcome of a submission to the transaction portal (Status "Submitted" on success, Message otherwise).</summary>
	[Serializable]
	[XmlType(Namespace="java:com.hpTransactionPortal.dataobjects")]
	public class TransactionResponse
	{
		public string Status { get; set; }
		public string Message { get; set; }
		public byte[] RetVal { get; set; }
	}
}
