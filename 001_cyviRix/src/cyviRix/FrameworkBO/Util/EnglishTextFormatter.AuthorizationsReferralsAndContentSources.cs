/*
 * Writes parts of an outgoing message as XML through the shared writer field: case authorizations
 * with their service code sets and linked diagnoses, per-insurance authorization details,
 * pharmacies and phones, visit attachments and referral providers copied from a source visit node,
 * and phone lists parsed from text. Most Format methods open an element, write attributes and then
 * child elements, and close it, so each call must be made while the writer sits inside the parent
 * element. Helpers also run a content source named by type and return its saved output, dump XML
 * text to a file, and turn escaped newline, tab and pre markers into plain text.
 */
using Framework.Activation;
using FrameworkBO.Util.DataFormatters;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
namespace cyviRix.FrameworkBO.Util
{
	public partial class EnglishTextFormatter : SecuredSyncTask
	{
		public enum AccountResponsibleOnly
		{
			TotalBalanceInCollection,
			MinimumPaymentAmount,
			PaymentDueDate,
			LastPaymentReceivedDate,
			LastPaymentAmount,
			PatientsInCollectionList,
			AccountsInCollectionList,
			SuperbillsInCollectionList,
			CurrentCollectionFee
		};

		/// <summary>
		/// Writes one MessageAuthorization element. The patient case and authorization names are
		/// written only when both the case authorization and its patient case exist.
		/// </summary>
		private void FormatMessageAuthorization(MessageAuthorization messageAuthorization)
		{
			writer.WriteStartElement(UnPublishedFields.MessageAuthorization.ToString());
			if (messageAuthorization.CaseAuthorization != null && messageAuthorization.CaseAuthorization.PatientCase != null)
			{
				writer.WriteAttributeString("PatientCaseName", messageAuthorization.CaseAuthorization.PatientCase.Name);
				if (messageAuthorization.CaseAuthorization.Name != null)
				{
					writer.WriteAttributeString("CaseAuthorizationName", messageAuthorization.CaseAuthorization.Name);
				}
			}
			// With no case authorization the element is closed empty here, before any property of
			// the missing object is read.
			if (messageAuthorization.CaseAuthorization == null)
			{
				writer.WriteEndElement();
				return;
			}
			// InitialVisitNum is omitted when it is DB null and also when it is zero or negative.
			if (!messageAuthorization.CaseAuthorization.IsDBNullValue("InitialVisitNum") && messageAuthorization.CaseAuthorization.InitialVisitNum > 0)
			{
				writer.WriteAttributeString("InitialVisitNum", messageAuthorization.CaseAuthorization.InitialVisitNum.ToString());
			}
			if (!messageAuthorization.CaseAuthorization.IsDBNullValue("AuthorizationExpirationDate"))
			{
				writer.WriteAttributeString("AuthorizationExpirationDate", messageAuthorization.CaseAuthorization.AuthorizationExpirationDate.ToShortDateString());
			}
			if (!messageAuthorization.CaseAuthorization.IsDBNullValue("Notes") && messageAuthorization.CaseAuthorization.Notes.Length > 0)
			{
				writer.WriteAttributeString("CaseAuthorizationNotes", messageAuthorization.CaseAuthorization.Notes);
			}
			// The numbers 1, 2 and 3 are matched against an insurance's DisplayOrder in
			// FormatAuthorizationDetail. All attributes of MessageAuthorization must already be
			// written at this point, because XmlWriter rejects attributes once child content has
			// started.
			FormatAuthorizationDetail(messageAuthorization.CaseAuthorization.PrimaryAuthorizationCode, 1, "Primary", messageAuthorization);
			FormatAuthorizationDetail(messageAuthorization.CaseAuthorization.SecondaryAuthorizationCode, 2, "Secondary", messageAuthorization);
			FormatAuthorizationDetail(messageAuthorization.CaseAuthorization.TertiaryAuthorizationCode, 3, "Tertiary", messageAuthorization);
			// One builder is reused for every service code and every diagnosis text, and it is
			// cleared by setting Length to zero before each use.
			StringBuilder tempBuilder = new StringBuilder();
			foreach (RelCaseAuthorizationCodeSet relCaseAuthorizationCodeSet in messageAuthorization.CaseAuthorization.RelCaseAuthorizationCodeSetCaseAuthorization)
			{
				writer.WriteStartElement(UnPublishedFields.ServiceCode.ToString());
				tempBuilder.Length = 0;
				// A row linked to a named code set uses that name. Otherwise the procedures in the
				// group are joined as "(code)description" with semicolons, for example
				// "(A1)First;(B2)Second".
				if (relCaseAuthorizationCodeSet.CaseAuthorizationCodeSetUid != Guid.Empty)
				{
					tempBuilder.Append(relCaseAuthorizationCodeSet.CaseAuthorizationCodeSet.Name);
				}
				else
				{
					IEntityObjectList<RelProcedureCaseAuthorizationCodeSet> listForProceduresInGroup = relCaseAuthorizationCodeSet.RelProcedureCaseAuthorizationCodeSetRelCaseAuthorizationCodeSet.Find("RelCaseAuthorizationCodeSetUid = {0}", relCaseAuthorizationCodeSet.RelCaseAuthorizationCodeSetUid);
					if (listForProceduresInGroup.Count > 0)
					{
						foreach (RelProcedureCaseAuthorizationCodeSet rpcacs in listForProceduresInGroup)
						{
							if (tempBuilder.Length == 0)
							{
								tempBuilder.Append("(" + rpcacs.Procedure.Code + ")" + rpcacs.Procedure.ShortDescription);
							}
							else
							{
								tempBuilder.Append(";(" + rpcacs.Procedure.Code + ")" + rpcacs.Procedure.ShortDescription);
							}
						}
					}
				}
				// CodeList is written even when it is empty, which happens when there is no named
				// set and no procedures.
				writer.WriteAttributeString("CodeList", tempBuilder.ToString());
				if (!relCaseAuthorizationCodeSet.IsDBNullValue("AuthorizationCode"))
				{
					writer.WriteAttributeString("AuthorizationCode", relCaseAuthorizationCodeSet.AuthorizationCode);
				}
				if (!relCaseAuthorizationCodeSet.IsDBNullValue("Units"))
				{
					writer.WriteAttributeString("Units", relCaseAuthorizationCodeSet.Units.ToString());
				}
				// DateTime.MinValue marks a missing expiration date here, while the other optional
				// fields are checked with IsDBNullValue.
				if (relCaseAuthorizationCodeSet.ExpirationDate != DateTime.MinValue)
				{
					writer.WriteAttributeString("ExpirationDate", relCaseAuthorizationCodeSet.ExpirationDate.ToShortDateString());
				}
				if (relCaseAuthorizationCodeSet.RelCaseAuthorizationDxCodeSetRelCaseAuthorizationCodeSet != null)
				{
					// Each linked diagnosis becomes an AssociatedCode child holding
					// "(Code9)description". CodeList has already been written, so clearing the
					// builder here does not change it.
					foreach (RelCaseAuthorizationDxCodeSet link in relCaseAuthorizationCodeSet.RelCaseAuthorizationDxCodeSetRelCaseAuthorizationCodeSet)
					{
						tempBuilder.Length = 0;
						tempBuilder.Append("(" + link.RelCaseAuthorizationDx.Diagnosis.Code9 + ")" + link.RelCaseAuthorizationDx.Diagnosis.CodeDescription);
						FormatElement(UnPublishedFields.AssociatedCode.ToString(), tempBuilder.ToString());
					}
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes nothing when the code is null or empty, or when the case authorization has no
		/// account period. Otherwise it writes Title and Code. AuthorizedBy, in the form "carrier
		/// corporation/plan name", comes from the first insurance whose DisplayOrder equals which,
		/// and it is left out when no insurance matches. The caller must make sure
		/// CaseAuthorization is non-null.
		/// </summary>
		private void FormatAuthorizationDetail(string code, int which, string title, MessageAuthorization messageAuthorization)
		{
			// Look at all primary, secondary and tertiary codes. If they existed, then include them.
			AccountPeriod accountPeriod = messageAuthorization.CaseAuthorization.AccountPeriod;
			AccountInsurance accountInsurance = null;
			if (code != null && code.Length > 0 && accountPeriod != null)
			{
				accountInsurance = accountPeriod.AccountInsuranceAccountPeriod.FindFirst("DisplayOrder = {0}", which);
				writer.WriteStartElement(UnPublishedFields.AuthorizationDetail.ToString());
				writer.WriteAttributeString("Title", title);
				writer.WriteAttributeString("Code", code);
				if (accountInsurance != null)
				{
					writer.WriteAttributeString("AuthorizedBy", accountInsurance.PersonInsurancePlan.InsurancePlan.InsuranceCarrier.Corporation.Name + "/" + accountInsurance.PersonInsurancePlan.InsurancePlan.Name);
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// The mappings list holds attribute names and values in alternating order: name, value,
		/// name, value.
		/// </summary>
		private void FormatMessagePhone(Phone phone)
		{
			// Format the phone information.
			var mappings = new List<string>();
			mappings.Add("PhoneNumber");
			mappings.Add(phone.PhoneNumber);
			mappings.Add("PhoneType");
			mappings.Add(phone.PhoneType);
			FormatElement(UnPublishedFields.Phone.ToString(), "", mappings);
		}

		// All address information included
		private void FormatMessagePharmacy(ListPharmacy pharmacy)
		{
			// Address1 and CityStateZip are written whenever there is an address, and Address2
			// only when it is non-empty. All attributes come before the Phone children.
			writer.WriteStartElement(UnPublishedFields.Pharmacy.ToString());
			writer.WriteAttributeString("Name", pharmacy.Name);
			if (pharmacy.Address != null)
			{
				Address address = pharmacy.Address;
				writer.WriteAttributeString("Address1", address.Address1);
				if (address.Address2 != null && address.Address2.Length > 0)
				{
					writer.WriteAttributeString("Address2", address.Address2);
				}
				writer.WriteAttributeString("CityStateZip", address.CityStateZipString);
			}
			// Each of the three phone slots that is set becomes its own Phone child, in slot
			// order.
			if (pharmacy.Phone1 != null)
			{
				FormatMessagePhone(pharmacy.Phone1);
			}
			if (pharmacy.Phone2 != null)
			{
				FormatMessagePhone(pharmacy.Phone2);
			}
			if (pharmacy.Phone3 != null)
			{
				FormatMessagePhone(pharmacy.Phone3);
			}
			writer.WriteEndElement();
		}

		// Find any attachments that are for this visit and add to the message if needed
		private void GetVisitAttachmentInfo(XmlNode visitNode)
		{
			// From each AttachmentGroup only Uid, LinkName and LinkDate are copied, and from each
			// Attachment only Uid and LinkType, each one only when present. Any other attribute is
			// dropped.
			XmlNode attachments = visitNode.SelectSingleNode("VisitAttachments");
			if (attachments != null)
			{
				writer.WriteStartElement(UnPublishedFields.VisitAttachments.ToString());
				XmlNodeList nodeList = attachments.SelectNodes("AttachmentGroup");
				foreach (XmlNode node in nodeList)
				{
					writer.WriteStartElement(UnPublishedFields.AttachmentGroup.ToString());
					XmlAttribute att = node.Attributes["Uid"];
					if (att != null)
					{
						writer.WriteAttributeString("Uid", att.InnerText);
					}
					att = node.Attributes["LinkName"];
					if (att != null)
					{
						writer.WriteAttributeString("LinkName", att.InnerText);
					}
					att = node.Attributes["LinkDate"];
					if (att != null)
					{
						writer.WriteAttributeString("LinkDate", att.InnerText);
					}
					XmlNodeList attachmentNodeList = node.SelectNodes("Attachment");
					foreach (XmlNode attachmentNode in attachmentNodeList)
					{
						writer.WriteStartElement(UnPublishedFields.Attachment.ToString());
						att = attachmentNode.Attributes["Uid"];
						if (att != null)
						{
							writer.WriteAttributeString("Uid", att.InnerText);
						}
						att = attachmentNode.Attributes["LinkType"];
						if (att != null)
						{
							writer.WriteAttributeString("LinkType", att.InnerText);
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			// Runs whether or not a VisitAttachments node was found.
			FormatElementFromNode(visitNode, FieldNames.AttachmentsToVisitList.ToString(), FieldNames.AttachmentsToVisitList.ToString());
		}

		/// <summary>
		/// For each provider in the referrals field, writes a ReferToProvider element with the
		/// name, the primary and secondary addresses that are set, phone or email, and the
		/// specialty. The visit node's ReferralProvidersList is then copied under the
		/// ReferToProvidersList name.
		/// </summary>
		private void FormatReferToProviders(XmlNode visitNode)
		{
			ArrayList referralList = new ArrayList();
			StringBuilder builder = new StringBuilder();
			writer.WriteStartElement(UnPublishedFields.ReferToProviders.ToString());
			foreach (Provider provider in referrals)
			{
				builder.Length = 0;
				builder.Append(provider.Person.FullNameFormal);
				if (provider.Specialty != null)
				{
					builder.Append(" (");
					builder.Append(provider.Specialty.Name);
					builder.Append(")");
				}
				referralList.Add(builder.ToString());
				writer.WriteStartElement(UnPublishedFields.ReferToProvider.ToString());
				FormatName("ReferTo", provider.Person);
				if (provider.Person.Address1 != null)
				{
					FormatAddress("ReferToPrimary", provider.Person.Address1);
				}
				if (provider.Person.Address2 != null)
				{
					FormatAddress("ReferToSecondary", provider.Person.Address2);
				}
				// Always include ReferTo phone or email
				FormatPhoneAndEmail("ReferTo", provider.Person);
				// The specialty element needs a non-empty name.
				if (provider.Specialty != null && provider.Specialty.Name != null && provider.Specialty.Name.Length > 0)
				{
					FormatElement("ReferToSpecialty", provider.Specialty.Name);
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			FormatElementFromNode(visitNode, "ReferralProvidersList", UnPublishedFields.ReferToProvidersList.ToString());
		}

		/// <summary>
		/// Copies every child of parent as an element of the same name with its text. When
		/// andOPSList is set, it also parses the listName child's text as "Type: number" entries
		/// separated by two spaces. For example, "Home: 555-1234  Work: 555-9876" gives type Home
		/// with number 555-1234 (i moves from 6 to end 14), then i becomes 16 and the second pass
		/// gives type Work with number 555-9876.
		/// </summary>
		private void FormatPhoneList(XmlNode parent, bool andOPSList, string listName)
		{
			if (parent == null || parent.ChildNodes == null)
			{
				return;
			}
			foreach (XmlNode node in parent.ChildNodes)
			{
				FormatElement(node.Name, node.InnerText);
			}
			if (andOPSList)
			{
				XmlNode workNode = parent.SelectSingleNode(listName);
				if (workNode != null)
				{
					writer.WriteStartElement("Phones");
					int i = 0;
					string list = workNode.InnerText;
					while (i < list.Length)
					{
						int splitLoc = list.IndexOf(":", i);
						// Text with no further colon ends the parse, so a trailing entry without a
						// type is dropped.
						if (splitLoc < 0)
						{
							break;
						}
						string phoneType = list.Substring(i, splitLoc - i);
						// Skips the colon and the one space after it. Math.Min keeps i inside the
						// string when the colon is the last character, which gives an empty
						// number.
						i = Math.Min(splitLoc + 2, list.Length);
						// Find separator if there is one
						int end = list.IndexOf("  ", i);
						if (end < 0)
						{
							end = list.Length;
						}
						string phoneNumber = list.Substring(i, end - i);
						var mappings = new List<string>();
						mappings.Add("PhoneNumber");
						mappings.Add(phoneNumber);
						mappings.Add("PhoneType");
						mappings.Add(phoneType);
						FormatElement(UnPublishedFields.Phone.ToString(), "", mappings);
						// Steps over the two-space separator. After the last entry, end is the
						// string length, so i goes past it and the loop stops.
						i = end + 2;
					}
					writer.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// Creates the content source from its type name, loads it with the object context and the
		/// given arguments, and returns what Save produces. rpnOptions is passed on only when it is
		/// set.
		/// </summary>
		private string CallContentSource(string contentSourceAQN, string fieldsDesired, Guid uid, string data,
							string passthruParms)
		{
			IContentSource source = TypeResolver.CreateInstance<IContentSource>(contentSourceAQN);
			// A filter needs to know the context of the data being processed and not the database.
			// The problem here is that a temporary query object was created and it will be reloaded
			// from the database as soon as it is used.
			// This will force it to NOT use the database.
			source.UseContextObjects = false;
			if (rpnOptions != null)
			{
				source.RPNOptions = rpnOptions;
			}
			source.Load(objectContext, fieldsDesired, uid, data, passthruParms);
			return source.Save();
		}

		private void SaveToFile(string xmltext, string name)
		{
			// The file name is the given name plus the current millisecond (0 to 999) plus ".xml".
			// For example, "dump" at millisecond 42 gives "dump42.xml".
			FileStream stream = CommonStorageLib.CreateFile(name + DateTime.Now.Millisecond.ToString() + ".xml");
			StreamWriter sw = new StreamWriter(stream);

			if (sw != null)
			{
				sw.Write(xmltext);
				sw.Close();
			}

			return;
		}

		/// <summary>
		/// Matches the tokens only in their entity-escaped form, so a literal "&lt;newline/&gt;"
		/// passes through unchanged. The pre markers are removed and the text between them is kept.
		/// </summary>
		private string ReplaceMarkup(string input)
		{
			// ReplaceControl <newline/> and <pre> key words
			string output = input.Replace(@"&lt;newline/&gt;", "\n");
			output = output.Replace(@"&lt;tab/&gt;", "\t");
			output = output.Replace(@"&lt;pre&gt;", "");
			output = output.Replace(@"&lt;/pre&gt;", "");
			return output;
		}
	}
}
