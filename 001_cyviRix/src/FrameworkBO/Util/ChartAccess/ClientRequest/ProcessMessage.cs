/*
 * Creates a patient portal message from a client request. PutMessage_CreateNewMessage parses the
 * uids and text from the request XML and asks GetMessageRoutingGroupUid which user group should
 * receive the message. SendPrmMessage then creates the Message, MessageUser and MessageSurvey
 * objects in the same ObjectContext, and nothing is stored until the single SaveChanges call at
 * the end. The message body and metadata are also serialised into an XML snapshot, using small
 * lookup helpers that turn type, subtype, urgency and group uids into display names. Any failure,
 * including a malformed uid, ends in an error response rather than an exception.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Audit;
using Neo.Core;
using Neo.Framework;
using Neo.Core.Qualifiers;

namespace FrameworkBO.Util.ChartAccess.ClientRequest
{
	public class ProcessMessage : ClientRequestBase
	{
		public ProcessMessage()
		{
		}

		public string PutMessage_CreateNewMessage(IDBContext idbContext, XmlDocument xActionAndParams)
		{
			string Results = string.Empty;

			try {
				InitialOutputDocument();

				ResultsDocument.WriteStartElement(ElementName_Response);
				ResultsDocument.WriteStartElement(ElementName_Response_Results);

				using (ObjectContext oc = idbContext.GetObjectContext("PutMessage_CreateNewMessage", true)) {
					// new Guid throws for an empty or malformed value, so PersonUids/Uid,
					// MessageTypeUid and MessageSubTypeUid are required; the catch below turns
					// that into an error response.
					Guid PersonUid = new Guid(GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PersonUids/Uid"));
					Guid MessageTypeUid = new Guid(GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/MessageTypeUid"));
					Guid MessageSubTypeUid = new Guid(GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/MessageSubTypeUid"));
					// Urgency and parent are optional. A missing urgency falls back to the routine
					// urgency, and a missing parent stays Guid.Empty, which SendPrmMessage treats
					// as no parent.
					Guid MessageUrgencyUid = SystemGuid.RoutineMessageUrgency;
					string sMessageUrgencyUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/MessageUrgencyUid");
					if (!string.IsNullOrEmpty(sMessageUrgencyUid)) {
						MessageUrgencyUid = new Guid(sMessageUrgencyUid);
					}
					Guid ParentMessageUid = Guid.Empty;
					string sParentMessageUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/ParentMessageUid");
					if (!string.IsNullOrEmpty(sParentMessageUid)) {
						ParentMessageUid = new Guid(sParentMessageUid);
					}
					string Message = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/MessageBody");
					string sBrowserDateTime = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/BrowserDate");
					string sBrowserTime = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/BrowserTime");

					// The routing group must be known before the message is built, because it
					// becomes both the MessageUser's group and the To block of the stored XML.
					Guid MessageRoutingGroupUid = GetMessageRoutingGroupUid(PersonUid, MessageTypeUid, MessageSubTypeUid, oc);
					Guid MessageUid = SendPrmMessage(PersonUid, MessageTypeUid, MessageSubTypeUid, ParentMessageUid, MessageRoutingGroupUid, MessageUrgencyUid, Message, sBrowserDateTime, sBrowserTime, oc);

					//write audit record       
					if (MessageSubTypeUid == SystemGuid.PatientSubmitLoginAssistanceType)
					{
						// Only login assistance requests are audited. The audit entry is added to
						// the same context before SaveChanges, so it is stored together with the
						// message.
						Auditing.WriteAudit(oc, string.Empty, PersonUid, PersonUid, "security", "Patient Portal login assistance requested by patient.  PersonUid '" + PersonUid.ToString() + "' requested login assistance.", "Patient Portal");
					}

					// Commits the message, its recipient row, its XML snapshot and any audit entry
					// in one save. If this fails, the catch returns an error response and no
					// MessageUid is reported.
					oc.SaveChanges(true, 30);

					ResultsDocument.WriteStartElement("MessageResult");

					ResultsDocument.WriteElementString("MessageUid", MessageUid.ToString());

					ResultsDocument.WriteEndElement();
				}
				ResultsDocument.WriteEndElement();
				ResultsDocument.WriteEndElement();
				Results = CloseOutputDocument();
			}catch(System.Exception ex){
				CloseOutputDocument();
				Results = BuildPatientPortalErrorResponse("ProcessMessage.PutMessage_CreateNewMessage", new List<string>(){ex.Message});
			}

			return Results;
		}

		/// <summary>
		/// Chooses the receiving user group. The patient's provider routing is searched first, then
		/// the practice settings routing. The Everyone group is used when neither has an entry
		/// whose type and subtype both match and whose group is set. The first matching entry wins.
		/// An entry with matching type and subtype but an empty UserGroupUid is skipped, so the
		/// search moves on. The patient record for personUid and at least one practice settings
		/// record are assumed to exist.
		/// </summary>
		public Guid GetMessageRoutingGroupUid(Guid personUid, Guid messageTypeUid, Guid messageSubTypeUid, ObjectContext oc)
		{
			bool Found = false;
			Guid messageRoutingGroupUid = SystemGuid.Everyone;

            //Get provider message routing type/subtypes
            PatientFactory fact2;
			fact2 = new PatientFactory(oc);
			IEntityObjectList<Patient> oPatients = fact2.Find("PersonUid={0}", personUid.ToString());
			// The patient's ProviderUid is itself a person uid, which is why the provider is
			// looked up by PersonUid. An empty value means the patient has no provider, so only
			// practice routing applies.
			Guid providerUid = oPatients[0].ProviderUid;
			Provider oProvider = null;
			if (providerUid != Guid.Empty)
			{
				ProviderFactory fact3 = new ProviderFactory(oc);
				IEntityObjectList<Provider> oProviders = fact3.Find("PersonUid={0}", providerUid.ToString());
				if (oProviders != null && oProviders.Count > 0) 
				{
					oProvider = oProviders[0];
				}
			}

			//Get practice setting routing type/subtypes
			PracticeSettingsFactory fact4 = new PracticeSettingsFactory(oc);
			IEntityObjectList<PracticeSettings> oPracticeSettings = fact4.FindAllObjects();
			// Only the first practice settings record is consulted.
			PracticeSettings oPracticeSetting = oPracticeSettings[0];

			//find the provider's MessageRouting for this messageType and SubType
			if (oProvider != null && oProvider.RoutePatientMessages.PatientMessages.Count > 0)
			{
				foreach(Neo.Core.GeneralObject o in oProvider.RoutePatientMessages.PatientMessages) 
				{
					// Each entry is cast to PatientMessage, so the list is expected to hold only
					// that type.
					PatientMessagesToUserGroup.PatientMessage oPatientMessage = (PatientMessagesToUserGroup.PatientMessage)o;
					if (oPatientMessage.MessageTypeUid == messageTypeUid && 
						oPatientMessage.MessageSubTypeUid == messageSubTypeUid && 
						oPatientMessage.UserGroupUid != Guid.Empty) 
					{
						messageRoutingGroupUid = oPatientMessage.UserGroupUid;
						Found = true;
						break;
					}
				}
			}
			//find the practice settings' MessageRouting for this messageType and SubType
			if (!Found && oPracticeSetting != null && oPracticeSetting.RoutePatientMessages.PatientMessages.Count > 0)
			{
				foreach(PatientMessagesToUserGroup.PatientMessage o in oPracticeSetting.RoutePatientMessages.PatientMessages) 
				{
					if (o.MessageTypeUid == messageTypeUid && 
						o.MessageSubTypeUid == messageSubTypeUid && 
						o.UserGroupUid != Guid.Empty) 
					{
						messageRoutingGroupUid = o.UserGroupUid;
						Found = true;
						break;
					}
				}
			}
			if (!Found)
			{
				messageRoutingGroupUid = SystemGuid.Everyone;
			}
			return messageRoutingGroupUid;
		}

		/// <summary>
		/// Builds the message graph in the context without saving it. The graph is a Message whose
		/// header names the sender, a MessageUser that addresses the routing group rather than a
		/// single user (UserUid stays Guid.Empty), and a MessageSurvey holding an XML copy of the
		/// message. It returns the new MessageUid, which the caller reports once SaveChanges
		/// succeeds.
		/// </summary>
		private Guid SendPrmMessage(Guid personUid, Guid messageTypeUid, Guid messageSubTypeUid, Guid patientMessageUid, Guid messageRoutingGroupUid, Guid messageUrgencyUid, string sMessage, string sBrowserDate,string sBrowserTime, ObjectContext oc)
		{
			//find person name
			PersonFactory personFactory = new PersonFactory(oc);
			IEntityObjectList<Person> oPersons = personFactory.Find("PersonUid={0}", personUid.ToString());
			// The sender's name feeds both the header and the From block, and the person record is
			// assumed to exist.
			string PersonName = oPersons[0].Name;

			string Header = string.Empty;
			if (messageSubTypeUid == SystemGuid.PatientSubmitLoginAssistanceType)
			{
				Header = "Login Assistance is being requested by " + PersonName;
			}
			else 
			{
				Header = "Portal message from " + PersonName;
			}

			MessageFactory fact = new MessageFactory(oc);
			Message oMessage = fact.CreateObject();

			oMessage.CreatedByUid = personUid;
			oMessage.PersonUid = personUid;
			oMessage.MessageTypeUid = messageTypeUid;
			oMessage.MessageSubTypeUid = messageSubTypeUid;
			if (patientMessageUid != Guid.Empty) 
			{
				oMessage.ParentMessageUid = patientMessageUid;
			}
			oMessage.Header = Header;
			oMessage.MessageUrgencyUid = messageUrgencyUid;
			oMessage.AutoComplete = false;
			oMessage.LastModifiedDate = System.DateTime.Now;
			oMessage.LastModifiedByUid = personUid;

			MessageUserFactory fact3 = new MessageUserFactory(oc);
			MessageUser oMessageUser = fact3.CreateObject();
			oMessageUser.UserUid = Guid.Empty;
			// The MessageUser and MessageSurvey are tied to the message through its MessageUid, so
			// the message must be created before them.
			oMessageUser.MessageUid = oMessage.MessageUid;
			oMessageUser.UserGroupUid = messageRoutingGroupUid;
			oMessageUser.LastModifiedDate = System.DateTime.Now;
			oMessageUser.LastModifiedByUid = personUid;

			//insert message
			MessageSurveyFactory fact2 = new MessageSurveyFactory(oc);
			MessageSurvey oMessageSurvey = fact2.CreateObject();
			oMessageSurvey.MessageUid = oMessage.MessageUid;
			XmlDocument doc = null;
			MemoryStream stream = null;
			XmlTextWriter writer = null;

			try {
				doc = new XmlDocument();
				stream = new MemoryStream();
				writer = new XmlTextWriter(stream, System.Text.Encoding.Unicode);

				//using saved message
				writer.WriteStartDocument();
				writer.WriteComment(" Patient Message ");
				writer.WriteStartElement("Message");
				// A browser-supplied date and time are stored exactly as sent. When either is
				// absent, the server's LastModifiedDate is used instead, formatted as MM/dd/yyyy
				// or as a 12-hour time with AM or PM, such as 03:05:09 PM.
				if (!string.IsNullOrEmpty(sBrowserDate))
				{
					writer.WriteElementString("SentDate", sBrowserDate);
				}
				else
				{
					writer.WriteElementString("SentDate", oMessage.LastModifiedDate.ToString("MM/dd/yyyy"));
				}

				if (!string.IsNullOrEmpty(sBrowserTime))
				{
					writer.WriteElementString("SentTime", sBrowserTime);
				}
				else
				{
					writer.WriteElementString("SentTime", oMessage.LastModifiedDate.ToString("hh:mm:ss tt"));
				}
				// Empty uids are written as empty elements rather than as the all-zero guid text,
				// while the name lookups fall back to Unknown.
				writer.WriteElementString("ParentMessageUid", (oMessage.ParentMessageUid != Guid.Empty)? oMessage.ParentMessageUid.ToString() : string.Empty);
				writer.WriteStartElement("MessageType");
				writer.WriteElementString("MessageTypeUid", (messageTypeUid != Guid.Empty) ? messageTypeUid.ToString() : string.Empty);
				writer.WriteElementString("MessageTypeText", GetMessageTypeText(messageTypeUid, oc));
				writer.WriteEndElement();
				writer.WriteStartElement("MessageSubType");
				writer.WriteElementString("MessageSubTypeUid", (messageSubTypeUid != Guid.Empty) ? messageSubTypeUid.ToString() : string.Empty);
				writer.WriteElementString("MessageSubTypeText", GetMessageSubTypeText(messageSubTypeUid, oc));
				writer.WriteEndElement();
				writer.WriteStartElement("MessageUrgency");
				writer.WriteElementString("MessageUrgencyUid", (messageUrgencyUid != Guid.Empty)? messageUrgencyUid.ToString() : string.Empty);
				writer.WriteElementString("MessageUrgencyText", GetMessageUrgencyText(messageUrgencyUid, oc));
				writer.WriteEndElement();

				//from
				writer.WriteStartElement("From");
				writer.WriteElementString("FromIsPerson", "True");
				writer.WriteElementString("FromUid", personUid.ToString());
				writer.WriteElementString("FromName", PersonName);
				writer.WriteEndElement();

				//to
				writer.WriteStartElement("To");
				writer.WriteElementString("ToIsPerson", "False");
				writer.WriteElementString("ToUid", messageRoutingGroupUid.ToString());
				writer.WriteElementString("ToName", GetUserGroupText(messageRoutingGroupUid, oc));
				writer.WriteEndElement();

				writer.WriteStartElement("MessageHeader");
				writer.WriteElementString("Text", oMessage.Header);
				writer.WriteEndElement();
				writer.WriteStartElement("MessageBody");
				// EncodeMessage turns line breaks into <br /> markers. Because WriteElementString
				// escapes text, they are stored as escaped text inside the element, not as child
				// elements.
				writer.WriteElementString("Text", EncodeMessage(sMessage));
				writer.WriteEndElement();

				writer.WriteEndElement();
				writer.WriteEndDocument();
				// The writer and stream are flushed and the stream is rewound before loading;
				// otherwise XmlDocument.Load would start at the end of the stream and find no
				// content.
				writer.Flush();
				stream.Flush();
				stream.Position = 0;					
				doc.Load(stream);
				writer.Close();

				// OuterXml serialises the loaded document back to a string, and that string is
				// what the survey row stores.
				oMessageSurvey.MessageXml = doc.OuterXml;
				oMessageSurvey.LastModifiedByUid = personUid;
				oMessageSurvey.LastModifiedDate = System.DateTime.Now;
			}catch(System.Exception ex) {
				throw ex;
			}finally {
				// The writer and stream are disposed even when building the XML fails, and the
				// exception is passed on so that the caller's catch produces the error response.
				writer.Dispose();
				stream.Dispose();
				doc = null;
			}

			return oMessage.MessageUid;
		}

		private string EncodeMessage(string sMessage)
		{
			string nMessage = sMessage;

			// Platform line breaks are replaced first so each becomes a single <br />, and the
			// second pass catches bare line feeds. For example, where NewLine is a carriage return
			// plus line feed, a\r\nb\nc becomes a<br />b<br />c.
			nMessage = nMessage.Replace(Environment.NewLine.ToString(), "<br />");
			nMessage = nMessage.Replace("\n", "<br />");

			return nMessage;
		}

		/// <summary>
		/// This lookup and the three below return the Name of the first row whose uid matches, or
		/// Unknown when no row matches.
		/// </summary>
		private string GetMessageTypeText(Guid messageTypeUid, ObjectContext oc)
		{
			string MessageTypeText = "Unknown";

			ListMessageTypeFactory fact = new ListMessageTypeFactory(oc);
			IEntityObjectList<ListMessageType> oMessageTypes = fact.Find("MessageTypeUid={0}", messageTypeUid);
			if (oMessageTypes != null && oMessageTypes.Count > 0) 
			{
				MessageTypeText = oMessageTypes[0].Name;
			}

			return MessageTypeText;
		}

		private string GetMessageSubTypeText(Guid messageSubTypeUid, ObjectContext oc)
		{
			string MessageSubTypeText = "Unknown";

			ListMessageSubTypeFactory fact = new ListMessageSubTypeFactory(oc);
			IEntityObjectList<ListMessageSubType> oMessageSubTypes = fact.Find("MessageSubTypeUid={0}", messageSubTypeUid);
			if (oMessageSubTypes != null && oMessageSubTypes.Count > 0) 
			{
				MessageSubTypeText = oMessageSubTypes[0].Name;
			}

			return MessageSubTypeText;
		}

		private string GetMessageUrgencyText(Guid messageUrgencyUid, ObjectContext oc)
		{
			string MessageSubTypeText = "Unknown";

			ListMessageUrgencyFactory fact = new ListMessageUrgencyFactory(oc);
			IEntityObjectList<ListMessageUrgency> oMessageUrgencys = fact.Find("MessageUrgencyUid={0}", messageUrgencyUid);
			if (oMessageUrgencys != null && oMessageUrgencys.Count > 0)
			{
				MessageSubTypeText = oMessageUrgencys[0].Name;
			}

			return MessageSubTypeText;
		}

		private string GetUserGroupText(Guid userGroupUid, ObjectContext oc)
		{
			string UserGroupText = "Unknown";

			ListUserGroupFactory fact = new ListUserGroupFactory(oc);
			IEntityObjectList<ListUserGroup> oListUserGroups = fact.Find("UserGroupUid={0}", userGroupUid);
			if (oListUserGroups != null && oListUserGroups.Count > 0) 
			{
				UserGroupText = oListUserGroups[0].Name;
			}

			return UserGroupText;
		}
	}
}
