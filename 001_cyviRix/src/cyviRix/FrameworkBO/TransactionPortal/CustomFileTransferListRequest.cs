using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>Message of the portal operation of the same name; the product sends and reads none of its fields.</summary>
	[Serializable]
	[XmlType(Namespace="java:com.hpTransactionPortal.dataobjects")]
	public class CustomFileTransferListRequest
	{
	}
}
