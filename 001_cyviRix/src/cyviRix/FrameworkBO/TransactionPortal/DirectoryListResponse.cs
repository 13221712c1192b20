/*
 * All four fields are strings, FileDate included, and nothing here parses them; whoever needs a
 * date must convert FileDate.
 */
using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>One file in a portal directory listing.</summary>
	[Serializable]
	[XmlType(Namespace="java:com.hpTransactionPortal.dataobjects")]
	public class DirectoryListResponse
	{
		public string FileID { get; set; }
		public string FileName { get; set; }
		public string FileType { get; set; }
		public string FileDate { get; set; }
	}
}
