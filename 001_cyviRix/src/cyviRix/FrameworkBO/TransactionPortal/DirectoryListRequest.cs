using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>Lists the files waiting on the portal for a source (HCC: claim responses).</summary>
	[Serializable]
	[XmlType(Namespace="java:com.hpTransactionPortal.dataobjects")]
	public class DirectoryListRequest
	{
		public string User { get; set; }
		public string Pass { get; set; }
		public string Dsn { get; set; }
		public string SourceId { get; set; }
		public string ResponseType { get; set; }
	}
}
