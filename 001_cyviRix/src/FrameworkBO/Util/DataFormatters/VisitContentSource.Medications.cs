/*
 * Builds the medication parts of a visit's XML content through the shared writer. GetRxInfo first
 * runs GetActiveMedsBeforeVisit and GetMedicationsDiscontinuedInVisit, then, if NeedsRX allows,
 * writes the visit's RX comments and renders each visit medication into several parallel lists
 * (full, detail, no-association, short, with-associations, tracking, administered), each emitted
 * as its own element. SetupRelVisitRelations decides what counts as one medication: either a
 * single current entry, or an addendum paired with the entry that was changed into it. All of
 * these read shared instance state such as visit, writer, Prefix, useEncoding, medsNotThisVisit,
 * medsDiscontinuedThisVisit, rxTrackingList and activeDateNoMeds.
 */
using System;
using System.Text;
using System.Collections;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using System.Collections.Generic;
using System.Linq;
using IEntityObjectList = Neo.Core.IEntityObjectList;
using Foxit.PDF;

namespace FrameworkBO.Util.DataFormatters
{
	public partial class VisitContentSource : ContentSourceBase
	{
		#region Rx

		/// <summary>
		/// Writes every RX-related element for the visit. The two helper calls sit outside the
		/// NeedsRX check, so their elements are emitted first and are written whether or not RX
		/// output is needed.
		/// </summary>
		private void GetRxInfo()
		{
			GetActiveMedsBeforeVisit();
			GetMedicationsDiscontinuedInVisit();
			if (NeedsRX())
			{
				// These builders collect the concatenated text of the matching lists after the
				// grouping loop, and their length decides whether FormattedText children are
				// written.
				StringBuilder formattedText = new StringBuilder ("");
				StringBuilder formattedRxDetailText = new StringBuilder ("");
				StringBuilder formattedRxNoAssociationText = new StringBuilder ("");
				StringBuilder formattedRxAddendumNotesText = new StringBuilder ("");
				StringBuilder formattedRxAdministeredDetailText = new StringBuilder ("");

				IEntityObjectList<VisitComment> commentList = null;
				Queue commentQueue = new Queue();
				Queue commentAdendumQueue = new Queue();
				// Keeps only visit comments whose RXComment is not null.
				commentList = visit.VisitCommentVisit.Find("RXComment != {0}", null);
				if (commentList != null && commentList.Count > 0)
				{
					// Sorting by DisplayOrder first matters for the duplicate check below, which
					// compares each comment only with the last one kept. For texts A, A, B, A in
					// that order, the queue gets A, B, A.
					commentList.Sort("DisplayOrder", SortDirection.Ascending);
					string lastCommentAdded = "";
					foreach (VisitComment vc in commentList)
					{
						if (IsNotEmptyString(vc.RXComment) && !SameText(lastCommentAdded, vc.RXComment))
						{
							lastCommentAdded = vc.RXComment;
							// Each kept comment adds five entries in this fixed order: text,
							// comment uid as a string, last modifier uid, last modified date, and
							// a flag.
							commentQueue.Enqueue(vc.RXComment);
							commentQueue.Enqueue(vc.VisitCommentUid.ToString());
							commentQueue.Enqueue(vc.LastModifiedByUid);
							commentQueue.Enqueue(vc.LastModifiedDate);
							// The flag is true when DisplayOrder equals 0 if the first sorted
							// comment has order 0, and otherwise when it equals 1. With orders 0,
							// 1, 2 only the first comment gets true.
							commentQueue.Enqueue(vc.DisplayOrder == (commentList[0].DisplayOrder == 0 ? 0 : 1));
						}
					}

					// Copies the entries into a separate queue so the addendum pass works from its
					// own queue, no matter what the first pass does to commentQueue.
					commentAdendumQueue = new Queue(commentQueue);
					// useEncoding is switched on only around the two comment passes and reset
					// afterwards, so the medication formatting below runs with it off.
					useEncoding = true;
					ProcessCommentQueue(FieldNames.RXComment.ToString(), commentQueue);
					// Addendum notes for RX comments are written only once the visit is completed.
					if (visit.IsCompleted)
						ProcessCommentAddendumQueue(FieldNames.RXCommentAddendumNotes.ToString(), commentAdendumQueue);
					useEncoding = false;
				}

				ArrayList formattedList = new ArrayList();
				ArrayList formattedRxDetailList = new ArrayList();
				ArrayList formattedRxNoAssociationList = new ArrayList();
				ArrayList formattedRxShortList = new ArrayList();
				ArrayList formattedRxWithoutAssociationsList = new ArrayList();
				ArrayList formattedRxWithTrackingList = new ArrayList();
				ArrayList formattedRxAdministeredDetailList = new ArrayList();

				if (visit.RelVisitMedicationVisit != null && visit.RelVisitMedicationVisit.Count > 0)
				{
					// Medications are ordered by their SIG full text. SetupRelVisitRelations keeps
					// this order in the groups it returns.
					IEntityObjectList<RelVisitMedication> rvmList = visit.RelVisitMedicationVisit.GetSortedList("MedicationSIG.FullTextSIG", SortDirection.Ascending);
					StringBuilder sbFormattedText = new StringBuilder("");
					StringBuilder sbFormattedRxDetailText = new StringBuilder("");
					StringBuilder sbFormattedRxNoAssociationText = new StringBuilder("");
					StringBuilder sbFormattedRxAdministered = new StringBuilder("");

					List<List<RelVisitMedication>> rxGroupings = SetupRelVisitRelations(rvmList.ToList());

					for (var i = 0; i < rxGroupings.Count; i++)
					{
						if (rxGroupings[i].Any())
						{
							// The first element of a group is the entry that is rendered. Later
							// elements are related entries and appear only in the detail output.
							RelVisitMedication rvm = rxGroupings[i][0];
							if (rvm.MedicationSIG != null)
							{
								// The builders are reused for every group, so they are cleared
								// here. Otherwise text from the previous medication would carry
								// over.
								sbFormattedText.Length = 0;
								sbFormattedRxDetailText.Length = 0;
								sbFormattedRxNoAssociationText.Length = 0;
								sbFormattedRxAdministered.Length = 0;

								// Entries without addendum notes, and addendum entries, go into
								// every format. An entry with addendum notes that is not an
								// addendum appears only in italics in the detail text.
								// sbFormattedText then stays empty, so it is left out of the main,
								// no-association, short, tracking and administered output.
								if(rvm.AddendumNotes == null || rvm.IsAddendum)
								{
									sbFormattedText.Append(this.FormatMedication(rvm.MedicationSIG, rvm, rvm.IsDelete, null));
									sbFormattedRxDetailText.Append(this.FormatMedication(rvm.MedicationSIG, rvm, rvm.IsDelete, null, true));
									sbFormattedRxNoAssociationText.Append(this.FormatMedication(rvm.MedicationSIG, rvm, rvm.IsDelete, false, null, false, false));
									// The short and with-associations variants go straight into
									// their lists rather than through a builder, so they get no
									// notes line.
									formattedRxShortList.Add(this.FormatMedication(rvm.MedicationSIG, rvm, rvm.IsDelete, false, null, true, true));
									formattedRxWithoutAssociationsList.Add(this.FormatMedication(rvm.MedicationSIG, rvm, rvm.IsDelete, true, null, true, true));
								}
								else
								{
									sbFormattedRxDetailText.Append("<italic>" + this.FormatMedication(rvm.MedicationSIG, rvm, rvm.IsDelete, null, true) + "</italic>");
								}

								// The notes collected here are joined with " and ", capitalized
								// and ended with ".  ". The same sentence is then appended after
								// the entry in the main, detail and no-association lists.
								ArrayList notesList = new ArrayList();
								if (IsNotEmptyString(rvm.MedicationSIG.AuthorCode))
								{
									notesList.Add("authorization: " + rvm.MedicationSIG.AuthorCode);
								}

								if (IsNotEmptyString(rvm.Notes))
								{
									notesList.Add(FormatNotesString(rvm.Notes, "", false, rvm.LastModifiedByUid, rvm.LastModifiedDate));
								}

								if (rvm.MedicationSIG.IsSampleGiven)
								{
									notesList.Add("a sample was given");
								}

								if (rvm.MedicationSIG.DispenseAsWritten)
								{
									notesList.Add("ordered Dispense As Written");
								}

								if (rvm.MedicationSIG.BrandMedicallyNecessary)
								{
									notesList.Add("Brand Medically Necessary");
								}

								if (rvm.MedicationSIG?.IsAdministered == true)
								{
									sbFormattedRxAdministered.Append(this.FormatMedicationAdministration(rvm.MedicationSIG));
								}

								// Everything in this block depends on the main text. An
								// italic-only entry adds nothing to formattedList, the tracking
								// list or the administered list.
								if (sbFormattedText.Length > 0)
								{
									// ntes stays empty when there are no notes, and the
									// administered detail then gets no notes line.
									string ntes = "";
									formattedList.Add(sbFormattedText.ToString());
									if (notesList.Count > 0)
									{
										ntes = FormatWithDelete(Capitalize(CommaSeparatedList(notesList, " and ") + ".  "), rvm.IsDelete);
										formattedList.Add(ntes);
									}

									// Only the first tracking record whose RelVisitMedicationUid
									// matches is used, because of the break. Each optional line
									// (pharmacy, clearinghouse and so on) is added as its own list
									// entry, indented with a tab.
									if (this.rxTrackingList != null && this.rxTrackingList.Count > 0)
									{
										foreach (var trackedEntity in this.rxTrackingList)
										{
											if (rvm.RelVisitMedicationUid == trackedEntity.RelVisitMedicationUid)
											{
												formattedRxWithTrackingList.Add(this.FormatMedication(rvm.MedicationSIG, rvm, rvm.IsDelete, false, null, true, false));
												if (trackedEntity.PharmacyUid != Guid.Empty)
												{
													formattedRxWithTrackingList.Add("<tab/>Pharmacy: " + trackedEntity.Pharmacy);
												}
												if (trackedEntity.ClearingHouse != null && trackedEntity.ClearingHouse != "None")
												{
													formattedRxWithTrackingList.Add("<tab/>Clearinghouse: " + trackedEntity.ClearingHouse);
												}
												if (trackedEntity.ReadyToPrescribe != null && trackedEntity.ReadyToPrescribe.Length > 0)
												{
													formattedRxWithTrackingList.Add("<tab/>Ready To Prescribe: " + trackedEntity.ReadyToPrescribe);
												}
												if (trackedEntity.SuccessfulNull.HasValue)
												{
													formattedRxWithTrackingList.Add("<tab/>ePrescribe Information: " + trackedEntity.ePrescribed);
												}
												if (trackedEntity.SendResponse != null && trackedEntity.SendResponse.Length > 0)
												{
													formattedRxWithTrackingList.Add("<tab/>Response: " + trackedEntity.SendResponse);
												}
												break;
											}
										}
									}
									// Every administered entry except the first starts with a
									// newline. For two medications X and Y, the list holds "X" and
									// then newline + "Y", so joining them needs no separator.
									var lineBreak = formattedRxAdministeredDetailList.Count > 0 ? newlineInXml : "";
									var notesBreak = string.IsNullOrEmpty(ntes) ? "" : newlineInXml + ntes;
									var administered = string.IsNullOrEmpty(sbFormattedRxAdministered.ToString()) ? "" : newlineInXml + sbFormattedRxAdministered.ToString();
									var administeredDetail = $"{lineBreak}{sbFormattedText}{notesBreak}{administered}";
									formattedRxAdministeredDetailList.Add(administeredDetail);
								}

								if (sbFormattedRxDetailText.Length > 0)
								{
									formattedRxDetailList.Add(sbFormattedRxDetailText.ToString());

									if (notesList.Count > 0)
									{
										formattedRxDetailList.Add(FormatWithDelete(Capitalize(CommaSeparatedList(notesList, " and ") + ".  "), rvm.IsDelete));
									}

									// Starts at 1 to skip the primary entry already written above.
									// The null check is needed because SetupRelVisitRelations can
									// pair an addendum with no match and add null.
									for (var j = 1; j < rxGroupings[i].Count; j++)
									{
										RelVisitMedication subRvm = rxGroupings[i][j];
										if (subRvm != null)
										{
											formattedRxDetailList.Add("<italic><tab/>" + this.FormatMedication(subRvm.MedicationSIG, subRvm, subRvm.IsDelete, null, true) + "</italic>");
										}
									}
								}

								if (sbFormattedRxNoAssociationText.Length > 0)
								{
									formattedRxNoAssociationList.Add(sbFormattedRxNoAssociationText.ToString());
									if (notesList.Count > 0)
									{
										formattedRxNoAssociationList.Add(FormatWithDelete(Capitalize(CommaSeparatedList(notesList, " and ") + ".  "), rvm.IsDelete));
									}
								}
							}
						}
					}

					// Flattens each list into its builder with no separator. The list forms are
					// written separately with newlines.
					for (int i = 0; i < formattedList.Count; i++)
					{
						formattedText.Append(formattedList[i]);
					}

					for (int i = 0; i < formattedRxDetailList.Count; i++)
					{
						formattedRxDetailText.Append(formattedRxDetailList[i]);
					}

					for (int i = 0; i < formattedRxNoAssociationList.Count; i++)
					{
						formattedRxNoAssociationText.Append(formattedRxNoAssociationList[i]);
					}

					for (int i = 0; i < formattedRxAdministeredDetailList.Count; i++)
					{
						formattedRxAdministeredDetailText.Append(formattedRxAdministeredDetailList[i]);
					}
				}

				if (formattedText.Length > 0 || formattedList.Count > 0)
				{
					writer.WriteStartElement(Prefix + FieldNames.RX.ToString());
					if (formattedText.Length > 0)
					{
						FormatElement(FieldNames.FormattedText.ToString(), newlineInXml + formattedText.ToString(), false, false);
					}
					if (formattedList.Count > 0)
					{
						FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(formattedList), false, false);
					}
					writer.WriteEndElement();
				}

				// The FormattedList child of RXDetail is gated on the main formattedList, not on
				// formattedRxDetailList. When every group took the italic-only branch, this
				// element holds only FormattedText.
				if (formattedRxDetailText.Length > 0 || formattedList.Count > 0)
				{
					this.writer.WriteStartElement(this.Prefix + FieldNames.RXDetail.ToString());
					if (formattedRxDetailText.Length > 0)
					{
						FormatElement(FieldNames.FormattedText.ToString(), newlineInXml + formattedRxDetailText.ToString(), false, false);
					}
					if (formattedList.Count > 0)
					{
						FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(formattedRxDetailList), false, false);
					}
					writer.WriteEndElement();
				}

