/*
 * Builds parts of an XML sync document from a visit's vitals, medications, health maintenance
 * rules and patient messages, writing elements through the shared writer field. Each Get/Format
 * method writes in place, so the order in which callers invoke them sets the order of elements in
 * the output. Each WriteStartElement in these methods has its WriteEndElement in the same method.
 * Messages are fetched for the patient, sorted by last-modified date and filtered to top-level
 * ones, then written by FormatSingleMessage together with any children listed in their source
 * document. GetMostRecentNote is the one method that returns its result instead of writing it.
 */
using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.DravaTo.Messages;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace cyviRix.FrameworkBO.Util
{
	public partial class EnglishTextFormatter : SecuredSyncTask
	{
		/// <summary>
		/// Returns an empty ArrayList for null or empty input, or when the newest note has empty
		/// text. Otherwise it returns three positional entries in this order: the note text
		/// (string), its ChangeDate (DateTime) and its ChangedBy value (Guid). Callers must read
		/// them by index.
		/// </summary>
		private ArrayList GetMostRecentNote( string documentText )
		{
			var noteTuple = new ArrayList();
			var mostRecentNote = string.Empty;
			var changedByUid = string.Empty;
			XmlDocument xmldoc = new XmlDocument();

			if ( documentText == null || documentText.Length == 0 )
				return noteTuple;
			xmldoc.LoadXml( documentText );

			// Starting at DateTime.MinValue lets any parsed date win the first comparison. Because
			// the test is a strict greater-than, the first note in document order is kept when two
			// dates are equal.
			DateTime changeDateTime = DateTime.MinValue;
			// Only the children of the document's first child node are scanned, and each of them
			// must carry both ChangeDate and ChangedBy attributes.
			foreach ( XmlNode noteNode in xmldoc.ChildNodes[0] )
			{
				XmlAttribute changeDateNode = noteNode.Attributes["ChangeDate"];
				XmlAttribute changedByNode = noteNode.Attributes["ChangedBy"];
				// DateTime.Parse uses the current culture and throws FormatException on text it
				// cannot read.
				DateTime currentDate = DateTime.Parse( changeDateNode.Value );
				if ( currentDate > changeDateTime )
				{
					// Only one trailing CRLF is removed, so "Note\r\n" becomes "Note" while
					// "Note\r\n\r\n" keeps one CRLF.
					if ( noteNode.InnerText.EndsWith( "\r\n" ) )
					{
						mostRecentNote = noteNode.InnerText.Substring( 0, noteNode.InnerText.Length - 2 );
					}
					else
					{
						mostRecentNote = noteNode.InnerText;
					}
					changedByUid = changedByNode.Value;
					changeDateTime = currentDate;
				}
			}
			// When the newest note has empty text, the result stays empty even though a date was
			// found.
			if ( mostRecentNote.Length > 0 )
			{
				noteTuple.Add( mostRecentNote );
				noteTuple.Add( changeDateTime );
				// ChangedBy must be GUID text, or the Guid constructor throws FormatException.
				noteTuple.Add( new Guid( changedByUid ) );
			}
			return noteTuple;
		}

		// Format vitals from the xmlnode.
		private void GetVitalsInfo( XmlNode visitNode )
		{
			// Each call passes the same field name as both the source path and the output name.
			this.FormatElementFromNode( visitNode, FieldNames.VitalsWeight.ToString(), FieldNames.VitalsWeight.ToString() );
			this.FormatElementFromNode( visitNode, FieldNames.VitalsHeight.ToString(), FieldNames.VitalsHeight.ToString() );
			this.FormatElementFromNode( visitNode, FieldNames.VitalsBMI.ToString(), FieldNames.VitalsBMI.ToString() );
			this.FormatElementFromNode( visitNode, FieldNames.VitalsHeadCircumference.ToString(), FieldNames.VitalsHeadCircumference.ToString() );
			this.FormatElementFromNode( visitNode, FieldNames.VitalsTemperature.ToString(), FieldNames.VitalsTemperature.ToString() );
			this.FormatElementFromNode( visitNode, FieldNames.VitalsRespirationRate.ToString(), FieldNames.VitalsRespirationRate.ToString() );
			this.FormatElementFromNode( visitNode, FieldNames.VitalsSpO2.ToString(), FieldNames.VitalsSpO2.ToString() );
			this.FormatElementFromNode( visitNode, FieldNames.VitalsSittingHeartRate.ToString(), FieldNames.VitalsSittingHeartRate.ToString() );
			this.FormatElementFromNode( visitNode, FieldNames.VitalsStandingHeartRate.ToString(), FieldNames.VitalsStandingHeartRate.ToString() );
			this.FormatElementFromNode( visitNode, FieldNames.VitalsSupineHeartRate.ToString(), FieldNames.VitalsSupineHeartRate.ToString() );
			this.FormatElementFromNode( visitNode, FieldNames.VitalsBloodPressure.ToString(), FieldNames.VitalsBloodPressure.ToString() );
			this.FormatCommentNode( visitNode, FieldNames.VitalsComment.ToString(), FieldNames.VitalsComment.ToString() );

			// Imperial is the default when no options object is set; metric is used only when
			// VitalsAsMetrics is true.
			bool isImperial = true;

			if ( this.rpnOptions != null )
			{
				isImperial = !this.rpnOptions.VitalsAsMetrics;
			}

			// Both the list form and the paragraph form read the same chosen parent element, so
			// they always share one unit system.
			if ( isImperial )
			{
				this.FormatVitalsFromTable( visitNode, "VisitVitalsFlow" );
				this.FormatVitalsParagraphFromTable( visitNode, "VisitVitalsFlow" );
			}
			else
			{
				this.FormatVitalsFromTable( visitNode, "VisitVitalsFlowMetric" );
				this.FormatVitalsParagraphFromTable( visitNode, "VisitVitalsFlowMetric" );
			}
		}

		/// <summary>
		/// Writes one VitalSigns element holding one VitalSign per row, with the row's column texts
		/// joined by two spaces. A blank column that follows text throws away what was gathered so
		/// far. For example, the columns "Weight", "150", "", "152" yield only "152". A blank
		/// column at the start adds nothing.
		/// </summary>
		private void FormatVitalsFromTable( XmlNode currentNode, string parentNode )
		{ 
			// The path is relative to currentNode. When there is no Table, nothing is written, not
			// even an empty VitalSigns element.
			var tableNode = currentNode.SelectSingleNode( "" + parentNode + "/Table" );
			if ( tableNode != null )
			{
				this.writer.WriteStartElement( "VitalSigns" );
				StringBuilder columnValues = new StringBuilder();
				XmlNodeList rowList = tableNode.SelectNodes( "Row" );
				foreach ( XmlNode rowNode in rowList )
				{
					// The buffer is reset for each row so that text from one row never carries
					// into the next.
					columnValues.Length = 0; // clear text in string.
					XmlNodeList columnList = rowNode.SelectNodes( "Column" );
					foreach ( XmlNode columnNode in columnList )
					{
						if ( columnValues.Length > 0 && columnNode.InnerText.Trim().Length == 0 )
						{
							columnValues.Length = 0; // clear text in string.
							continue; // look like this is a new section of vitalflows.
						}
						if ( columnValues.Length > 0 )
						{
							columnValues.Append( "  " );
						}
						columnValues.Append( columnNode.InnerText );
					}
					// A row whose columns are all blank produces no VitalSign element.
					if ( columnValues.Length > 0 )
					{
						this.FormatElement( "VitalSign", columnValues.ToString() );
					}
				}
				this.writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Treats the table as a grid in which column 0 of each row names a vital and each later
		/// column is one collection. Each collection becomes "Collected: name -- " followed by
		/// "rowName value; " for each non-blank cell and newlineInXml. All collections go into a
		/// single VitalsParagraph. For example, the rows ["Weight","150"] and ["Pulse",""] with a
		/// second header named "Visit" give "Collected: Visit -- Weight 150; " and a newline.
		/// </summary>
		private void FormatVitalsParagraphFromTable( XmlNode currentNode, string parentNode )
		{
			var tableNode = currentNode.SelectSingleNode( "" + parentNode + "/Table" );
			if ( tableNode != null )
			{
				StringBuilder columnValues = new StringBuilder();
				var rowNames = new List<string>();
				XmlNodeList rowList = tableNode.SelectNodes( "Row" );
				foreach ( XmlNode rowNode in rowList )
				{
					XmlNodeList columnList = rowNode.SelectNodes( "Column" );
					// Every row needs at least one Column, and rowNames keeps row order so
					// combineNumber can index it below.
					rowNames.Add( columnList[0].InnerText );
				}

				XmlNodeList headerList = tableNode.SelectNodes( "Header" );
				bool isFirstHeader = true;
				int columnNumberOffset = 1;
				// The first Header is skipped because it labels the name column, and
				// columnNumberOffset starts at 1 to match. Each row therefore needs a Column at
				// every offset up to the number of headers minus one.
				foreach ( XmlNode headerNode in headerList )
				{
					if ( isFirstHeader )
					{
						isFirstHeader = false;
						continue;
					}
					columnValues.Append( "Collected: " );
					XmlAttribute currentAttribute = headerNode.Attributes["Name"];
					// Without a Name attribute, the values follow "Collected: " directly.
					if ( currentAttribute != null )
					{
						columnValues.Append( currentAttribute.Value );
						columnValues.Append( " -- " );
					}
					int combineNumber = 0;
					foreach ( XmlNode rowNode in rowList )
					{
						XmlNodeList columnList = rowNode.SelectNodes( "Column" );
						string columnValue = columnList[columnNumberOffset].InnerText;
						if ( columnValue.Trim().Length > 0 )
						{
							columnValues.Append( rowNames[combineNumber] );
							columnValues.Append( " " );
							columnValues.Append( columnValue );
							columnValues.Append( "; " );
						}
						// combineNumber advances even for blank cells, so row names stay aligned
						// with their rows.
						combineNumber++;
					}
					columnValues.Append( this.newlineInXml );
					columnNumberOffset++;
				}
				// The element is written even when no header follows the first one, and in that
				// case its text is empty.
				this.FormatElement( "VitalsParagraph", columnValues.ToString() );
			}
		}

		// Get Current Medication nodes from the xml node.
		private void GetCurrentMedicationInfo( XmlNode rootNode, bool generateHistory, string prefix )
		{
			// The prefix is prepended to each relative path, so the same method can read
			// medication data rooted under different element names.
			this.FormatElementFromNode( rootNode, ""+prefix+"CurrentMedication/FormattedText", FieldNames.CurrentMedicationParagraph.ToString() );
			this.FormatElementFromNode( rootNode, ""+prefix+"CurrentMedication/FormattedList", FieldNames.CurrentMedicationList.ToString() );
			if ( generateHistory )
			{
				this.FormatElementFromNodeList( rootNode, ""+prefix+"MedicationHistory/List", FieldNames.MedicationHistory.ToString() );
				this.FormatElementListFromNodeList( rootNode, ""+prefix+"MedicationHistory/List", FieldNames.MedicationHistoryList.ToString() );

				// This section is out of RPN base code.
				// Treat it separately as normal element in the sync file.
				XmlNodeList currentNodes = rootNode.SelectNodes( ""+prefix+"MedicationHistory/List/Item" );
				if ( currentNodes != null )
				{
					this.writer.WriteStartElement( "HistoricalMedications" );
					// ChangeDate here holds a fixed label, not a date.
					this.writer.WriteAttributeString( "ChangeDate", "Medication History" );
					foreach ( XmlNode currentNode in currentNodes )
					{
						this.FormatElement( "HistoricalMedication", currentNode.InnerText );
					}
					this.writer.WriteEndElement();
				}

				// The date argument is today's date from ToShortDateString, formatted in the
				// current culture.
				this.FormatElementCollectionFromList( rootNode, ""+prefix+"CurrentMedication/FormattedList", "CurrentMedications", "CurrentMedication", System.DateTime.Now.ToShortDateString() );
			}
			else
			{
				// This branch reads ActivlanleRiationBeforeVisit without the prefix and writes no
				// date.
				this.FormatElementCollectionFromList( rootNode, "ActivlanleRiationBeforeVisit/FormattedList", "CurrentMedications", "CurrentMedication" );
			}
		}

		// This section is out of RPN based code.
		// Treat it separately as normal element in the sync file.
		private void GetHealthMaintenanceInfo( XmlNode patientHistoryNode )
		{
			// columnValues holds alternating name/value pairs for FormatElement. A rule with both
			// attributes gives ["Name", name, "DueDate", due].
			var columnValues = new List<string>();
			var currentNode = patientHistoryNode.SelectSingleNode( "HealthMaintenanceRules" );
			if ( currentNode != null )
			{
				// The wrapper element is written only when HealthMaintenanceRules exists, and its
				// ChangeDate is copied only when that attribute is present.
				this.writer.WriteStartElement( EnglishTextFormatter.UnPublishedFields.HealthMaintenanceRules.ToString() );
				XmlAttribute currentAttribute = currentNode.Attributes["ChangeDate"];
				if ( currentAttribute != null )
				{
					this.writer.WriteAttributeString( "ChangeDate", currentAttribute.InnerText );
				}
				XmlNodeList currentNodes = currentNode.SelectNodes( "HealthMaintenanceRule" );
				foreach ( XmlNode childNode in currentNodes )
				{
					// The list is cleared for each rule so that attributes from the previous rule
					// do not carry over.
					columnValues.Clear();
					currentAttribute = childNode.Attributes["Name"];
					if ( currentAttribute != null )
					{
						columnValues.Add( "Name" );
						columnValues.Add( currentAttribute.InnerText );
					}
					currentAttribute = childNode.Attributes["DueDate"];
					if ( currentAttribute != null )
					{
						columnValues.Add( "DueDate" );
						columnValues.Add( currentAttribute.InnerText );
					}
					// A rule with neither attribute is still written, with an empty pair list.
					this.FormatElement( UnPublishedFields.HealthMaintenanceRule.ToString(), "", columnValues );
				}
				this.writer.WriteEndElement();
			}
		}

		// This section is out of RPN base code.
		// Treat it separately as normal element in the sync file.
		private void GetMessageInfo()
		{
			// When NeedMessageInfo is false, nothing is written and no messages are fetched.
			if ( !this.NeedMessageInfo() )
			{
				return;
			}
			var messageFactory = new MessageFactory( this.objectContext );
			// The patient's messages are fetched with the patient uid passed as a string
			// parameter.
			var messages = messageFactory.FetchEntityList( "LoadMessagesForRPN", new object[] { "@PatientUid", this.patientUid.ToString() } );
			// The ascending sort puts the oldest message first in the sync output.
			messages.Sort( "LastModifiedDate", SortDirection.Ascending );
			// Passing Guid.Empty makes each message written from here carry its own uid.
			this.FormatMessages( messages, Guid.Empty );
		}

		// Process each message node.
		private void FormatMessages( IEntityObjectList<Message> messages, Guid parentMessageUid )
		{
			// The Messages wrapper is opened only when the first message passes the filter, so no
			// empty wrapper is ever written.
			bool isFirstOne = true;

			if ( messages.Count > 0 )
			{
				foreach ( Message message in messages )
				{
					bool isIdLoginMessage = message.MessageSubTypeUid == SystemGuid.PremiumPortalGeneralQuestionMessageSubType;

					// Identity login messages do not have parent, but does not need to publish to RPN.
					// The exception is ID Login bidirectional message.
					if ( !isIdLoginMessage && message.ParentMessageUid != Guid.Empty )
					{
						// Messages that have a parent are skipped at the top level; they are
						// written only through their parent's ChildMessages list below.
						// General-question messages pass this filter whatever their parent.
						continue;
					}

					if ( isFirstOne )
					{
						this.writer.WriteStartElement( UnPublishedFields.Messages.ToString() );
						isFirstOne = false;
					}
					// Each message's standard data document is loaded by its uid, and its Message
					// node drives the output.
					var messageDocument = this.GetContentSourceDocument( "Message Standard Data", message.MessageUid );
					var currentNode = messageDocument.SelectSingleNode( "Message" );
					if ( currentNode != null )
					{
						// A general-question message is written on its own with its own uid, and
						// its ChildMessages are not followed.
						if ( message.MessageSubTypeUid == SystemGuid.PremiumPortalGeneralQuestionMessageSubType )
						{
							this.FormatSingleMessage( currentNode, message, Guid.Empty );
						}
						else
						{
							this.FormatSingleMessage( currentNode, message, parentMessageUid );
							// Children listed in the parent's source document are matched by uid
							// against the fetched list, and only matches are written. Each match
							// is written as a sibling Message from the child node. Since
							// GetMessageInfo passes Guid.Empty, each child is tagged with its own
							// uid.
							XmlNodeList childNodes = messageDocument.SelectNodes( "Message/ChildMessages/Message" );
							if ( childNodes != null && childNodes.Count > 0 )
							{
								foreach ( XmlNode childNode in childNodes )
								{
									var currentAttribute = childNode.Attributes["MessageUid"];
									for ( int i = 0; i < messages.Count; i++ )
									{
										// The MessageUid attribute text must parse as a GUID,
										// because it is parsed again on each comparison.
										if ( messages[i].MessageUid == new Guid( currentAttribute.InnerText ) )
										{
											this.FormatSingleMessage( childNode, messages[i], parentMessageUid );
										}
									}
								}
							}
						}
					}
				}
				// The wrapper is closed only if it was opened, which keeps the writer's element
				// nesting balanced.
				if ( !isFirstOne )
				{
					this.writer.WriteEndElement();
				}
			}
		}
		// Process a single message.
		private void FormatSingleMessage( XmlNode messageNode, Message message, Guid parentMessageUid )
		{
			// columnValues is reused for each attachment's name/value pair further down.
			var columnValues = new List<string>();
			this.writer.WriteStartElement( UnPublishedFields.Message.ToString() );
			// A non-empty parentMessageUid replaces the message's own uid in the MessageUid
			// attribute.
			if ( parentMessageUid == Guid.Empty )
			{
				this.writer.WriteAttributeString( "MessageUid", message.MessageUid.ToString() );
			}
			else
			{
				this.writer.WriteAttributeString( "MessageUid", parentMessageUid.ToString() );
			}
			// The six optional attributes below are each written only when their source node
			// exists. They must all come before the first child element, because XmlWriter accepts
			// attributes only before element content.
			this.writer.WriteAttributeString( "ChangeDate", message.LastModifiedDate.ToString( this.dateFormatNumbers ) );
			XmlNode currentNode = messageNode.SelectSingleNode( "CreatedOnDate/MonthDayYearTime" );
			if ( currentNode != null )
			{
				this.writer.WriteAttributeString( "MessageCreatedDate", currentNode.InnerText );
			}
			currentNode = messageNode.SelectSingleNode( "CreatedByNames/CreatedByLastCommaFirstName" );
			if ( currentNode != null )
			{
				this.writer.WriteAttributeString( "MessageCreatedBy", currentNode.InnerText );
			}
			currentNode = messageNode.SelectSingleNode( "CompletedDate/MonthDayYearTime" );
			if ( currentNode != null )
			{
				this.writer.WriteAttributeString( "MessageCompletedDate", currentNode.InnerText );
			}
			currentNode = messageNode.SelectSingleNode( "CompletedByNames/CompletedByLastCommaFirstName" );
			if ( currentNode != null )
			{
				this.writer.WriteAttributeString( "MessageCompletedBy", currentNode.InnerText );
			}
			currentNode = messageNode.SelectSingleNode( "Type" );
			if ( currentNode != null )
			{
				this.writer.WriteAttributeString( "TypeName", currentNode.InnerText );
			}
			currentNode = messageNode.SelectSingleNode( "AssignedTo" );
			if ( currentNode != null )
			{
				this.writer.WriteAttributeString( "AssignedTo", currentNode.InnerText );
			}

			var messageText = new StringBuilder();

			// The header text comes first, then newlineInXml, then the body text.
			currentNode = messageNode.SelectSingleNode( "Header" );
			if ( currentNode != null )
			{
				messageText.Append( currentNode.InnerText );
				messageText.Append( this.newlineInXml );
			}
			currentNode = messageNode.SelectSingleNode( "Text" );

			// If there is no Text tag, get the Intelichart Message XML to populate
			// the message body. This will allow PRM and RPN to see the patient input
			if ( currentNode == null )
			{
				// A missing type or type name skips the fallback. The "Premium" test is an
				// ordinal, case-sensitive match.
				if ( message.MessageType?.Name?.Contains( "Premium" ) == true )
				{
					var text = this.GetIntelichartMessageText( message );
					// Newlines become "<br/>" markers, which matches the markup BoldMessageText
					// adds.
					text = text?.Replace( "\n", "<br/>" );

					if ( !string.IsNullOrEmpty( text ) )
						messageText.Append( text );
				}
			}

			// The default "Nothing happened" text is not written to the sync file.
			if ( currentNode != null && currentNode.InnerText != "Nothing happened" )
			{
				// The body from the Text node is appended after any header.
				messageText.Append( currentNode.InnerText );
			}
			// MessageBody is written even when it is empty.
			this.FormatElement( "MessageBody", messageText.ToString() );

			currentNode = messageNode.SelectSingleNode( "MessageNotes" );
			if ( currentNode != null )
			{
				var noteNodeList = currentNode.SelectNodes( "Collection/CollectionItem" );
				// Each note becomes a MessageNote element with optional uid, date and author
				// attributes, and its text ends with newlineInXml.
				foreach ( XmlNode noteNode in noteNodeList )
				{
					this.writer.WriteStartElement( "MessageNote" );
					var currentAttribute = noteNode.Attributes["MessageNoteUid"];
					if ( currentAttribute != null )
					{
						this.writer.WriteAttributeString( "MessageNoteUid", currentAttribute.InnerText );
					}
					currentAttribute = noteNode.Attributes["CreatedDate"];
					if ( currentAttribute != null )
					{
						this.writer.WriteAttributeString( "CreatedDate", currentAttribute.InnerText );
					}
					currentAttribute = noteNode.Attributes["CreatedBy"];
					if ( currentAttribute != null )
					{
						this.writer.WriteAttributeString( "CreatedBy", currentAttribute.InnerText );
					}
					this.FormatElement( "MessageNoteText", noteNode.InnerText + this.newlineInXml );
					this.writer.WriteEndElement();
				}
			}
			currentNode = messageNode.SelectSingleNode( "MessageAA" );
			if ( currentNode != null )
			{
				// The approval and rejection fields are read from paths relative to messageNode,
				// inside the MessageAA wrapper.
				this.writer.WriteStartElement( "MessageAA" );
				this.FormatElementFromNode( messageNode, "MessageAA/MessageApproved", UnPublishedFields.MessageApproved.ToString() );
				this.FormatElementFromNode( messageNode, "MessageAA/MessageRejected", UnPublishedFields.MessageRejected.ToString() );
				var attachmentNodes = messageNode.SelectNodes( "MessageAA/MessageAAAttachment" );
				if ( attachmentNodes != null && attachmentNodes.Count > 0 )
				{
					foreach ( XmlNode attachmentNode in attachmentNodes )
					{
						// Attachments without an AttachmentUid attribute are skipped.
						var currentAttribute = attachmentNode.Attributes["AttachmentUid"];
						if ( currentAttribute != null )
						{
							columnValues.Clear();
							columnValues.Add( "AttachmentUid" );
							columnValues.Add( currentAttribute.InnerText );
							this.FormatElement( "MessageAAAttachment", "Attachment Item", columnValues );
						}
					}
				}
				this.writer.WriteEndElement();
			}
			// This closes the Message element opened at the start of the method.
			this.writer.WriteEndElement();
		}

		/// <summary>
		/// Gets the xml representation of the message and parses out the message contents.
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		private string GetIntelichartMessageText( Message message )
		{
			// Returns null when there is no survey message or its XML is empty. Otherwise it
			// parses the XML, takes the text at MessageBody/Text under the root, and passes it to
			// BoldMessageText with the subtype. A missing Text element gives a null value, which
			// BoldMessageText turns into "".
			if (
                message.MessageSurveyMessage == null || 
                string.IsNullOrEmpty( message.MessageSurveyMessage.MessageXml ) 
			)
			{
				return null;
			}

			// Only this exact declaration text is removed before parsing.
			string xml = message.MessageSurveyMessage.MessageXml.Replace( "<?xml version=\"1.0\"?>", "" );

			XElement messageElement = XElement.Parse( xml );
			XElement messageTextElement = messageElement.XPathSelectElement( "./MessageBody/Text" );
			return this.BoldMessageText( messageTextElement?.Value, message.MessageSubTypeUid );
		}

		/// <summary>
		/// Picks one of three markups by the body's prefix or the subtype, checked in that order.
		/// Bodies starting with the login app name get a replacement heading, with bold running up
		/// to the dash routing line. General-question bodies are filtered and given a heading.
		/// Bodies starting with "From: " get bold from after the app name up to "Patient: ". Any
		/// other body, or any body missing its markers, is returned unchanged.
		/// </summary>
		private string BoldMessageText( string sMessageBody, Guid messageSubTypeUid )
		{
			const string AppNameLogin = "Patient Portal Message";
			const string hdrNameRoute = "-------------------------";

			const string fromLine = "From: ";
			const string patientLine = "Patient: ";

			if ( string.IsNullOrEmpty( sMessageBody ) )
			{
				return "";
			}

			string generalQuestionMessageText = null;

			if ( sMessageBody.StartsWith( AppNameLogin ) )
			{
				// ID Login Message
				string boldMessage = sMessageBody.Insert( AppNameLogin.Length, "<b>" );

				// Replace rewrites every occurrence of the app name, not just the first one.
				boldMessage = boldMessage.Replace( AppNameLogin, "Message From Premium Patient Portal to PRM<br/>" );

				//bold the part up to the routing hdr
				int nIndex = boldMessage.IndexOf( hdrNameRoute );
				// The index is searched in the modified string. When it is not found, or is at
				// position 0, the original body is returned.
				if ( nIndex <= 0 )
					return sMessageBody;

				return boldMessage.Insert( nIndex, "</b>" );
			}
			else if ( messageSubTypeUid == SystemGuid.PremiumPortalGeneralQuestionMessageSubType )
			{
                // Strip the From and To content out of the body of the general question to match the older message type.
                generalQuestionMessageText = IcMessageContentFilter.SeparateGeneralTextFromBody( sMessageBody );
                // The heading is prepended to the filtered text with two line-break markers.
                generalQuestionMessageText = "Message from PRM to Premium Patient Portal<br/><br/>" + generalQuestionMessageText;
				return generalQuestionMessageText;
			}
			else //the original Intelichart message that are sent to patients don't have headers for from to patient, and the header
				// line is a special characters that might not appear in some browsers
			if ( sMessageBody.StartsWith( fromLine ) )
			{
				//dont do anything if we dont have a proper SentToPatient message
				int nIndex = sMessageBody.IndexOf( AppNameLogin );
				// Bodies starting with "From: " that lack the app name are returned unchanged.
				if ( nIndex < 0 )
					return sMessageBody;

				// Bold opens immediately after the app name.
				string boldMessage = sMessageBody.Insert( nIndex + AppNameLogin.Length, "<b>" );

				//bold the part up to the patient line
				int rtnIndex = boldMessage.IndexOf( patientLine );
				// Bold closes before "Patient: ". When that line is missing, the original body is
				// returned.
				if ( rtnIndex <= 0 )
					return sMessageBody;

				return boldMessage.Insert( rtnIndex, "</b>" );
			}

			// Bodies that match none of the three cases are returned unchanged.
			return sMessageBody;
		}

		/// <summary>
		/// Chooses the body source by MessageTypeUid, and the first matching branch wins. Typed
		/// branches write only when their typed sub-object is non-null; otherwise nothing is
		/// written. Survey and authorization messages use Header. AA messages use Notes and fall
		/// back to Header when Notes or the sub-object is null. With no MessageType, nothing is
		/// written. Each call passes the message uid as the third argument.
		/// </summary>
		private void FormatMessageBody( Message message )
		{
			if ( message.MessageType != null )
			{
				if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.ANMessageType )	&& message.MessageANMessage != null )
				{
					this.FormatRtfString( message.MessageANMessage.Note, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.TaskMessageType ) && message.MessageTaskMessage != null )
				{
					this.FormatRtfString( message.MessageTaskMessage.Note, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.TCMessageType ) && message.MessageTCMessage != null )
				{
					this.FormatRtfString( message.MessageTCMessage.Reason, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.HL7MessageType ) && message.MessageHL7Message != null )
				{
					this.FormatRtfString( message.MessageHL7Message.ReviewNotes, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.RxMessageType ) && 	message.MessageRxMessage != null )
				{
					this.FormatRtfString( message.MessageRxMessage.Body, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.RxRefillMessageType ) && message.MessageRxRefillMessage != null )
				{
					this.FormatRtfString( message.MessageRxRefillMessage.Body, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.ERxRefillMessageType ) && message.MessageERxRefillRequestMessage != null )
				{
					this.FormatRtfString( message.MessageERxRefillRequestMessage.Body, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.ClaimErrorMessageType ) && message.MessageClaimErrorMessage != null )
				{
					this.FormatRtfString( message.MessageClaimErrorMessage.Notes, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.SurveyMessageType ) && message.MessageSurveyMessage != null )
				{
					this.FormatRtfString( message.Header, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.ERxEligibilityMessageType ) && message.MessageeRxEligibilityMessage != null )
				{
					this.FormatRtfString( message.MessageeRxEligibilityMessage.Body, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.ERxMedicationHistoryMessageType ) && message.MessageeRxMedicationHistoryMessage != null )
				{
					this.FormatRtfString( message.MessageeRxMedicationHistoryMessage.Body, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.CollectionMessageMessageType ) && message.MessageCollectionMessage != null )
				{
					this.FormatRtfString( message.MessageCollectionMessage.Notes, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.InstantMessageMessageType ) && message.MessageInstantMessageMessage != null )
				{
					// The instant-message body comes from the nested conversation text.
					this.FormatRtfString( message.MessageInstantMessageMessage.InstantMessage.Conversation, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.AuthorizationMessageType ) )
				{
					this.FormatRtfString( message.Header, "MessageBody", message.MessageUid.ToString() );
				}
				else if ( message.MessageType.MessageTypeUid.Equals( SystemGuid.AAMessageType ) )
				{
					if ( message.MessageAAMessage == null ||
						message.MessageAAMessage.Notes == null )
					{
						this.FormatRtfString( message.Header, "MessageBody", message.MessageUid.ToString() );
					}
					else
					{
						this.FormatRtfString( message.MessageAAMessage.Notes, "MessageBody", message.MessageUid.ToString() );
					}
				}
			}
		}
	}
}
