/*
 * Credentials and Dsn travel with the file in the same request. Attachment holds the file's raw
 * bytes, and FileType and FileFormatType are separate free strings.
 */
using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>A statement file sent to the portal.</summary>
	[Serializable]
	[XmlType(Namespace="java:com.hpTransactionPortal.dataobjects")]
	public class FileUploadStatement
	{
		public string User { get; set; }
		public string Pass { get; set; }
		public string Dsn { get; set; }
		public string SourceId { get; set; }
		public string FileType { get; set; }
		public string FileFormatType { get; set; }
		public string FileName { get; set; }
		public byte[] Attachment { get; set; }
		public string SubmitterID { get; set; }
	}
}
