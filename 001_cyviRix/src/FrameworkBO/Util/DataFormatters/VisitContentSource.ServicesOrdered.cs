/*
 * Builds the services-ordered part of a visit's XML output. GetServicesOrderedInfo first queues
 * the visit's services-ordered comments and passes them to the comment processors. It then walks
 * the procedures that are not yet performed, building one phrase per procedure and grouping the
 * procedures by their procedure group. It also collects lab results through FormatOrder and writes
 * everything through the shared writer, using FormatGroupedElements for the grouped forms. The
 * flag useEncoding is shared state and is switched on only around the two comment-queue calls. The
 * two FormatMedication overloads fill in defaults and forward to a fuller overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json.Linq;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
	/// -----------------------------------------------------------------------------
	/// Project	 : Framework
	/// Class	 : VisitContentSource
	/// 
	/// -----------------------------------------------------------------------------
	/// <summary>
	/// This class serializes the content for a Visit into XML for later viewing.
	/// </summary>
	/// -----------------------------------------------------------------------------
	public partial class VisitContentSource : ContentSourceBase
	{
		/// <summary>
		/// Formats a medication.
		/// </summary>
		/// <returns>Formatted medication string.</returns>
		/// <param name="medSIG">Medication SIG of the medication.</param>
		/// <param name="relVisitMedication">Data linking the medication to the visit.</param>
		/// <param name="isDeleted">True if the data corresponds to a deleted object.</param>
		/// <param name="notes">Notes for the medication regimen.</param>
		private string FormatMedication (MedicationSIG medSIG, RelVisitMedication relVisitMedication, bool isDeleted, string notes, bool withAddendum = false)
		{
			// Forwards with needAssociation set to true, shortForm set to false and the status set
			// to Disabled, so callers of this overload always get the associated, long form.
			return FormatMedication(medSIG, relVisitMedication, isDeleted, true, notes, false, MedicationStatus.Disabled, withAddendum);
		}

		/// <summary>
		/// Differs from the overload above only in letting the caller choose needAssociation and
		/// shortForm; the status is still fixed at Disabled.
		/// </summary>
		private string FormatMedication (MedicationSIG medSIG, RelVisitMedication relVisitMedication, bool isDeleted, bool needAssociation, string notes, bool withAddendum = false, bool shortForm = false)
		{
			return FormatMedication(medSIG, relVisitMedication, isDeleted, needAssociation, notes, shortForm, MedicationStatus.Disabled, withAddendum);
		}

		/// <summary>
		/// Formats relevant services ordered information.
		/// </summary>
		private void GetServicesOrderedInfo()
		{
			StringBuilder servicesOrdered = new StringBuilder("");
			StringBuilder addendumNotes = new StringBuilder("");
			VisitProcedure visitProcedure;
			ArrayList services = new ArrayList();
			ArrayList servicesWithCodes = new ArrayList();
			ArrayList soListResult = new ArrayList();
			Dictionary<string, ArrayList> serviceDictionary = new Dictionary<string, ArrayList>();
			Dictionary<string, ArrayList> serviceCodesDictionary = new Dictionary<string, ArrayList>();
			IEntityObjectList<VisitComment> visitSOComments = null;
			IEntityObjectList<VisitProcedure> addedRemovedProcedures = ObjectContext.EntityMapFactory.CreateEntityList<VisitProcedure>();
			Queue visitsQueue = new Queue();

			// Keeps only the visit comments whose SOComment is not null; blank text is filtered
			// out further down.
			visitSOComments = visit.VisitCommentVisit.Find("SOComment != {0}", null);
			if ( visitSOComments != null && visitSOComments.Count > 0 )
			{
				((IEntityObjectList)visitSOComments).Sort("DisplayOrder", SortDirection.Ascending);
				// Holds the last comment text that was queued, so a comment repeating its
				// predecessor (compared with SameText) is skipped. Only adjacent repeats are
				// dropped: A, A, B, A queues A, B, A.
				string LastVisitRecord = "";
				foreach (VisitComment visitComment in visitSOComments)
				{
					// Check whether the visit comment has value or not.
					if (IsNotEmptyString(visitComment.SOComment))
					{
						if (!SameText(LastVisitRecord, visitComment.SOComment))
						{
                            LastVisitRecord = visitComment.SOComment;
							// Each accepted comment adds five entries in this fixed order (text,
							// uid string, modifier uid, date, flag), so the queue length is always
							// a multiple of five.
							visitsQueue.Enqueue(visitComment.SOComment);
							visitsQueue.Enqueue(visitComment.VisitCommentUid.ToString());
							visitsQueue.Enqueue(visitComment.LastModifiedByUid);
							visitsQueue.Enqueue(visitComment.LastModifiedDate);
							// The flag is true for the comment whose DisplayOrder equals 0 when
							// the first sorted comment has order 0, and otherwise for the one with
							// order 1. For orders 0, 1, 2 only the first is flagged; for orders 1,
							// 2 the comment with order 1 is flagged.
							visitsQueue.Enqueue(visitComment.DisplayOrder == (visitSOComments[0].DisplayOrder == 0 ? 0 : 1));
						}
					}
				}
				// Copies the queue before the first processor receives it, so the addendum pass
				// gets every entry whatever ProcessCommentQueue does to the original.
				Queue tempSoQueue = new Queue(visitsQueue);
				useEncoding = true;
				this.ProcessCommentQueue(FieldNames.ServicesOrderedComment.ToString(), visitsQueue);
				// Addendum notes for the comments are produced only once the visit is completed.
				if (visit.IsCompleted)
				{
					this.ProcessCommentAddendumQueue(FieldNames.ServicesOrderedCommentAddendumNotes.ToString(), tempSoQueue);
				}
				useEncoding = false;
			}
			 
			// Becomes true if at least one procedure is not performed. It gates all procedure
			// output below, including the addendum notes, because those are collected only inside
			// that block.
			bool hasNewAddition = false;
			// Format services ordered
			if ( visit.VisitProcedureVisit != null )
			{
				foreach (VisitProcedure vp in visit.VisitProcedureVisit)
				{
					if (!vp.IsPerformed)
						hasNewAddition = true;
				}
			}

			if (hasNewAddition)
			{
				// Sorting by DisplayOrder makes the services, the groups' entries before sorting,
				// and the results follow the visit's display order.
				IEntityObjectList<VisitProcedure> visitProcedureList = visit.VisitProcedureVisit.GetSortedList("DisplayOrder", SortDirection.Ascending);
				for (int i = 0; i < visitProcedureList.Count; i++)
				{
					if (!visitProcedureList[i].IsPerformed)
					{
						StringBuilder modifiers = new StringBuilder("");
						int modifierCount = 0;

						visitProcedure = visitProcedureList[i];

						// servicesOrdered gathers the detail text that follows the current
						// procedure's prefix; it is cleared after each procedure so the details do
						// not carry over.
						if ( visitProcedure.NegationReasonUid != Guid.Empty && visitProcedure.NegationReason != null && visitProcedure.NegationReason.Name != null )
						{
							servicesOrdered.Append(" Order negated because: " + visitProcedure.NegationReason.Name + " ");
						}

						if (IsNotEmptyString(visitProcedure.Notes))
						{
							// The notes are combined with the addendum state and last-modification
							// details and then wrapped in parentheses.
							string str = FormatNotesString(visitProcedure.Notes, visitProcedure.AddendumNotes, visitProcedure.IsAddendum, visitProcedure.LastModifiedByUid, visitProcedure.LastModifiedDate);
							servicesOrdered.Append(Parenthesize(str, true));
						}

						// Any non-null addendum, even an empty one, adds an addenda entry and
						// records the procedure for the addendum history.
						if ( visitProcedure.AddendumNotes != null )
						{
							addendumNotes.Append(FormatAddendaEntry(visitProcedure.Name, visitProcedure.AddendumNotes));
							addedRemovedProcedures.Add(visitProcedure);
						}

						// A quantity is written only when Unit is set and greater than 1, so the
						// usual single unit adds nothing.
						if ( ! visitProcedure.IsDBNullValue("Unit") && visitProcedure.Unit > 1 )
							servicesOrdered.Append(" in a quantity of " + visitProcedure.Unit);

						// The first modifier is written after a space and modifiers 2 to 4 after a
						// comma, whatever earlier slots were filled. With modifiers 1 and 3 set,
						// the text reads " with these modifiers:   25, 59", since the count is 2.
						if ( visitProcedure.ProcedureModifier1 != null && IsNotEmptyString(visitProcedure.ProcedureModifier1.ANSICode) )
						{
							modifiers.Append(" " + visitProcedure.ProcedureModifier1.ANSICode);
							++modifierCount;
						}

						if ( visitProcedure.ProcedureModifier2 != null && IsNotEmptyString(visitProcedure.ProcedureModifier2.ANSICode) )
						{
							modifiers.Append(", " + visitProcedure.ProcedureModifier2.ANSICode);
							++modifierCount;
						}

						if ( visitProcedure.ProcedureModifier3 != null && IsNotEmptyString(visitProcedure.ProcedureModifier3.ANSICode) )
						{
							modifiers.Append(", " + visitProcedure.ProcedureModifier3.ANSICode);
							++modifierCount;
						}

						if ( visitProcedure.ProcedureModifier4 != null && IsNotEmptyString(visitProcedure.ProcedureModifier4.ANSICode) )
						{
							modifiers.Append(", " + visitProcedure.ProcedureModifier4.ANSICode);
							++modifierCount;
						}

						if ( modifierCount > 0 )
						{
							if (modifierCount == 1)
								servicesOrdered.Append(" with this modifier:  " + modifiers.ToString());
							else
								servicesOrdered.Append(" with these modifiers:  " + modifiers.ToString());
						}

						// Only the first observation order is inspected, and " - STAT" is added
						// when its urgency type is the urgent type.
						if ( visitProcedure.ObservationOrderVisitProcedure != null && visitProcedure.ObservationOrderVisitProcedure.Count > 0 )
						{
							ObservationOrder order = visitProcedure.ObservationOrderVisitProcedure[0];
							if ( ! order.IsDBNullValue("MessageUrgencyUid") && order.MessageUrgency.UrgentTypeID == ListMessageUrgency.URGENT_TYPE_ID_URGENT )
								servicesOrdered.Append(" - STAT");
						}

						// Handle any graphical user notes.  
						if (IsNotEmptyString(visitProcedure.UserDefinedProcedureNoteText))
						{
							// The RTF note is reduced to text and placed in a pre block on a new
							// line.
							servicesOrdered.Append( "<newline/><pre>" + ExtractRtfString(visitProcedure.UserDefinedProcedureNoteText) + "</pre>");
						}

						if (IsNotEmptyString(visitProcedure.DpnXml))
						{
							servicesOrdered.Append(newlineInXml);
							// The dynamic procedure note is rendered with the procedure's delete
							// flag and the shared removeDeletedText setting.
							servicesOrdered.Append(DpnTextFormatter.GetDynamicProcedureNote(visitProcedure.DpnXml, visitProcedure.IsDelete, true, removeDeletedText, false));
						}

						string servicePrefix = "";
						string serviceCode = "";
						// Supplies the procedure's display prefix and its code; the prefix goes
						// before the detail text and the code goes before both.
						MagicallyCreateProcedureStrings(visitProcedure, out servicePrefix, out serviceCode);
					
						// Two parallel lists are filled, plain and code-first, each wrapped with
						// the procedure's delete marking.
						services.Add(FormatWithDelete(servicePrefix + servicesOrdered.ToString(), visitProcedure.IsDelete));
						servicesWithCodes.Add(FormatWithDelete((serviceCode + " " + servicePrefix + servicesOrdered.ToString()), visitProcedure.IsDelete));

						string _procedureGroupName = "";
						// Procedures with no group, or a group whose name is null or empty, fall
						// under "Ungrouped Procedures".
						if ( visitProcedure.Procedure.ProcedureGroupUid != Guid.Empty && visitProcedure.Procedure.ProcedureGroup != null )
							_procedureGroupName = visitProcedure.Procedure.ProcedureGroup.Name;

						if (_procedureGroupName == null || _procedureGroupName.Length == 0)
							_procedureGroupName = "Ungrouped Procedures";

						ArrayList sList;
						// The grouped lists hold only the prefix, without notes, modifiers or
						// STAT. Both dictionaries always gain a key together, so when the first
						// lookup succeeds the second one does too. sList is reused for both
						// lookups.
						if (serviceDictionary.TryGetValue(_procedureGroupName, out sList))
						{
							sList.Add(servicePrefix);
							if (serviceCodesDictionary.TryGetValue(_procedureGroupName, out sList))
								sList.Add(serviceCode + " " + servicePrefix);
						}
						else
						{
							sList = new ArrayList();
							sList.Add(servicePrefix);
							serviceDictionary.Add(_procedureGroupName, sList);

							sList = new ArrayList();
							sList.Add(serviceCode + " " + servicePrefix);
							serviceCodesDictionary.Add(_procedureGroupName, sList);
						}

						servicesOrdered.Length = 0;

						// Format ordered results when new procedures are added.
						if ( visitProcedure.ObservationOrderVisitProcedure.Count > 0 )
						{
							foreach (ObservationOrder observationOrder in visitProcedure.ObservationOrderVisitProcedure)
							{
								// iD 22548, the results on OrderOnly should not show on SOResults
								if (observationOrder.ResultStatusIDNull != null && observationOrder.ResultStatusID != 1)
								{
									String result = FormatOrder(observationOrder, visitProcedure.Procedure);
									if (result.Length > 0)
										soListResult.Add(result);
								}

							}
						}
					}
				}

				if (services.Count > 0)
				{
					// The wrapper element holds two forms of the same entries: a
					// semicolon-separated sentence ending in a period, and a newline-separated
					// list.
					writer.WriteStartElement(Prefix + FieldNames.ServicesOrdered.ToString());
					FormatElement(FieldNames.FormattedText.ToString(), SemicolonSeparatedList(services) + ".", false, false);
					FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(services), false, false);
					writer.WriteEndElement();
				}

				if (servicesWithCodes.Count > 0)
				{
					writer.WriteStartElement(Prefix + FieldNames.ServicesOrderedWithCodes.ToString());
					FormatElement(FieldNames.FormattedText.ToString(), SemicolonSeparatedList(servicesWithCodes) + ".", false, false);
					FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(servicesWithCodes), false, false);
					writer.WriteEndElement();
				}

				if ( soListResult.Count > 0 )
				{
					FormatElement(FieldNames.SOResults.ToString(), SemicolonSeparatedList(soListResult));
				}

				// Each grouped element is written only when its dictionary has at least one group.
				FormatGroupedElements(serviceDictionary, FieldNames.ServicesOrderedByGroup.ToString());
				FormatGroupedElements(serviceCodesDictionary, FieldNames.ServicesOrderedWithCodeByGroup.ToString());

				StringBuilder soAssociations = new StringBuilder();
				if ( vpDxes != null )
				{
					// vpDxes is shared instance state. Association lines are kept only for
					// procedures of this visit that are not performed, where neither the procedure
					// nor the diagnosis is deleted.
					foreach ( VisitProcedureDiagnosis vpDx in vpDxes )
					{
						if ( (! vpDx.VisitProcedure.IsPerformed) &&
							(! vpDx.VisitDiagnosis.IsDelete) &&
							(! vpDx.VisitProcedure.IsDelete) &&
							vpDx.VisitProcedure.VisitUid == visit.VisitUid )
						{
							soAssociations.Append(tableSeparator);
							soAssociations.Append(vpDx.VisitProcedure.Name);
							soAssociations.Append(" associated to ");
							soAssociations.Append(vpDx.VisitDiagnosis.Name);
							soAssociations.Append(newlineInXml);
						}
					}
				}
				if ( soAssociations.Length > 0 )
				{
					FormatElement(FieldNames.SODxAssociations.ToString(), soAssociations.ToString());
				}

			}

			// The addendum text is followed by the history of the procedures collected at the
			// addenda step.
			if ( addendumNotes.Length > 0 )
				FormatElement(FieldNames.SOAddendumNotes.ToString(), FormatAddendumNotes(addendumNotes.ToString()) + FormatAddendumHistory(addedRemovedProcedures));
		}

		/// <summary>
		/// Utility function for services ordered, results and diagnosis.  It formats any grouped elements into the approriate XML format.
		/// </summary>
		private void FormatGroupedElements(Dictionary<string, ArrayList> dictionary, string fieldName)
		{
			// For groups X with entries b, a and Y with entry c, the text becomes "X:  a; b.Y:
			// c.". The list gets a line for each group name, followed by each entry on its own
			// line after tableSeparator. Groups appear in dictionary enumeration order.
			if (dictionary.Count > 0)
			{
				StringBuilder list = new StringBuilder();
				StringBuilder text = new StringBuilder();

				foreach (KeyValuePair<string, ArrayList> pair in dictionary)
				{
					list.Append(pair.Key + newlineInXml);
					text.Append(pair.Key + ":  ");

					ArrayList services = pair.Value;
					// Sorting changes the caller's lists in place, so the dictionaries stay sorted
					// after this call.
					services.Sort();

					text.Append(SemicolonSeparatedList(services));
					text.Append(".");

					foreach (string s in services)
						list.Append(tableSeparator + s + newlineInXml);
				}

				writer.WriteStartElement(Prefix + fieldName);
				FormatElement(FieldNames.FormattedText.ToString(), text.ToString(), false, false);
				FormatElement(FieldNames.FormattedList.ToString(), list.ToString(), false, false);
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Formats results ordered information.
		/// </summary>
		private string FormatOrder(ObservationOrder order, ListProcedure procedure)
		{
			// One result is an underlined procedure header, then optional phrases about the lab,
			// providers, flag, notes and dates, then a newline and one line for each observation
			// value.
			StringBuilder soResult = new StringBuilder("");

			if ( procedure != null )
			{
				soResult.Append("<underline>");
				if (procedure.Code != null)
					soResult.Append(procedure.Code);
				if (procedure.ShortDescription != null && procedure.ShortDescription.Length > 0)
					soResult.Append(" - " + procedure.ShortDescription);
				soResult.Append("</underline>");
			}

			if ( order.Laboratory != null && order.Laboratory.Name != null && order.Laboratory.Name.Length > 0 )
				soResult.Append(" performed by " + order.Laboratory.Name);

			if ( order.OrderProvider != null && order.OrderProvider.Person != null && order.OrderProvider.Person.FullName != null )
				soResult.Append(" for " + order.OrderProvider.Person.FullName);

            // The same _fieldName null check gates the observation's name here and each value's
            // name below.
            if (order.Observation != null && !order.Observation.IsDBNullValue(_fieldName))
				soResult.Append(" formatted using " + order.Observation.Name);

			// The None flag writes no result phrase at all. Unknown flags fall back to the raw
			// flag code.
			if ( order.AbnormalFlag != ObservationOrder.AbnormalFlagEnum.None )
			{
				soResult.Append(", result is ");
				switch ( order.AbnormalFlag )
				{
					case ObservationOrder.AbnormalFlagEnum.Critical:
						// Every flag phrase ends with a comma; Critical, Alert and Abnormal are
						// shown bold, and Normal is shown plain.
						soResult.Append("<bold>Critical</bold>,");
						break;
					case ObservationOrder.AbnormalFlagEnum.Alert:
						soResult.Append("<bold>Alert</bold>,");
						break;
					case ObservationOrder.AbnormalFlagEnum.Abnormal:
						soResult.Append("<bold>Abnormal</bold>,");
						break;
					case ObservationOrder.AbnormalFlagEnum.Normal:
						soResult.Append("Normal,");
						break;
					default :
						soResult.Append(order.AbnormalFlagCode + ",");
						break;
				}
			}

			if ( order.Notes != null )
				soResult.Append(" \"" + order.Notes + "\"");

			// The dates are always written in this sequence (ordered, collected, performed,
			// received, results), each only when it has a value.
			if ( order.OrderDateTime.HasValue )
				soResult.Append(" ordered on " + order.OrderDateTime.ToShortDateString());

			if ( order.ExtractDateTime.HasValue )
				soResult.Append(" collected on " + order.ExtractDateTime.ToShortDateString());

			if ( order.PerformDateTime.HasValue )
				soResult.Append(" performed on " + order.PerformDateTime.ToShortDateString());
			
			if ( order.ReceiveDateTime.HasValue )
				soResult.Append(" received on " + order.ReceiveDateTime.ToShortDateString());

			if ( order.ResultDateTime.HasValue )
				soResult.Append(" results on " + order.ResultDateTime.ToShortDateString());

			// The approval date is written only when an approver with a full name is present.
			if ( order.ApproveProvider != null && order.ApproveProvider.Person != null && order.ApproveProvider.Person.FullName != null )
			{
				soResult.Append(" approved by " + order.ApproveProvider.Person.FullName);
				if ( ! order.IsDBNullValue("ApproveDate") )
					soResult.Append(" on " + order.ApproveDate.ToShortDateString());
			}

			// The newline separates the header sentence from the observation value lines.
			soResult.Append(newlineInXml);

			ArrayList observationItems = new ArrayList();
			StringBuilder observationItem = new StringBuilder();
			RelObservationItemLaboratoryFactory relObservationItemLaboratoryFactory = new RelObservationItemLaboratoryFactory(order.Context);

			foreach (ObservationValue observationValue in order.ObservationValueObservationOrder)
			{
				// One builder is reused for every value and cleared at the start of each one.
				observationItem.Length = 0;
				if (!observationValue.IsDBNullValue(_fieldName))
					observationItem.Append((observationValue.Name != null) ? observationValue.Name.Trim() : string.Empty);

				// For a value named Glucose with value 95, units mg/dL, minimum 70, maximum 99 and
				// flag n, the item reads "Glucose = 95 mg/dL normal minimum = 70 normal maximum =
				// 99 N".
				if (!observationValue.IsDBNullValue("ObservationValue") && observationValue.ObservationValue.Length > 0)
					observationItem.Append(" = " + ((observationValue.ObservationValue != null) ? observationValue.ObservationValue.Trim() : string.Empty));

				if (!observationValue.IsDBNullValue("MeasurementUnits") && observationValue.MeasurementUnits.Length > 0)
					observationItem.Append(" " + ((observationValue.MeasurementUnits != null) ? observationValue.MeasurementUnits.Trim() : string.Empty));

				if (!observationValue.IsDBNullValue("StringMin") && observationValue.StringMin.Length > 0)
					observationItem.Append(" normal minimum = " + observationValue.StringMin);

				if (!observationValue.IsDBNullValue("StringMax") && observationValue.StringMax.Length > 0)
					observationItem.Append(" normal maximum = " + observationValue.StringMax);

				if (!observationValue.IsDBNullValue("AbnormalFlagCode"))
					observationItem.Append(" " + ((observationValue.AbnormalFlagCode != null) ? observationValue.AbnormalFlagCode.ToUpper().Trim() : string.Empty));

				if (!observationValue.IsDBNullValue("Notes") && observationValue.Notes.Length > 0)
					observationItem.Append(" (" + ((observationValue.Notes != null) ? observationValue.Notes.Trim() : string.Empty));

				// Values that produced no text are skipped, and each kept line starts with
				// tableSeparator.
				if (observationItem.Length > 0)
					observationItems.Add(tableSeparator + observationItem.ToString());
			}
			if (observationItems.Count > 0)
				soResult.Append(NewLineSeparatedList(observationItems));

			return soResult.ToString();
		}
	}
}
