/*
 * Turns a patient's history into output elements written through the shared `writer`, from two
 * kinds of input. One is a patient-history XML node whose sections are found under a
 * caller-supplied XPath prefix. The other is a list of `PatientHistory` records that are grouped,
 * filtered by private-visit options and visit access, and flattened by `GatherHistoryFields`. Each
 * section that opens an element with `WriteStartElement` closes it before the next section writes.
 * Its `FormatElementFromNodeList` and `FormatElementListFromNodeList` calls still run when the
 * section's Collection node is absent.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO.Compression;
using System.Windows.Forms;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;
using Neo.Core;
using Neo.Framework;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework;

namespace cyviRix.FrameworkBO.Util
{
	public partial class EnglishTextFormatter : cyviRix.Framework.Service.SecuredSyncTask
	{
		/// <summary>
		/// Writes one `SurgicalHistories` wrapper when `SurgicalHistory/Collection` exists under
		/// `prefix`, with one `SurgicalHistory` entry per `CollectionItem`. The list-style output
		/// from `SurgicalHistory/List` is produced whether or not the Collection node was found.
		/// </summary>
		private void GetPatientSurgicalHistory(XmlNode patientHistoryNode, string prefix)
		{
			// The list is reused for every item and cleared at the start of each loop. It holds
			// alternating name/value pairs such as `Surgery`, the surgery text, `Active`, its
			// value.
			List<string> fields = new List<string>();
			XmlNode surgicalHistoryNode = patientHistoryNode.SelectSingleNode(prefix + "SurgicalHistory/Collection");
			if (surgicalHistoryNode != null)
			{
				writer.WriteStartElement(UnPublishedFields.SurgicalHistories.ToString());
				// `ChangeDate` goes on the wrapper element, not on the entries, so it is read once
				// from the Collection node.
				XmlAttribute attribute = surgicalHistoryNode.Attributes["ChangeDate"];
				if (attribute != null)
				{
					writer.WriteAttributeString("ChangeDate", attribute.InnerText);
				}
				XmlNodeList nodeList = surgicalHistoryNode.SelectNodes("CollectionItem");
				foreach (XmlNode node in nodeList)
				{
					// Without this clear, each entry would also carry the pairs of every earlier
					// item.
					fields.Clear();
					attribute = node.Attributes["Surgery"];
					if (attribute != null)
					{
						fields.Add("Surgery");
						fields.Add(attribute.InnerText);
					}
					attribute = node.Attributes["Active"];
					if (attribute != null)
					{
						fields.Add("Active");
						fields.Add(attribute.InnerText);
					}
					attribute = node.Attributes["RecordDateTime"];
					if (attribute != null)
					{
						fields.Add("RecordDateTime");
						fields.Add(attribute.InnerText);
					}
					attribute = node.Attributes["Timeframe"];
					if (attribute != null)
					{
						fields.Add("Timeframe");
						fields.Add(attribute.InnerText);
					}
					// Unlike the other attributes, `Notes` is always added to every entry, with an
					// empty value when the attribute is missing.
					attribute = node.Attributes["Notes"];
					fields.Add("Notes");
					if (attribute != null)
					{
						fields.Add(attribute.InnerText);
					}
					else
						fields.Add("");
					FormatElement(UnPublishedFields.SurgicalHistory.ToString(), "", fields);
				}
				// Closes the `SurgicalHistories` element opened above. It must stay inside the
				// null check so that starts and ends stay paired.
				writer.WriteEndElement();
			}
			FormatElementFromNodeList(patientHistoryNode, prefix + "SurgicalHistory/List", FieldNames.SurgicalHistory.ToString());
			FormatElementListFromNodeList(patientHistoryNode, prefix + "SurgicalHistory/List", FieldNames.SurgicalHistoryList.ToString());
		}
		/// <summary>
		/// Handles the drug, food and environment allergy sections in that fixed order. Each
		/// section's optional Collection goes to `FormatAllergyHistories` with its own wrapper and
		/// entry names, then to the two list formatters for its `List` path. The input path segment
		/// `EnvtAllergy` maps to the output names `EnvironmentAllergyHistories` and
		/// `EnvironmentAllergyHistory`.
		/// </summary>
		private void GetPatientAllergyHistory(XmlNode patientHistoryNode, string prefix)
		{
			XmlNode allergyNode = patientHistoryNode.SelectSingleNode(prefix + "DrugAllergy/Collection");
			if (allergyNode != null)
			{
				FormatAllergyHistories(allergyNode, "DrugAllergyHistories", "DrugAllergyHistory");
			}
			FormatElementFromNodeList(patientHistoryNode, prefix + "DrugAllergy/List", FieldNames.DrugAllergy.ToString());
			FormatElementListFromNodeList(patientHistoryNode, prefix + "DrugAllergy/List", FieldNames.DrugAllergyList.ToString());
			
			allergyNode = patientHistoryNode.SelectSingleNode(prefix + "FoodAllergy/Collection");
			if (allergyNode != null)
			{
				FormatAllergyHistories(allergyNode, "FoodAllergyHistories", "FoodAllergyHistory");
			}
			FormatElementFromNodeList(patientHistoryNode, prefix + "FoodAllergy/List", FieldNames.FoodAllergy.ToString());
			FormatElementListFromNodeList(patientHistoryNode, prefix + "FoodAllergy/List", FieldNames.FoodAllergyList.ToString());
			
			allergyNode = patientHistoryNode.SelectSingleNode(prefix + "EnvtAllergy/Collection");
			if (allergyNode != null)
			{
				FormatAllergyHistories(allergyNode, "EnvironmentAllergyHistories", "EnvironmentAllergyHistory");
			}
			FormatElementFromNodeList(patientHistoryNode, prefix + "EnvtAllergy/List", FieldNames.EnvtAllergy.ToString());
			FormatElementListFromNodeList(patientHistoryNode, prefix + "EnvtAllergy/List", FieldNames.EnvtAllergyList.ToString());
		}
		/// <summary>
		/// Social history is a question-and-answer section. The whole section is passed to
		/// `FormatQandAHistory` with its wrapper, entry and list field names.
		/// </summary>
		private void GetPatientSocialHistory(XmlNode patientHistoryNode, string prefix)
		{
			FormatQandAHistory(patientHistoryNode, prefix + "SocialHistory", "SocialHistories", "SocialHistory", FieldNames.SocialHistory.ToString(), FieldNames.SocialHistoryList.ToString());
		}
		/// <summary>
		/// Specialty history reads the `SpecialtyQAndA` path but writes `SpecialtyHistories` and
		/// `SpecialtyHistory` elements.
		/// </summary>
		private void GetPatientSpecialtyHistory(XmlNode patientHistoryNode, string prefix)
		{
			FormatQandAHistory(patientHistoryNode, prefix + "SpecialtyQAndA", "SpecialtyHistories", "SpecialtyHistory", FieldNames.SpecialtyQAndA.ToString(), FieldNames.SpecialtyQAndAList.ToString());
		}
		/// <summary>
		/// Same shape as the surgical section, but the wrapper and entry names are literal strings.
		/// Here `Notes` is added only when present.
		/// </summary>
		private void GetPatientFamilyHistory(XmlNode patientHistoryNode, string prefix)
		{
			List<string> fields = new List<string>();
			XmlNode familyHistoryNode = patientHistoryNode.SelectSingleNode(prefix + "FamilyHistory/Collection");
			if (familyHistoryNode != null)
			{
				writer.WriteStartElement("FamilyHistories");
				XmlAttribute attribute = familyHistoryNode.Attributes["ChangeDate"];
				if (attribute != null)
				{
					writer.WriteAttributeString("ChangeDate", attribute.InnerText);
				}
				XmlNodeList nodeList = familyHistoryNode.SelectNodes("CollectionItem");
				foreach (XmlNode node in nodeList)
				{
					fields.Clear();
					attribute = node.Attributes["Relationship"];
					if (attribute != null)
					{
						fields.Add("Relationship");
						fields.Add(attribute.InnerText);
					}
					attribute = node.Attributes["Disease"];
					if (attribute != null)
					{
						fields.Add("Disease");
						fields.Add(attribute.InnerText);
					}
					attribute = node.Attributes["RecordDateTime"];
					if (attribute != null)
					{
						fields.Add("RecordDateTime");
						fields.Add(attribute.InnerText);
					}
					// An `Active` pair is emitted only when `Alive` reads "deceased", compared
					// case-insensitively through `ToLower`. Its value is the attribute text
					// itself, for example "Deceased", so living relatives get no `Active` pair at
					// all.
					attribute = node.Attributes["Alive"];
					if (attribute != null && attribute.InnerText.ToLower().Equals("deceased"))
					{
						fields.Add("Active");
						fields.Add(attribute.InnerText);
					}
					attribute = node.Attributes["Notes"];
					if (attribute != null)
					{
						fields.Add("Notes");
						fields.Add(attribute.InnerText);
					}
					FormatElement("FamilyHistory", "", fields);
				}
				writer.WriteEndElement();
			}
			FormatElementFromNodeList(patientHistoryNode, prefix + "FamilyHistory/List", FieldNames.FamilyHistory.ToString());
			FormatElementListFromNodeList(patientHistoryNode, prefix + "FamilyHistory/List", FieldNames.FamilyHistoryList.ToString());
		}
		/// <summary>
		/// Infection history is delegated whole to `FormatQandAHistory`.
		/// </summary>
		private void GetPatientInfectionHistory(XmlNode patientHistoryNode, string prefix)
		{
			FormatQandAHistory(patientHistoryNode, prefix + "InfectionHistory", "InfectionHistories", "InfectionHistory", FieldNames.InfectionHistory.ToString(), FieldNames.InfectionHistoryList.ToString());
		}
		/// <summary>
		/// The `GeneticScreening` input path is written as `GeneticScreens` and `GeneticScreen`
		/// elements.
		/// </summary>
		private void GetPatientGeneticScreening(XmlNode patientHistoryNode, string prefix)
		{
			FormatQandAHistory(patientHistoryNode, prefix + "GeneticScreening", "GeneticScreens", "GeneticScreen", FieldNames.GeneticScreening.ToString(), FieldNames.GeneticScreeningList.ToString());
		}
		/// <summary>
		/// Writes one collection element for the records in `patientHistoryList` that belong to
		/// `groupUid`. A record is kept when it has no visit, or its visit is not private or
		/// private visits are enabled, and the current user can access its visit. If no record
		/// passes, nothing at all is written.
		/// </summary>
		private void FormatHistoryCollection(IEntityObjectList<PatientHistory> patientHistoryList,
			Guid groupUid,
			string collectionTitle,
			string entryTitle,
			string questionName,
			string answerName)
		{
			List<string> fields = new List<string>();
			// Stays true until the first kept record. The wrapper element is opened lazily then,
			// so empty groups produce no element.
			bool bFindField = true;
			foreach (PatientHistory historyRecord in patientHistoryList)
			{
				if (historyRecord.HistoryGroupUid.Equals(groupUid))
				{
					if (historyRecord.Visit == null || historyRecord.Visit.VisitTypeUid != SystemGuid.VisitType_Private || rpnOptions.ShowPrivateVisits)
					{
						if (historyRecord.Visit == null || DoesCurrentUserHaveAccessToVisit(historyRecord.Visit))
						{
							if (bFindField)
							{
								writer.WriteStartElement(collectionTitle);
								// The wrapper's `ChangeDate` comes from the first kept record's
								// `ActiveDate` only, in list order.
								FormatDateTimeAttributeString("ChangeDate", historyRecord.ActiveDate);
								AddFilteredByAccessPermissionRemark(patientHistoryList, groupUid);
								bFindField = false;
							}
							// Always returns six strings in the order question, active, record
							// date, answer, notes, display order, so indexes 0 to 5 are safe here.
							List<string> fieldsItem = GatherHistoryFields(historyRecord);
							fields.Clear();
							// Only non-empty values become pairs. The question and answer labels
							// come from the caller, so one method serves every question-and-answer
							// group.
							if (fieldsItem[0].Length > 0)
							{
								fields.Add(questionName);
								fields.Add(fieldsItem[0]);
							}
							if (fieldsItem[1].Length > 0)
							{
								fields.Add("Active");
								fields.Add(fieldsItem[1]);
							}
							if (fieldsItem[2].Length > 0)
							{
								fields.Add("RecordDateTime");
								fields.Add(fieldsItem[2]);
							}
							if (fieldsItem[3].Length > 0)
							{
								fields.Add(answerName);
								fields.Add(fieldsItem[3]);
							}
							// A record from a private visit always gets a `Notes` pair, even with
							// empty notes, so that `privateBanner` is shown. For example, empty
							// notes yield just the banner text.
							if (fieldsItem[4].Length > 0 || (historyRecord.Visit != null && historyRecord.Visit.VisitTypeUid == SystemGuid.VisitType_Private))
							{
								fields.Add("Notes");
								string notes = fieldsItem[4];
								if (notes.Length < 1)
								{
									notes = "";
								}
								if (historyRecord.Visit != null && historyRecord.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
								{
									fields.Add(privateBanner + fieldsItem[4]);
								}
								else
								{
									fields.Add(fieldsItem[4]);
								}
							}
							if (fieldsItem[5].Length > 0)
							{
								fields.Add("DisplayOrder");
								fields.Add(fieldsItem[5]);
							}
							FormatElement(entryTitle, "", fields);
						}
					}
				}
			}
			// Closes the wrapper only if it was opened, keeping writer start and end calls
			// balanced.
			if (!bFindField)
			{
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// item[0] = question
		/// item[1] = active
		/// item[2] = RecordDateTime
		/// item[3] = answer
		/// item[4] = notes
		/// item[5] = displayOrder
		/// </summary>
		private List<string> GatherHistoryFields(PatientHistory historyRecord)
		{
			// If the record has no detail rows, this list gets nothing in the branch below and is
			// padded to six empty strings at the end.
			List<string> fields = new List<string>(6);
			if (historyRecord.PatientHistoryDetailPatientHistory != null && historyRecord.PatientHistoryDetailPatientHistory.Count > 0)
			{
				// The question name is taken from the first detail row only. The other values are
				// aggregated across all rows.
				PatientHistoryDetail phd = historyRecord.PatientHistoryDetailPatientHistory[0];
				fields.Add(phd.QuestionName);
				if (historyRecord.IsActive)
					fields.Add("True");
				else
					fields.Add("False");
				// Although it starts at `DateTime.MinValue`, the loop keeps the largest
				// `RecordDateTime` seen, so it ends as the latest detail time.
				DateTime minRecordDateTime = DateTime.MinValue;
				StringBuilder answer = new StringBuilder();
				StringBuilder notes = new StringBuilder();
				StringBuilder displayOrder = new StringBuilder();
				foreach (PatientHistoryDetail detail in historyRecord.PatientHistoryDetailPatientHistory)
				{
					if (detail.Question != null)
					{
						// Display orders of all rows that have a question are concatenated as
						// text. For example, rows with orders 3 and 12 give "312".
						displayOrder.Append(detail.Question.DisplayOrder.ToString());
					}
					if (detail.RecordDateTimeNull != null)
					{
						if (detail.RecordDateTime.CompareTo(minRecordDateTime) > 0)
						{
							minRecordDateTime = detail.RecordDateTime;
						}
					}
					// Non-empty answers are joined with "; ". For the family-history group, a
					// denied answer gets the prefix "Denies ", so the answers "Diabetes" (denied)
					// and "Asthma" become "Denies Diabetes; Asthma".
					if (!string.IsNullOrEmpty(detail.AnswerName))
					{
						if (answer.Length > 0)
						{
							answer.Append("; ");
						}
						if (detail.Question != null && detail.Question.HistoryGroupUid == SystemGuid.HistoryGroupFamilyHistory && detail.Denies)
						{
							answer.Append("Denies ");
						}
						answer.Append(detail.AnswerName);
					}
				}
				if (!string.IsNullOrEmpty(historyRecord.Notes))
				{
					if (notes.Length > 0)
					{
						notes.Append("; ");
					}
					notes.Append(historyRecord.Notes);
				}
				// The record's `ActiveDate` wins when it is later than every detail time.
				// Otherwise the latest detail time is used if one was set, or an empty string if
				// none was. The result is formatted with `ToShortDateString`, which uses the
				// current culture.
				if (historyRecord.ActiveDate.CompareTo(minRecordDateTime) > 0)
					fields.Add(historyRecord.ActiveDate.ToShortDateString());
				else if (minRecordDateTime.CompareTo(DateTime.MinValue) > 0)
					fields.Add(minRecordDateTime.ToShortDateString());
				else
					fields.Add("");
				if (answer.Length > 0)
					fields.Add(answer.ToString());
				else
					fields.Add("");
				if (notes.Length > 0)
					fields.Add(notes.ToString());
				else
					fields.Add("");
				if (displayOrder.Length > 0)
					fields.Add(displayOrder.ToString());
				else
					fields.Add("");
			}
			// Pads to exactly six entries so callers can index 0 to 5 without checks, including
			// for records with no details.
			while (fields.Count < 6)
			{
				fields.Add("");
			}
			return fields;
		}

		/// <summary>
		/// Writes one `UserDefinedHistories` wrapper covering every history group outside the
		/// built-in set. Each such group gets one `UserDefinedHistory` element whose text joins its
		/// kept records with "; ". Records are filtered by the same private-visit and access rules
		/// as `FormatHistoryCollection`.
		/// </summary>
		private void FormatUserDefinedHistoryCollection(IEntityObjectList<PatientHistory> patientHistoryList)
		{
			List<Guid> historyGroupUidList = GetUserDefinedHistoryUids(patientHistoryList);
			if (historyGroupUidList.Count > 0)
			{
				writer.WriteStartElement("UserDefinedHistories");
				ListHistoryGroupFactory groupFactory = new ListHistoryGroupFactory(objectContext);
				foreach (Guid uid in historyGroupUidList)
				{
					// The group is looked up by uid through `objectContext`. Only its `Name` is
					// used, as the `HistoryName` pair.
					ListHistoryGroup group = groupFactory.FindObject(uid);
					StringBuilder allEntries = new StringBuilder();
					//sorted list to keep the entry in order
					SortedList<string, string> historyList = new SortedList<string, string>();
					// Random suffixes are used only to make duplicate display-order keys distinct,
					// so that `SortedList.Add` does not throw on an existing key.
					Random random = new Random();
					foreach (PatientHistory historyRecord in patientHistoryList)
					{
						if (historyRecord.HistoryGroupUid.Equals(uid))
						{
							if (historyRecord.Visit == null || historyRecord.Visit.VisitTypeUid != SystemGuid.VisitType_Private || rpnOptions.ShowPrivateVisits)
							{
								if (historyRecord.Visit == null || DoesCurrentUserHaveAccessToVisit(historyRecord.Visit))
								{
									List<string> fieldsItem = GatherHistoryFields(historyRecord);
									// The builder is reused for each record, so it is reset before
									// building that record's text.
									allEntries.Length = 0;
									// An entry reads "Question--Answer", then " notes " if any
									// notes exist. A record with question "Diet", answer "Vegan"
									// and no notes or date becomes "Diet--Vegan".
									if (fieldsItem[0].Length > 0)
									{
										allEntries.Append(fieldsItem[0]);
										allEntries.Append("--");
									}
									if (fieldsItem[3].Length > 0)
									{
										allEntries.Append(fieldsItem[3]);
									}
									if (fieldsItem[4].Length > 0)
									{
										allEntries.Append(" ");
										allEntries.Append(fieldsItem[4]);
										allEntries.Append(" ");
									}
									// The active or inactive word is shown only inside the
									// "(Recorded: ...)" suffix. A record without a date therefore
									// shows no active state.
									if (fieldsItem[2].Length > 0)
									{
										allEntries.Append(" (Recorded: ");
										allEntries.Append(fieldsItem[2]);
										if (fieldsItem[1].Length > 0)
										{
											if (fieldsItem[1].Equals("True"))
											{
												allEntries.Append(" active");
											}
											else if (fieldsItem[1].Equals("False"))
											{
												allEntries.Append(" inactive");
											}
										}
										allEntries.Append(")");
									}
									if (historyRecord.Visit != null && historyRecord.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
									{
										allEntries.Append(" " + privateBanner);
									}
									if (allEntries.Length > 0)
									{
										// Keys are display-order strings, so entries are ordered
										// by string comparison, and "10" sorts before "9". An
										// empty display order is also a valid key.
										if (historyList.ContainsKey(fieldsItem[5]))
											historyList.Add(fieldsItem[5] + random.Next().ToString(),
												allEntries.ToString());
										else
											historyList.Add(fieldsItem[5], allEntries.ToString());
									}
								}
							}
						}
					}
					// Groups whose records were all filtered out produce no element. The wrapper
					// is still written, because it depends only on the uid list.
					if (historyList.Count > 0)
					{
						List<string> fields = new List<string>();
						fields.Add("HistoryName");
						fields.Add(group.Name);
						allEntries.Length = 0;
						foreach (KeyValuePair<string, string> pair in historyList)
						{
							if (allEntries.Length > 0)
							{
								allEntries.Append("; ");
							}
							allEntries.Append(pair.Value);
						}
						FormatElement("UserDefinedHistory", allEntries.ToString(), fields);
					}
				}
				writer.WriteEndElement();
			}
		}
		/// <summary>
		/// Collects the distinct `HistoryGroupUid` values of the records that are not among the
		/// fourteen built-in groups listed below. They are returned in the order they first appear
		/// in `patientHistoryList`.
		/// </summary>
		private List<Guid> GetUserDefinedHistoryUids(IEntityObjectList<PatientHistory> patientHistoryList)
		{
			List<Guid> uidList = new List<Guid>();
			List<Guid> groupList = new List<Guid>();
			groupList.Add(SystemGuid.HistoryGroupDrugAllergy);
			groupList.Add(SystemGuid.HistoryGroupEnvironmentAllergy);
			groupList.Add(SystemGuid.HistoryGroupFoodAllergy);
			groupList.Add(SystemGuid.HistoryGroupFamilyHistory);
			groupList.Add(SystemGuid.HistoryGroupGeneticScreening);
			groupList.Add(SystemGuid.HistoryGroupImmunizationHistory);
			groupList.Add(SystemGuid.HistoryGroupInfectionHistory);
			groupList.Add(SystemGuid.HistoryGroupMedicalHistory);
			groupList.Add(SystemGuid.HistoryGroupMedicationHistory);
			groupList.Add(SystemGuid.HistoryGroupMenstrualHistory);
			groupList.Add(SystemGuid.HistoryGroupPregnancyHistory);
			groupList.Add(SystemGuid.HistoryGroupSocialHistory);
			groupList.Add(SystemGuid.HistoryGroupSpecialtyHistory);
			groupList.Add(SystemGuid.HistoryGroupSurgicalHistory);
			foreach (PatientHistory historyRecord in patientHistoryList)
			{
				if (!groupList.Contains(historyRecord.HistoryGroupUid) && !uidList.Contains(historyRecord.HistoryGroupUid))
				{
					uidList.Add(historyRecord.HistoryGroupUid);
				}
			}
			return uidList;
		}
		/// <summary>
		/// Reads `HistoryComment` directly under the node, without a prefix. It writes a
		/// `PatientHistoryComments` element with the optional date attributes and the first
		/// comment's text, then emits that same text again as the `HxComment` field.
		/// </summary>
		private void GetPatientHistoryComment(XmlNode patientHistoryNode)
		{
			XmlNode node = patientHistoryNode.SelectSingleNode("HistoryComment");
			if (node == null)
			{
				return;
			}
			writer.WriteStartElement(UnPublishedFields.PatientHistoryComments.ToString());
			XmlAttribute attribute = node.Attributes["ActiveDate"];
			if (attribute != null)
			{
				writer.WriteAttributeString("ActiveDate", attribute.InnerText);
			}
			attribute = node.Attributes["LastModifiedDate"];
			if (attribute != null)
			{
				writer.WriteAttributeString("LastModifiedDate", attribute.InnerText);
			}
			XmlNodeList commentList = node.SelectNodes("PatientHistoryComment");
			// Only the first `PatientHistoryComment` child is used; any later ones are ignored.
			if (commentList != null && commentList.Count > 0)
			{
				writer.WriteElementString("PatientHistoryComment", commentList[0].InnerText);
			}
			
			// The element is closed before `FormatElement` runs, so the `HxComment` output is
			// written after the comments element rather than inside it.
			writer.WriteEndElement();
			if (commentList != null && commentList.Count > 0)
			{
				FormatElement(FieldNames.HxComment.ToString(), commentList[0].InnerText);
			}
		}
		/// <summary>
		/// The immunization, menstrual and pregnancy sections share one pattern. The section node
		/// under `prefix` goes to `FormatTableElementAsReceived` with an element name and a display
		/// title, followed by the two list formatters for its `List` path.
		/// </summary>
		private void GetPatientImmunizationHistory(XmlNode patientHistoryNode, string prefix)
		{
			FormatTableElementAsReceived(patientHistoryNode, prefix + "ImmunizationHistory", "PatientImmunizationHistory", "Immunization History");
			FormatElementFromNodeList(patientHistoryNode, prefix + "ImmunizationHistory/List", FieldNames.ImmunizationHistory.ToString());
			FormatElementListFromNodeList(patientHistoryNode, prefix + "ImmunizationHistory/List", FieldNames.ImmunizationHistoryList.ToString());
		}
		/// <summary>
		/// Menstrual history follows the same table-then-lists pattern as immunization history.
		/// </summary>
		private void GetPatientMenstrualHistory(XmlNode patientHistoryNode, string prefix)
		{
			FormatTableElementAsReceived(patientHistoryNode, prefix + "MenstrualHistory", "PatientMenstrualHistory", "Menstrual History");
			FormatElementFromNodeList(patientHistoryNode, prefix + "MenstrualHistory/List", FieldNames.MenstrualHistory.ToString());
			FormatElementListFromNodeList(patientHistoryNode, prefix + "MenstrualHistory/List", FieldNames.MenstrualHistoryList.ToString());
		}
		/// <summary>
		/// Pregnancy history follows the same table-then-lists pattern as immunization history.
		/// </summary>
		private void GetPatientPregnancyHistory(XmlNode patientHistoryNode, string prefix)
		{
			FormatTableElementAsReceived(patientHistoryNode, prefix + "PregnancyHistory", "PatientPregnancyHistory", "Pregnancy History");
			FormatElementFromNodeList(patientHistoryNode, prefix + "PregnancyHistory/List", FieldNames.PregnancyHistory.ToString());
			FormatElementListFromNodeList(patientHistoryNode, prefix + "PregnancyHistory/List", FieldNames.PregnancyHistoryList.ToString());
		}
	}
}
