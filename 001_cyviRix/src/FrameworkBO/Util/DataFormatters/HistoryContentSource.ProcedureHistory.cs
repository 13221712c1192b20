/*
 * Builds the XML content for the patient history sections of a report and writes it through the
 * shared writer. Procedure history keeps the newest entry in each grouping and writes it twice: as
 * a text list and as a collection of name/value pairs. Medication history is written as plain
 * lists, and then once for each filter Guid found in fieldParameters as a sorted, grouped and
 * indented list with a change date. History comments are written as the current comment and, after
 * the visit is completed, an addendum of RTF entries. History tables get header widths as
 * percentages and one row per visible entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util;

namespace FrameworkBO.Util.DataFormatters
{
	public partial class HistoryContentSource : ContentSourceBase
	{
		/// <summary>
		/// Writes a Prefix+fieldName element holding a List of Item text lines, then a Collection
		/// of CollectionItem property lists. Nothing is written when patientProcedureHistoryList is
		/// null or empty. If the query below leaves no entries, the outer element and the List
		/// element are still written, both empty.
		/// </summary>
		private void FormatProcedureHistory(string fieldName, System.Guid procedureHistoryUid, bool showStruckout = false)
		{
			if (patientProcedureHistoryList == null || patientProcedureHistoryList.Count == 0)
				return;
			StringBuilder buf = new StringBuilder();
			List<List<string>> properties = new List<List<string>>();
			writer.WriteStartElement(Prefix + fieldName);
			writer.WriteStartElement("List");
			// Entries of the requested history group are grouped by GroupingUid, and each group
			// keeps only the entry with the latest ActiveDate. If that latest entry is deleted, it
			// is dropped unless showStruckout is set, so a newer deleted entry hides an older
			// undeleted one. The result is sorted by TermName.
			List<cyviRix.Prm.BusinessObject.PatientProcedureHistory> phList =
				(from pph in patientProcedureHistoryList.Cast<cyviRix.Prm.BusinessObject.PatientProcedureHistory>()
				 where pph.HistoryGroupUid == procedureHistoryUid
				 group pph by pph.GroupingUid into gList
				 select gList.OrderByDescending(pph => pph.ActiveDate).FirstOrDefault()
					into phf
					where (showStruckout || !(phf == null || phf.IsDelete))
					select phf
				 into p
				 where p != null
				 orderby p.TermName
				 select p).ToList<cyviRix.Prm.BusinessObject.PatientProcedureHistory>();
			foreach (cyviRix.Prm.BusinessObject.PatientProcedureHistory patientProcedureHistory in phList)
			{
				// buf is reused for each entry, so it is cleared here. prop is a flat list of
				// alternating name and value strings.
				buf.Clear();
				List<string> prop = new List<string>();
				if (!patientProcedureHistory.IsDBNullValue(cyviRix.Prm.BusinessObject.PatientProcedureHistoryBase.FieldNames.FullDescription))
				{
					buf.Append(patientProcedureHistory.FullDescription);
					// The description is stored under the key held in _fieldName, not under a
					// literal name.
					prop.Add(_fieldName);
					prop.Add(buf.ToString());
				}
				if (!patientProcedureHistory.IsDBNullValue(cyviRix.Prm.BusinessObject.PatientProcedureHistoryBase.FieldNames.PerformTimeFrame))
				{
					string perf = "";
					// The value comes from Answer first, then FuzzyDate, then Value. If the result
					// is empty, no Performed text or pair is added.
					if (patientProcedureHistory.PerformTimeFrame.Answer != null)
						perf = patientProcedureHistory.PerformTimeFrame.Answer;
					else if (patientProcedureHistory.PerformTimeFrame.FuzzyDate.HasValue)
						perf = patientProcedureHistory.PerformTimeFrame.FuzzyDate.Value.ToString();
					else
						perf = patientProcedureHistory.PerformTimeFrame.Value;
					if (!string.IsNullOrEmpty(perf))
					{
						buf.Append("  Performed: ");
						buf.Append(perf);
						prop.Add("Performed");
						prop.Add(perf);
					}
				}
				if (!patientProcedureHistory.IsDBNullValue(cyviRix.Prm.BusinessObject.PatientProcedureHistoryBase.FieldNames.Notes))
				{
					buf.Append("  Notes: ");
					buf.Append(patientProcedureHistory.Notes);
					prop.Add("Notes");
					prop.Add(patientProcedureHistory.Notes);
				}
				else
				{
					// Notes is always present in prop, with a single space standing in for a null
					// value. This way every collection item carries a Notes pair.
					prop.Add("Notes");
					prop.Add(" ");
				}
				// A negation is added only when the uid is set, the related object is loaded and
				// it has a name.
				if (patientProcedureHistory.NegationReasonUid != System.Guid.Empty &&
					 patientProcedureHistory.NegationReason != null &&
					 patientProcedureHistory.NegationReason.Name != null)
				{
					buf.Append(" Negation: " + patientProcedureHistory.NegationReason.Name);
					prop.Add("Negation");
					prop.Add(patientProcedureHistory.NegationReason.Name);
				}
				// One Item line is written for every entry, even when buf ended up empty.
				FormatElementNoPrefix("Item", buf.ToString());
				properties.Add(prop);
			}
			writer.WriteEndElement();
			if (properties.Count > 0)
			{
				writer.WriteStartElement("Collection");
				foreach (List<string> prop in properties)
				{
					FormatElementNoPrefix("CollectionItem", "", prop);
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// The problem story history is loaded before either formatting call runs.
		/// </summary>
		void GetProblemStory()
		{
			if (!NeedsProblemStory())
				return;
			LoadProblemStoryHistory();
			FormatProblemStory();
			FormatProblemStoryHistory(FieldNames.ProblemStoryHistory.ToString());
		}

		/// <summary>
		/// Entries with a restricted visit-medication uid or without a SIG are skipped, and so are
		/// those whose status at asOfDate is Removed. Each remaining line ends in " Active", or in
		/// " Inactive" for any other status, including SigDelete.
		/// </summary>
		void GetMedicationHistory()
		{
			if (!NeedsMedicationHistory())
				return;
			ArrayList medicationHistory = new ArrayList();
			foreach (cyviRix.Prm.BusinessObject.RelPatientMedication rpm in medicationList)
			{
				if (IsRestrictedMedicationHistoryUid(rpm.RelVisitMedicationUid))
					continue;
				if (rpm.MedicationSIGUid != System.Guid.Empty && rpm.MedicationSIG != null)
				{
					cyviRix.Prm.BusinessObject.MedicationSIG sig = rpm.MedicationSIG;
					cyviRix.Prm.BusinessObject.MedicationStatus status = sig.GetMedicationStatus((System.DateTime)asOfDate);
					if (status != cyviRix.Prm.BusinessObject.MedicationStatus.Removed)
						medicationHistory.Add(FormatMedication(rpm.MedicationSIG, rpm.RelVisitMedication, (status == cyviRix.Prm.BusinessObject.MedicationStatus.SigDelete),
							false, rpm.Notes, true, cyviRix.Prm.BusinessObject.MedicationStatus.Unknown, false)
							+ ((status == cyviRix.Prm.BusinessObject.MedicationStatus.Active) ? " Active" : " Inactive"));
				}
			}
			// The same list is written under two different field names.
			FormatElementList(FieldNames.MedicationHistory.ToString(), medicationHistory);
			FormatElementList(FieldNames.CompletlanleRiationHistory.ToString(), medicationHistory);
			FormatFilteredMedication();
		}

		void FormatFilteredMedication()
		{
			StringBuilder buf = new StringBuilder("");
			ArrayList filteredList = new ArrayList();
			List<string> props = new List<string>();
			props.Add("CurrentMedUid");
			props.Add(patientUid.ToString());
			// lastChangeDate only ever rises, to the latest LastModifiedDate of any included
			// medication. It is not reset between filters, so a later filter reports at least the
			// maximum found by earlier ones.
			System.DateTime lastChangeDate = System.DateTime.MinValue;

			//Used for indentation within table filled text.
			List<int> indentList = new List<int>();

			// For each "EditListFilter" marker, the next "Guid=" is found and the text after it up
			// to a closing quote is parsed as a Guid. A duplicate Guid is kept only once. Text
			// that is not a valid Guid makes the Guid constructor throw a FormatException.
			List<System.Guid> uidMatches = new List<System.Guid>();
			if (fieldParameters != null)
			{
				int foundIndex = fieldParameters.IndexOf("EditListFilter");
				while ((foundIndex > 0) && foundIndex < fieldParameters.Length)
				{
					foundIndex = fieldParameters.IndexOf("Guid=", foundIndex);
					if (foundIndex > 0)
					{
						foundIndex += 6;
						int endQuote = fieldParameters.IndexOf('"', foundIndex + 6);
						System.Guid tempUid = new System.Guid(fieldParameters.Substring(foundIndex, endQuote - foundIndex));
						if (!uidMatches.Contains(tempUid))
							uidMatches.Add(tempUid);
						foundIndex = fieldParameters.IndexOf("EditListFilter", endQuote);
					}
				}
			}
			// When no filter Guid was found, nothing is written for the filtered medication
			// history.
			if (uidMatches.Count == 0)
				return;
			foreach (System.Guid filterUid in uidMatches)
			{
				buf.Clear();
				filteredList.Clear();
				// The sort criteria are loaded for each filter and set the grouping levels and the
				// active and maintenance filters of the collection.
				PatientMedicationHxSortCriteria sortParams =
					new PatientMedicationHxSortCriteria(filterUid, objectContext);
				PatientMedicationHxSortCollection patientMedicationHxSortCollection =
					new PatientMedicationHxSortCollection((System.DateTime)asOfDate, sortParams.SortGroup0, sortParams.SortGroup1,
					sortParams.SortGroup2, sortParams.FilterActive, sortParams.FilterMaintenance);
				// Drug classes are preloaded for the whole medication list before any medication
				// is added.
				patientMedicationHxSortCollection.PreLoadDrugClass(medicationList);
				foreach (cyviRix.Prm.BusinessObject.RelPatientMedication medication in medicationList)
				{
					// Medications entered from struck-out visits are left out unless
					// rpnOptions.ShowStruckOutVisits is set.
					if (medication.EnteredFromVisit == null || medication.EnteredFromVisit.VisitTypeUid != SystemGuid.VisitType_StrikeOut
						|| (rpnOptions != null && rpnOptions.ShowStruckOutVisits))
					{
						patientMedicationHxSortCollection.Add(medication, false);
					}
				}

				// path holds the previous group's path and is passed to getPaths for the next
				// group. It starts empty for each filter.
				string path = "";
				patientMedicationHxSortCollection.drugGroup.Sort(new PatientMedicationHxSortGroup());
				int currentMaxIndent = 0;
				foreach (PatientMedicationHxSortGroup theGroupOfDrugClass in patientMedicationHxSortCollection.drugGroup)
				{
					// Group label lines go into filteredList with their own indent level in
					// indentList. Medications are placed one level deeper than the deepest label
					// printed for their group; for example, labels at 0 and 1 put medications at
					// 2. When no label is printed, medications stay at 0.
					currentMaxIndent = 0;
					bool labelPrinted = false;
					if (patientMedicationHxSortCollection.PrintGroupLabels)
					{
						foreach (PatientMedicationHxSortItem printableGroup in patientMedicationHxSortCollection.getPaths(theGroupOfDrugClass, path))
						{
							labelPrinted = true;
							filteredList.Add(printableGroup.group);
							indentList.Add(printableGroup.indentIndex);
							if (printableGroup.indentIndex > currentMaxIndent)
								currentMaxIndent = printableGroup.indentIndex;
						}
					}
					path = theGroupOfDrugClass.path;
					if (labelPrinted)
						currentMaxIndent++;

					foreach (cyviRix.Prm.BusinessObject.RelPatientMedication med in theGroupOfDrugClass.patientMedicationList)
					{
						cyviRix.Prm.BusinessObject.MedicationSIG sig = med.MedicationSIG;
						cyviRix.Prm.BusinessObject.RelVisitMedication rvm = med.RelVisitMedication;
						if (sig != null)
						{
							if (med.EnteredFromVisit == null || med.EnteredFromVisit.VisitTypeUid != SystemGuid.VisitType_StrikeOut
								|| (rpnOptions != null && rpnOptions.ShowStruckOutVisits))
							{
								cyviRix.Prm.BusinessObject.MedicationStatus status = sig.GetMedicationStatus((System.DateTime)asOfDate);
								// The result of the first call is the line used in the list, and
								// an empty result drops the medication.
								string medHist = FormatMedication(sig, rvm, (status == cyviRix.Prm.BusinessObject.MedicationStatus.SigDelete), true, med.Notes, false, cyviRix.Prm.BusinessObject.MedicationStatus.Unknown, false);
								if (medHist.Length > 0)
								{
									string medFormattedText = FormatMedication(sig, rvm, (status == cyviRix.Prm.BusinessObject.MedicationStatus.SigDelete), false, med.Notes, true, cyviRix.Prm.BusinessObject.MedicationStatus.Unknown, false);
									System.DateTime lastUpdateDate = med.LastModifiedDate;
									if (lastUpdateDate.CompareTo(lastChangeDate) > 0)
										lastChangeDate = med.LastModifiedDate;
									// Medications from private visits are prefixed with
									// privateBanner.
									if (med.EnteredFromVisit != null &&
										med.EnteredFromVisit.VisitTypeUid == SystemGuid.VisitType_Private)
									{
										filteredList.Add(privateBanner + medHist);
									}
									else
										filteredList.Add(medHist);
									// indentList gets one entry for each medication line added.
									indentList.Add(currentMaxIndent);
								}
							}
						}
					}
				}
				// MaxOffset reflects currentMaxIndent of the last group processed.
				if (currentMaxIndent > 0)
				{
					props.Add("MaxOffset");
					props.Add(currentMaxIndent.ToString());
				}
				// The no-medications line is added whenever activeDateNoMeds is set, so the
				// element is written even when no medication matched.
				if (activeDateNoMeds != System.DateTime.MinValue)
					filteredList.Add("Patient indicated no medications as of " + activeDateNoMeds.ToShortDateString());
				if (filteredList.Count > 0)
				{
					buf.Length = 0;
					for (int i = 0; i < filteredList.Count; i++)
					{
						buf.Append(filteredList[i]);
					}
					props.Add("ChangeDate");
					// The change date is converted to UTC and then shifted by
					// daylightSavingsHoursOffset or normalHoursOffset, depending on whether
					// localTimeZone treats the date as daylight saving time. If only the
					// no-medications line was added, the date shifted is DateTime.MinValue.
					if (localTimeZone.IsDaylightSavingTime(lastChangeDate))
					{
						props.Add(lastChangeDate.ToUniversalTime().AddHours(daylightSavingsHoursOffset).ToString(dateFormatNumbersTime));
					}
					else
						props.Add(lastChangeDate.ToUniversalTime().AddHours(normalHoursOffset).ToString(dateFormatNumbersTime));
					// Each filter gets its own element tagged with ForFilterUid. FormattedText
					// joins the lines without separators, while FormattedList separates them with
					// new lines.
					writer.WriteStartElement(Prefix + FieldNames.FilteredMedicationHistory.ToString());
					writer.WriteAttributeString("ForFilterUid", filterUid.ToString());
					FormatElement(FieldNames.FormattedText.ToString(), buf.ToString(), false, false);
					FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(filteredList), false, false);
					writer.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// useEncoding stays set while the comment RTF is written and is cleared at the end.
		/// </summary>
		void GetPatientHistoryComment(IEntityObjectList<PatientHistoryComment> commentList)
		{
			this.useEncoding = true;

			if (commentList != null && commentList.Count > 0 && NeedsHistoryComment())
			{
				foreach (PatientHistoryComment commentHistory in commentList)
				{
					// Entries whose active and inactive dates are equal are skipped.
					if (commentHistory.ActiveDate.HasValue && commentHistory.InactiveDate.HasValue && commentHistory.InactiveDate == commentHistory.ActiveDate)
						continue;

					// The first entry in list order that is active by asOfDate and not yet
					// inactive by then is written, and the loop stops. When several entries
					// qualify, list order decides which one is shown.
					if (commentHistory.ActiveDate.HasValue && commentHistory.ActiveDate.CompareTo(asOfDate) <= 0)
					{
						if (commentHistory.InactiveDate.HasValue
						 && commentHistory.InactiveDate.CompareTo(asOfDate) <= 0)
						{
							continue;
						}
						FormatRtfString(commentHistory.Comment, HistoryContentSource.FieldNames.HistoryComment.ToString(), commentHistory.PatientHistoryCommentUid.ToString());
						break;
					}
				}

				// Now print the Addendum statement, if it is set.
				if (visitCompletedDate.HasValue)
				{
					// The addendum uses entries with no ActiveDate or one on or before asOfDate,
					// sorted from oldest to newest by LastModifiedDate. It is written only when
					// the newest of them was modified at or after visit completion.
					List<PatientHistoryComment> workingList = commentList.Where(x => !x.ActiveDate.HasValue || x.ActiveDate.CompareTo(asOfDate) <= 0).ToList();
					if (workingList.Count >= 1)
					{
						workingList.Sort((x, y) => x.LastModifiedDate.CompareTo(y.LastModifiedDate));
						PatientHistoryComment entry = workingList.Last();	// The newest addition	

						// Only print AddendumNotes if it was logged after visit completion.
						if (entry.LastModifiedDate >= visitCompletedDate.Value)
						{
							int count = workingList.Count;
							// If the most recent RTF is similar to the one before it and the most recent one has InactiveDate then show the one before instead.
							if (count > 1 && entry.LastModifiedDate == workingList[count - 2].LastModifiedDate &&
								Neo.Core.NeoDate.IsNullOrEmpty(workingList[count - 2].InactiveDate) && !Neo.Core.NeoDate.IsNullOrEmpty(entry.InactiveDate))
							{
								workingList.Reverse(count - 2, 2);
							}

							writer.WriteStartElement(Prefix + FieldNames.HistoryCommentAddendumNotes.ToString());
							List<string> prop = new List<string>();
							prop.Clear();
							writer.WriteAttributeString("Encoded", "true");
							writer.WriteAttributeString("Format", "rtf");
							writer.WriteAttributeString("Type", "rtftextlist");
							string previousComment = "";
							string rtfHeader = "Initial Comment";
							// count counts down so that every entry but the last is printed as an
							// earlier comment, skipping one equal to the comment printed just
							// before it. The header stays "Initial Comment" until one prints. For
							// example, entries A, A, B print A as Initial, skip the second A, and
							// print B as Final with its modifier uid and date.
							foreach (PatientHistoryComment p in workingList)
							{
								string comment = p.Comment;
								string fieldUid = p.PatientHistoryCommentUid.ToString();
								if (count > 1)
								{
									if (comment != previousComment)
									{
										bool wasPrinted = false;
										wasPrinted = FormatRtfString(comment, "RtfText", fieldUid, System.Guid.Empty, System.DateTime.MinValue, false, rtfHeader);
										if (wasPrinted)
											rtfHeader = "Intermediate Comment";
										previousComment = comment;
									}
									count--;
								}
								else
								{
									System.Guid modUid = p.LastModifiedByUid;
									System.DateTime modDate = p.LastModifiedDate;
									FormatRtfString(comment, "RtfText", fieldUid, modUid, modDate, false, "Final Comment");
								}
							}
							writer.WriteEndElement();
						}
					}
				}
			}

			this.useEncoding = false;
		}

		/// <summary>
		/// Grab Exam Table info depending on what method is sending the HistoryGroupUid.
		/// </summary>
		/// <param name="historyGroupUid"></param>
		void GatherHistoryTable(IEntityObjectList<PatientHistory> patientHistoryList, System.Guid historyGroupUid)
		{
			// Only entries of the given history group are used. With none, no Table element is
			// written.
			IEnumerable<PatientHistory> phList =
				 patientHistoryList.Where(ph => ph.HistoryGroupUid == historyGroupUid);
			if (!phList.Any())
				return;
			writer.WriteStartElement("Table");
			// ChangeDate is taken from the first matching entry in list order, not from the latest
			// one.
			FormatDateTimeAttributeString("ChangeDate", phList.First().LastModifiedDate);

			// The active questions of the group, in DisplayOrder, define the columns. The same
			// list drives both the headers and the row cells, which keeps them aligned.
			FetchSpecification<ListQuestion> fetchSpec = new FetchSpecification<ListQuestion>(objectContext);
			fetchSpec.Qualifier = Qualifier.Format("HistoryGroupUid={0} AND Inactive={1}", historyGroupUid, false);
			fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer(ListQuestion.FieldNames.DisplayOrder, Neo.Core.SortDirection.Ascending) };
			IEntityObjectList<ListQuestion> questionList = fetchSpec.GetObjects();
			int totalWidth = 0;
			var tableList = new List<KeyValuePair<string, int>>();
			foreach (ListQuestion question in questionList)
			{
				// A question with no column width counts as width 4.
				int width = (question.ColwidthNull == null) ? 4 : question.Colwidth;
				tableList.Add(new KeyValuePair<string, int>(question.Header ?? question.Name, width));
				totalWidth += width;
			}

			// To add the "Notice" on private visits columns and data.
			var privateList = phList.Where(ph => ph.VisitUid != System.Guid.Empty && ph.Visit.VisitTypeUid == SystemGuid.VisitType_Private);
			if (privateList.FirstOrDefault() != null)
			{
				tableList.Add(new KeyValuePair<string, int>("Notice", 10));
				totalWidth += 10;
			}

			foreach (var p in tableList)
			{
				var attributes = new List<KeyValuePair<string, string>>();
				attributes.Add(new KeyValuePair<string, string>(_fieldName, p.Key));
				// Widths are integer percentages of the total. For example, widths 4 and 6 plus
				// Notice 10 give a total of 20 and headers of 20, 30 and 50.
				attributes.Add(new KeyValuePair<string, string>("Width", (((p.Value * 100) / totalWidth)).ToString()));
				_historyFormatter.FormatElementWithAttributes(FieldNames.Header.ToString(), "", attributes, false);
			}

			foreach (PatientHistory history in phList)
			{
				// Private-visit rows are hidden unless rpnOptions.ShowPrivateVisits is set.
				// Restricted entries are always skipped.
				if (history.VisitUid != System.Guid.Empty && history.Visit.VisitTypeUid == SystemGuid.VisitType_Private
					&& (rpnOptions == null || rpnOptions.ShowPrivateVisits == false))
					continue;
				if (IsRestrictedPatientHistoryUid(history.PatientHistoryUid))
					continue;
				writer.WriteStartElement(FieldNames.Row.ToString());

				foreach (ListQuestion question in questionList)
				{
					// Non-empty answers to a question are trimmed and joined with "; ". A cell
					// with no answers gets a single space.
					IEnumerable<PatientHistoryDetail> thisDetail = history.PatientHistoryDetailPatientHistory.Where(phd => phd.QuestionUid == question.QuestionUid
						 && !string.IsNullOrEmpty(phd.AnswerName));

					StringBuilder b = new StringBuilder();
					foreach (PatientHistoryDetail detail in thisDetail)
					{
						if (b.Length > 0)
							b.Append("; ");
						b.Append(detail.AnswerName.Trim());
					}
					_historyFormatter.FormatElementNoPrefix(FieldNames.Column.ToString(), b.Length > 0 ? b.ToString() : " ");
				}
				// Visible private-visit rows fill the Notice column with privateBanner.
				if (history.VisitUid != System.Guid.Empty && history.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
					_historyFormatter.FormatElementNoPrefix(FieldNames.Column.ToString(), privateBanner);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Returns true only for the immunization history group, and questionUid is not consulted.
		/// </summary>
		private bool SkipHistoryQuestion(System.Guid historyGroupUid, System.Guid questionUid)
		{
			if (historyGroupUid == cyviRix.Prm.BusinessObject.SystemGuid.HistoryGroupImmunizationHistory)
				return true;
			else
				return false;
		}
	}
}