				if (formattedRxNoAssociationText.Length > 0 || formattedRxNoAssociationList.Count > 0)
				{
					this.writer.WriteStartElement(this.Prefix + FieldNames.RXNoAssociation.ToString());
					if (formattedRxNoAssociationText.Length > 0)
					{
						FormatElement(FieldNames.FormattedText.ToString(), newlineInXml + formattedRxNoAssociationText.ToString(), false, false);
					}
					if (formattedRxNoAssociationList.Count > 0)
					{
						FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(formattedRxNoAssociationList), false, false);
					}
					writer.WriteEndElement();
				}

				// The three short list kinds each write their text joined by semicolons and their
				// list joined by newlines, and are skipped entirely when empty.
				if (formattedRxShortList.Count > 0)
				{
					this.writer.WriteStartElement(this.Prefix + FieldNames.RXShort.ToString());
					FormatElement(FieldNames.FormattedText.ToString(), SemicolonSeparatedList(formattedRxShortList), false, false);
					FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(formattedRxShortList), false, false);
					writer.WriteEndElement();
				}

				if (formattedRxWithoutAssociationsList.Count > 0)
				{
					this.writer.WriteStartElement(this.Prefix + FieldNames.RXShortWithAssociation.ToString());
					FormatElement(FieldNames.FormattedText.ToString(), SemicolonSeparatedList(formattedRxWithoutAssociationsList), false, false);
					FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(formattedRxWithoutAssociationsList), false, false);
					writer.WriteEndElement();
				}

				if (formattedRxWithTrackingList.Count > 0)
				{
					this.writer.WriteStartElement(this.Prefix + FieldNames.RXWithTracking.ToString());
					FormatElement(FieldNames.FormattedText.ToString(), SemicolonSeparatedList(formattedRxWithTrackingList), false, false);
					FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(formattedRxWithTrackingList), false, false);
					writer.WriteEndElement();
				}

				if (formattedRxAddendumNotesText.Length > 0)
				{
					FormatElement(FieldNames.RxAddendumNotes.ToString(), FormatAddendumNotes(formattedRxAddendumNotesText.ToString()) +
						FormatAddendumHistory(visit.RelVisitMedicationVisit.RelatedEntityObjects));
				}

				// The administered detail is written as a single element whose entries already
				// carry their own line breaks.
				if (formattedRxAdministeredDetailList.Count > 0)
				{
					FormatElement(FieldNames.RXAdministeredDetail.ToString(), formattedRxAdministeredDetailText.ToString());
				}
			}
		}

		/// <summary>
		/// Splits the sorted entries into groups in input order. For input A (has notes, changed to
		/// B), B (addendum, has notes) and C (plain): currList is [C], addendumList is [A, B], the
		/// addendum groups are [[B, A]], and the result is [[B, A], [C]]. A gets no group of its
		/// own because it only appears as B's partner.
		/// </summary>
		private List<List<RelVisitMedication>> SetupRelVisitRelations(List<RelVisitMedication> relVisitMedications)
		{
			// An entry counts as current when it has no addendum notes, or when it has notes, is
			// not an addendum and was not changed into another entry (missing RxWorkflowXML counts
			// as not changed). An addendum without notes is also current.
			List<RelVisitMedication> currList = relVisitMedications.Where(x => x.AddendumNotes != null
																			  ? !x.IsAddendum
																					? x.RxWorkflowXML?.ChangedToRelVisitMedicationUid == null
																					: false
																			  : true)
																		.ToList();
			List<Guid> curMedUids = currList.Select(x => x.RelVisitMedicationUid).ToList();

			// Everything that is not current, meaning noted addenda and noted entries that were
			// changed into another, is handled as part of an addendum pairing.
			List<RelVisitMedication> addendumList = relVisitMedications.Where(x => !curMedUids.Any(id => id == x.RelVisitMedicationUid)).ToList();

			List<RelVisitMedication> addendumRelVisitMeds = addendumList
				.Where(x => x.IsAddendum)
				.ToList();

			List<List<RelVisitMedication>> groupedAddendumList = new List<List<RelVisitMedication>>();
			addendumRelVisitMeds.ForEach(x =>
			{
				List<RelVisitMedication> temp = new List<RelVisitMedication>();
				temp.Add(x);
				// Pairs the addendum with the entry whose ChangedToRelVisitMedicationUid points at
				// it. FirstOrDefault adds null when no entry does.
				temp.Add(addendumList.FirstOrDefault(a => a.RxWorkflowXML?.ChangedToRelVisitMedicationUid == x.RelVisitMedicationUid));
				groupedAddendumList.Add(temp);
			});

			currList.ForEach(x =>
			{
				groupedAddendumList.Add(new List<RelVisitMedication> { x });
			});

			List<List<RelVisitMedication>> orderedReturnList = new List<List<RelVisitMedication>>();
			// Rebuilds the list in the caller's sort order by matching each input entry to the
			// group it heads. Entries that head no group are dropped here.
			relVisitMedications.ForEach(x =>
			{
				var matchingGroup = groupedAddendumList.FirstOrDefault(group => group[0].RelVisitMedicationUid == x.RelVisitMedicationUid);
				if (matchingGroup != null)
				{
					orderedReturnList.Add(matchingGroup);
				}
			});

			return orderedReturnList;
		}

		/// <summary>
		/// Lists medications recorded outside this visit that were active on the visit date. The
		/// results go into four variant lists, and each list is written as its own element only
		/// when it is not empty.
		/// </summary>
		private void GetActiveMedsBeforeVisit()
		{
			if (NeedsActiveMedsBeforeVisit())
			{
				StringBuilder formattedText = new StringBuilder ("");
				ArrayList formattedList = new ArrayList ();
				ArrayList formattedListShort = new ArrayList ();
				ArrayList formattedListShortWithoutAssociations = new ArrayList ();
				ArrayList formattedListWithoutAssocations = new ArrayList ();
				DateTime maxModifiedDate = DateTime.MinValue;
				List<int> flags = new List<int>();

				if (medsNotThisVisit.Count > 0)
				{
					foreach (RelPatientMedication rpm in medsNotThisVisit)
					{
						MedicationSIG sig = rpm.MedicationSIG;
						RelVisitMedication rvm = rpm.RelVisitMedication;
						if (sig != null)
						{
							// Medications entered from a strike-out visit are skipped unless the
							// options ask to show struck-out visits. Entries with no source visit
							// are always kept.
							if (rpm.EnteredFromVisit == null || rpm.EnteredFromVisit.VisitTypeUid != SystemGuid.VisitType_StrikeOut || (rpnOptions != null && rpnOptions.ShowStruckOutVisits))
							{
								MedicationStatus medStatus = sig.GetMedicationStatus(visit.VisitDate);
								// Only Active and ImportedActive statuses, as of visit.VisitDate,
								// are listed. So the Deleted comparisons passed below always
								// evaluate to false here.
								if (medStatus == MedicationStatus.Active || medStatus == MedicationStatus.ImportedActive)
								{
									string formattedElement = FormatMedication(sig, rvm, medStatus == MedicationStatus.Deleted, false, rpm.Notes, false, medStatus, false);
									if (formattedElement.Length > 0)
									{
										string formattedShortAdministered = FormatMedication(sig, rvm, medStatus == MedicationStatus.Deleted, false, rpm.Notes, true, medStatus, false);
										string formattedShortNoAssociationsAdministered = FormatMedication(sig, rvm, medStatus == MedicationStatus.Deleted, true, rpm.Notes, false, medStatus, false);
										string formattedShortWithAssociationsAdministered = FormatMedication(sig, rvm, medStatus == MedicationStatus.Deleted, true, rpm.Notes, true, medStatus, false);
										if (rpm.LastModifiedDate.CompareTo(maxModifiedDate) > 0)
										{
											maxModifiedDate = rpm.LastModifiedDate;
										}

										// Medications from a private visit are prefixed with
										// privateBanner. In this branch the full formattedElement
										// goes into both formattedList and
										// formattedListShortWithoutAssociations.
										if (rpm.EnteredFromVisit != null && rpm.EnteredFromVisit.VisitTypeUid == SystemGuid.VisitType_Private)
										{
											formattedList.Add(privateBanner + formattedElement);
											formattedListShortWithoutAssociations.Add(privateBanner + formattedElement);
											formattedListShort.Add(privateBanner + formattedShortAdministered);
											formattedListWithoutAssocations.Add(privateBanner + formattedShortWithAssociationsAdministered);
										}
										else
										{
											formattedList.Add(formattedElement);
											formattedListShortWithoutAssociations.Add(formattedShortNoAssociationsAdministered);
											formattedListShort.Add(formattedShortAdministered);
											formattedListWithoutAssocations.Add(formattedShortWithAssociationsAdministered);
										}
									}
								}
							}
						}
					}
				}
				// When the patient recorded having no medications and nothing was listed, the same
				// dated sentence goes into all four lists so every element still appears.
				if (activeDateNoMeds != DateTime.MinValue && formattedList.Count == 0)
				{
					formattedList.Add("Patient indicated no medications as of " + activeDateNoMeds.ToShortDateString());
					formattedListShort.Add("Patient indicated no medications as of " + activeDateNoMeds.ToShortDateString());
					formattedListShortWithoutAssociations.Add("Patient indicated no medications as of " + activeDateNoMeds.ToShortDateString());
					formattedListWithoutAssocations.Add("Patient indicated no medications as of " + activeDateNoMeds.ToShortDateString());
				}

				if (formattedList.Count > 0)
				{
					formattedText.Length = 0;
					for (int i = 0; i < formattedList.Count; i++)
					{
						formattedText.Append(formattedList[i]);
					}					
					// These first two elements are written without Prefix, while the two below use
					// it.
					writer.WriteStartElement(FieldNames.ActivlanleRiationBeforeVisit.ToString());
					FormatElement(FieldNames.FormattedText.ToString(), formattedText.ToString(), false, false);
					FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(formattedList), false, false);
					writer.WriteEndElement();
				}
				if (formattedListShort.Count > 0)
				{
					writer.WriteStartElement(FieldNames.ActivlanleRiationBeforeVisitShort.ToString());
					FormatElement(FieldNames.FormattedText.ToString(), SemicolonSeparatedList(formattedListShort), false, false);
					FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(formattedListShort), false, false);
					writer.WriteEndElement();
				}
				if (formattedListWithoutAssocations.Count > 0)
				{
					// This element is filled from formattedListWithoutAssocations, which holds the
					// variant built with both short flags set. The element below is filled from
					// formattedListShortWithoutAssociations.
					writer.WriteStartElement(Prefix + FieldNames.ActivlanleRiationBeforeVisitShortWithAssociations.ToString());
					FormatElement(FieldNames.FormattedText.ToString(), SemicolonSeparatedList(formattedListWithoutAssocations), false, false);
					FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(formattedListWithoutAssocations), false, false);
					writer.WriteEndElement();
				}
				if (formattedListShortWithoutAssociations.Count > 0)
				{
					writer.WriteStartElement(Prefix + FieldNames.ActivlanleRiationBeforeVisitWithAssociations.ToString());
					FormatElement(FieldNames.FormattedText.ToString(), SemicolonSeparatedList(formattedListShortWithoutAssociations), false, false);
					FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(formattedListShortWithoutAssociations), false, false);
					writer.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// Writes one element listing the SIGs discontinued in this visit. Every one is formatted
		/// with a null visit medication and no deletion mark, and the element name has no Prefix.
		/// </summary>
		private void GetMedicationsDiscontinuedInVisit()
		{
			if (NeedsDiscontinuedMedsInVisit())
			{
				if (medsDiscontinuedThisVisit != null && medsDiscontinuedThisVisit.Count > 0)
				{
					ArrayList formattedList = new ArrayList();
					RelVisitMedication rvm = null;
					foreach (MedicationSIG sig in medsDiscontinuedThisVisit)
					{
						formattedList.Add (FormatMedication (sig, rvm, false, false, null, false, false)); 
					}

					StringBuilder formattedText = new StringBuilder();
					if (formattedList.Count > 0)
					{
						formattedText.Length = 0;
						for (int i = 0; i < formattedList.Count; i++)
						{
							formattedText.Append(formattedList[i]);
						}
						writer.WriteStartElement(FieldNames.MedicationDiscontinuedInVisit.ToString());
						FormatElement(FieldNames.FormattedText.ToString(), formattedText.ToString(), false, false);
						FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(formattedList), false, false);
						writer.WriteEndElement();
					}
				}
			}
		}

		#endregion Rx
	}
}
