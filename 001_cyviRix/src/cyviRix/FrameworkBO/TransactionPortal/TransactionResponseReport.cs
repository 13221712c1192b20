using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>Outcome of an ANSI report request; Report holds the report in the asked-for ResponseType.</summary>
	[Serializable]
	[XmlType(Namespace="java:com.hpTransactionPortal.dataobjects")]
	public class TransactionResponseReport
	{
		public string Status { get; set; }
		public string Message { get; set; }
		public byte[] RetVal { get; set; }
		public byte[] Report { get; set; }
	}
}
