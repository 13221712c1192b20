using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>A directory listing: the files, or Error when the portal refused the request.</summary>
	[Serializable]
	[XmlType(Namespace="java:com.hpTransactionPortal.dataobjects")]
	public class DirectoryListResponses
	{
		public string Error { get; set; }
		public DirectoryListResponse[] Response { get; set; }
	}
}
