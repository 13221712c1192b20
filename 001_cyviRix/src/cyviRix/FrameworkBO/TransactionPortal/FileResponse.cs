using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>A requested file (RespMessage set when the portal could not serve it).</summary>
	[Serializable]
	[XmlType(Namespace="java:com.hpTransactionPortal.dataobjects")]
	public class FileResponse
	{
		public string RespMessage { get; set; }
		public byte[] FileContent { get; set; }
	}
}
