/*
 * Turns a raw HL7 message back into XML. The task reads the message type, segment separator and
 * raw text from its parameters, picks an XML structure template from the first three letters of
 * the type, and hands all four values to a parser created by type name. Results and errors both
 * come back as strings, so callers must tell XML apart from an error text; ORM messages are
 * refused.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Util
{
	public class ParseHL7 : SecuredSyncTask
	{
		protected static readonly log4net.ILog logger = cyviRix.Framework.Util.Logging.MyLogger;
		ObjectContext objectContext;

		public ParseHL7() { }

		public override object Start(IDBContext dbContext, params object[] parameters)
		{
			object serviceReturn = null;

			string msgType = string.Empty;
			string segSeperator = string.Empty;
			string hl7ModifiedRawMessage = string.Empty;

			if (parameters.Length == 0)
			{
				serviceReturn = "Invalid Request:  programming error";
			}
			else
			{
				// Parameters are read by position: message type, segment separator, raw message.
				msgType = (string)parameters[0];
				segSeperator = (string)parameters[1];
				hl7ModifiedRawMessage = (string)parameters[2];
				string response = Reparse(dbContext, msgType, segSeperator, hl7ModifiedRawMessage);
				serviceReturn = response;
			}

			return serviceReturn;
		}

		public string Reparse(IDBContext dbContext, string msgType, string segSeperator, string hl7ModifiedRawMessage) 
		{
			string toReturn = String.Empty;
			// The context is disposed in the finally block on every path, including when parsing
			// throws.
			this.objectContext = dbContext.GetObjectContext("ParseHL7", true, null);
			try
			{
				if (msgType.Length >= 3)
				{
					// Only the prefix decides the route, case-insensitively: "adt^a08" becomes
					// "ADT".
					string messageType = msgType.Substring(0, 3).ToUpper();
					if (messageType.ToUpper() != "ORM")
					{
						string msgXmlStructure = DetermineMessageStructure(msgType);

						// An empty structure means an unsupported prefix, e.g. "ACK", and yields
						// an error text instead of a parse.
						if (msgXmlStructure != string.Empty)
						{
							object[] parmsIE = new object[] { hl7ModifiedRawMessage, msgType, msgXmlStructure, segSeperator};

							// The parser is resolved from its assembly-qualified name with the
							// constructor arguments in this order; callParseMsg must run before
							// msgXML is read.
							Iparser iParser = (global::Framework.Activation.TypeResolver.CreateInstance("cyviRix.Framework.InterfaceEngine.Parser.parser, InterfaceEngine", parmsIE) as Iparser);

							iParser.callParseMsg(hl7ModifiedRawMessage, msgType);
							XmlDocument msgXML = iParser.msgXML;
							toReturn = msgXML.OuterXml.ToString();
						}
						else
						{
							toReturn = "Xml Structure is not availabe for the message type " + msgType;
						}
					}
					else
					{
						toReturn = "Message orders (ORM) cannot be processed backward.";
					}
				}
				else
				{
					toReturn = "Invalid Request:  data error";
				}
			}
			finally
			{
				if (objectContext != null)
				{
					objectContext.Dispose();
				}
			}
			return toReturn;
		}

		/// <summary>
		/// Maps the six supported prefixes ADT, SIU, ORU, MDM, DFT and MFN to their structure
		/// templates; ORM, input shorter than three characters and any other prefix return an empty
		/// string.
		/// </summary>
		public string DetermineMessageStructure(string msgType)
		{
			int msgTypeIdentifierLen = 3;
			string MessageStructure = string.Empty;

			if (msgType.Length >= msgTypeIdentifierLen)
			{
				string messageType = msgType.Substring(0, msgTypeIdentifierLen).ToUpper();
				if (messageType.ToUpper() != "ORM")
				{
					IHL7MessageStructures xmlObj = global::Framework.Activation.TypeResolver.CreateInstance("cyviRix.Framework.InterfaceEngine.Parser.HL7MessageStructures, InterfaceEngine") as IHL7MessageStructures;
					if (messageType.ToUpper() == "ADT")
					{
						MessageStructure = xmlObj.ADTXmlStructure;
					}
					else if (messageType.ToUpper() == "SIU")
					{
						MessageStructure = xmlObj.SIUXmlStructure;
					}
					else if (messageType.ToUpper() == "ORU")
					{
						MessageStructure = xmlObj.ORUXmlStructure;
					}
					else if (messageType.ToUpper() == "MDM")
					{
						MessageStructure = xmlObj.MDMXmlStructure;
					}
					else if (messageType.ToUpper() == "DFT")
					{
						MessageStructure = xmlObj.DFTXmlStructure;
					}
					else if (messageType.ToUpper() == "MFN")
					{
						MessageStructure = xmlObj.MFNXmlStructure;
					}
				}
			}
			return MessageStructure;
		}
	}
}
