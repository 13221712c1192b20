/*
 * Credentials and Dsn travel inside the request. ResponseId is nullable, so it can be left unset
 * instead of defaulting to zero.
 */
using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>Archives one response on the portal.</summary>
	[Serializable]
	[XmlType(Namespace="java:com.hpTransactionPortal.dataobjects")]
	public class ArchiveResponseRequest
	{
		public string User { get; set; }
		public string Pass { get; set; }
		public string Dsn { get; set; }
		public long? ResponseId { get; set; }
	}
}
