/*
 * Builds the services-performed output for one visit and writes it as elements through the shared
 * writer. It first queues the visit's SP comments in display order, skipping consecutive repeats,
 * and hands them to the comment and addendum processors. It then walks the performed procedures in
 * display order and builds one description per procedure: negation reason, notes, quantity,
 * modifiers, STAT flag, user-defined note, dynamic note, billable time and mileage. Each
 * description goes into flat lists and group dictionaries that are written after the loop. The
 * single notesString buffer is reused and must be cleared between procedures.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using cyviRix.Prm.BusinessObject;

using Neo.Core;
using Neo.Framework;

using log4net;

namespace FrameworkBO.Util.DataFormatters 
{
	/// <summary>
	/// DataSource for Visits
	/// </summary>
	public partial class VisitContentSource : ContentSourceBase
	{
		/// <summary>
		///		getServicesPerformedInfo()
		/// </summary>
		private void GetServicesPerformedInfo()
		{
			// Exits before any output is written when NeedsSP reports the section is not wanted.
			if (!NeedsSP(null))
			{
				return;
			}

			StringBuilder notesString = new StringBuilder("");
			StringBuilder addendumString = new StringBuilder("");

			ArrayList serviceList = new ArrayList();
			ArrayList servicecodeList = new ArrayList();
			ArrayList resultList = new ArrayList();
			Dictionary<string, ArrayList> procedureGrouped = new Dictionary<string, ArrayList>();
			Dictionary<string, ArrayList> procedureCodeGrouped = new Dictionary<string, ArrayList>();

			VisitProcedure visitProcedure;
			IEntityObjectList<VisitComment> comments = null;
			IEntityObjectList<VisitProcedure> vpSortedList = ObjectContext.EntityMapFactory.CreateEntityList<VisitProcedure>();
			bool SPEandMComment = false;
			
			Queue q = new Queue();
			// see if there are any SP files (comments) for this encounter.
			comments = visit.VisitCommentVisit.Find("SPComment != {0}",null);
			// Find can return null or an empty list; both skip the whole comment block, but
			// procedure output below still runs.
			if(comments != null && comments.Count > 0)
			{
				comments.Sort("DisplayOrder", SortDirection.Ascending);
				
				string lastComment = "";
				foreach (VisitComment comment in comments)
				{
					// Only the previously queued text is compared, so a repeat is dropped only
					// when it directly follows the same text; a repeat separated by another
					// comment is queued again.
					if (IsNotEmptyString(comment.SPComment) && !SameText(lastComment, comment.SPComment))
					{
						lastComment = comment.SPComment;
						// Each kept comment adds exactly five items in this fixed order (text, uid
						// string, modifier, date, first-entry flag), so anything reading the queue
						// must take them in groups of five.
						q.Enqueue(comment.SPComment);
						q.Enqueue(comment.VisitCommentUid.ToString());
						q.Enqueue(comment.LastModifiedByUid);
						q.Enqueue(comment.LastModifiedDate);
						// The flag is true when this comment's DisplayOrder equals 0 if the first
						// sorted comment's order is 0, otherwise 1. Orders 0,1,2 mark only the 0
						// entry; orders 1,2 mark the 1 entry; orders 3,4 mark none.
						q.Enqueue(comment.DisplayOrder == (comments[0].DisplayOrder == 0 ? 0 : 1));
					}
				}
				// The addendum pass gets its own copy made before the first pass runs, so it sees
				// every queued entry whatever ProcessCommentQueue does to q.
				Queue qAD = new Queue(q);
				// useEncoding is turned on only around the two comment processors and reset right
				// after, so procedure text below is formatted without it.
				this.useEncoding = true;
				ProcessCommentQueue(FieldNames.ServicesPerformedComment.ToString(), q);
				// Addendum notes for the comments are produced only once the visit is completed.
				if (visit.IsCompleted)
				{
					ProcessCommentAddendumQueue(FieldNames.ServicesPerformedCommentAddendumNotes.ToString(), qAD);
				}
				this.useEncoding = false;
			}

			bool hasAnySP = false;
			// One performed procedure is enough for the section to continue; the comment output
			// above has already been written either way.
			if (visit.VisitProcedureVisit != null)
			{
				foreach (VisitProcedure vp in visit.VisitProcedureVisit)
				{
					if (vp.IsPerformed)
					{
						hasAnySP = true;
						break;
					}
				}
			}

			if( ! hasAnySP )
			{
				return;
			}

			// Procedures are processed by ascending DisplayOrder, which fixes the order of every
			// list built below.
			IEntityObjectList<VisitProcedure> procedureList = visit.VisitProcedureVisit.GetSortedList("DisplayOrder", SortDirection.Ascending);
			
			for (int i = 0; i < procedureList.Count; i++)
			{
				if (procedureList[i].IsPerformed)
				{
					visitProcedure = procedureList[i];
						// Counts non-empty modifiers so the singular or plural wording can be
						// chosen.
						int mods = 0;

						// One E&M procedure is enough to make the E&M time comment be written
						// after the loop.
						if (visitProcedure.Procedure.IsEM)
						{
							SPEandMComment = true; 
						}

						// The reason is added only when the uid is set and the related record and
						// its name both resolve.
						if (visitProcedure.NegationReasonUid != Guid.Empty && visitProcedure.NegationReason != null && visitProcedure.NegationReason.Name != null)
						{
							notesString.Append(" Not performed because: " + visitProcedure.NegationReason.Name + " ");
						}

						if( IsNotEmptyString( visitProcedure.Notes ) )
						{
							notesString.Append( Parenthesize( FormatNotesString( visitProcedure.Notes, visitProcedure.AddendumNotes, visitProcedure.IsAddendum, visitProcedure.LastModifiedByUid, visitProcedure.LastModifiedDate ), true ) );
						}

						// Any non-null addendum, even an empty one, adds an entry and puts the
						// procedure in the list used for the addendum history.
						if( visitProcedure.AddendumNotes != null ) 
						{
							addendumString.Append(FormatAddendaEntry(visitProcedure.Name, visitProcedure.AddendumNotes));

							vpSortedList.Add( visitProcedure );
						}

						// abug 74709 - Qauntities.
						if (!visitProcedure.IsDBNullValue("Unit") && (visitProcedure.Unit > 1))
						{
							// A quantity of 1, or a null Unit, adds nothing; only Unit 2 or more
							// is spelled out.
							notesString.Append(" in a quantity of " + visitProcedure.Unit.ToString());
						}

						// The first modifier gets a leading space and later ones a comma; with
						// modifiers A and C the text becomes " with these modifiers:  A, C".
						StringBuilder modifierString = new StringBuilder("");

						if( ( visitProcedure.ProcedureModifier1 != null ) && IsNotEmptyString( visitProcedure.ProcedureModifier1.ANSICode ) )
						{
							modifierString.Append(" " + visitProcedure.ProcedureModifier1.ANSICode );
							mods++;
						}

						if( ( visitProcedure.ProcedureModifier2 != null ) && IsNotEmptyString( visitProcedure.ProcedureModifier2.ANSICode ) )
						{
							modifierString.Append(", " + visitProcedure.ProcedureModifier2.ANSICode );
							mods++;
						}

						if( ( visitProcedure.ProcedureModifier3 != null ) && IsNotEmptyString( visitProcedure.ProcedureModifier3.ANSICode ) )
						{
							modifierString.Append(", " + visitProcedure.ProcedureModifier3.ANSICode );
							mods++;
						}

						if( ( visitProcedure.ProcedureModifier4 != null ) && IsNotEmptyString( visitProcedure.ProcedureModifier4.ANSICode ) )
						{
							modifierString.Append(", " + visitProcedure.ProcedureModifier4.ANSICode );
							mods++;
						}

						if( mods > 0 )
						{
							if( mods == 1 )
							{
								notesString.Append(" with this modifier:  " + modifierString.ToString());
							}
							else
							{
								notesString.Append(" with these modifiers:  " + modifierString.ToString());
							}
						}

						//get service placed in the machine priority sub-section
						if (visitProcedure.ObservationOrderVisitProcedure != null && visitProcedure.ObservationOrderVisitProcedure.Count > 0)
						{  
							// Only the first observation order is checked for urgency; an urgent
							// type adds " - STAT".
							ObservationOrder o = visitProcedure.ObservationOrderVisitProcedure[0];
							if ((!o.IsDBNullValue("MessageUrgencyUid")) && (o.MessageUrgency.UrgentTypeID == ListMessageUrgency.URGENT_TYPE_ID_URGENT))
							{
								notesString.Append(" - STAT");
							}
						}

					if( IsNotEmptyString( visitProcedure.UserDefinedProcedureNoteText ) )
					{
						// The RTF note is reduced to text and wrapped in pre so its line layout is
						// kept.
						notesString.Append( "<newline/><pre>" + ExtractRtfString( visitProcedure.UserDefinedProcedureNoteText ) + "</pre>" );
					}

					if (IsNotEmptyString(visitProcedure.DpnXml))
					{
						notesString.Append(newlineInXml);
						// The deleted flag and removeDeletedText are passed on so the dynamic note
						// can mark or drop deleted text the same way as the rest of the field.
						notesString.Append(DpnTextFormatter.GetDynamicProcedureNote(visitProcedure.DpnXml, visitProcedure.IsDelete, true, this.removeDeletedText,false) );
					}

                    if (IsNotEmptyString(visitProcedure.BillTimeXml))
                    {
                        XmlDocument billTimeDoc = new XmlDocument();
                        // LoadXml throws on malformed XML and nothing here catches it, so bad
                        // BillTimeXml stops the whole section.
                        billTimeDoc.LoadXml(visitProcedure.BillTimeXml);

                        XmlNode mainNode = billTimeDoc.SelectSingleNode("BillableTime");
                        if (mainNode != null)
                        {
                            notesString.Append(newlineInXml);
                            notesString.Append("<tab/>Billable Time");
                            // Totals are read before the segments but written after them.
                            XmlAttribute totalHours = mainNode.Attributes["hh"];
                            XmlAttribute totalMins = mainNode.Attributes["mm"];
                            XmlNodeList billTimes = mainNode.SelectNodes("BillTime");

                            if (billTimes != null)
                            {
                                foreach (XmlNode billTime in billTimes)
                                {
                                    notesString.Append("<newline/><tab/><tab/>");
                                    XmlNode tempNode = billTime.SelectSingleNode("StartTime");
                                    // The first attribute of each child is taken whatever its
                                    // name; a missing child, no attributes or an empty value skips
                                    // that part.
                                    if (tempNode != null && tempNode.Attributes.Count > 0 && tempNode.Attributes[0].Value.Length > 0)
                                    {
                                        notesString.Append("Start: " + tempNode.Attributes[0].Value);
                                    }
                                    tempNode = billTime.SelectSingleNode("EndTime");
                                    if (tempNode != null && tempNode.Attributes.Count > 0 && tempNode.Attributes[0].Value.Length > 0)
                                    {
                                        notesString.Append("  End: " + tempNode.Attributes[0].Value);
                                    }
                                    tempNode = billTime.SelectSingleNode("SegTime");
                                    if (tempNode != null && tempNode.Attributes.Count > 0 && tempNode.Attributes[0].Value.Length > 0)
                                    {
                                        notesString.Append("  Time Spent: " + tempNode.Attributes[0].Value);
                                    }
                                    tempNode = billTime.SelectSingleNode("Notes");
                                    if (tempNode != null && tempNode.Attributes.Count > 0 && tempNode.Attributes[0].Value.Length > 0)
                                    {
                                        notesString.Append("  Notes: " + tempNode.Attributes[0].Value);
                                    }

                                    // Each segment ends with a period, even when none of its four
                                    // parts had a value.
                                    notesString.Append(".");
                                }
                            }

                            //display total time
                            if ((totalHours != null) || (totalMins != null))
                            {
                                notesString.Append("<newline/><tab/>");
                                notesString.Append("Total Time: ");
                                // hh=2 and mm=15 give "2:15"; only hh=2 gives "2:00"; only mm=15
                                // gives ":15".
                                if ((totalHours != null) && (totalMins != null))
                                {
                                    notesString.Append(totalHours.Value + ":" + totalMins.Value);
                                }
                                else if (totalHours != null)
                                {
                                    notesString.Append(totalHours.Value + ":00");
                                }
                                else
                                {
                                    notesString.Append(":" + totalMins.Value);
                                }
                            }
                        }
                    }

                    if (IsNotEmptyString(visitProcedure.BillOdometerXml))
                    {
                        XmlDocument odDoc = new XmlDocument();
                        // Mileage follows the same pattern as billable time: per-segment lines,
                        // then a total, and LoadXml throws on malformed input.
                        odDoc.LoadXml(visitProcedure.BillOdometerXml);

                        XmlNode mainNode = odDoc.SelectSingleNode("Mileage");
                        if (mainNode != null)
                        {
                            notesString.Append(newlineInXml);
                            notesString.Append("<tab/>Billable Mileage");
                            XmlAttribute totalMiles = mainNode.Attributes["TotalMiles"];
                            XmlNodeList odometers = mainNode.SelectNodes("Odometer");

                            if (odometers != null)
                            {
                                foreach (XmlNode odometer in odometers)
                                {
                                    notesString.Append("<newline/><tab/><tab/>");
                                    XmlNode tempNode = odometer.SelectSingleNode("OdoStart");
                                    if (tempNode != null && tempNode.Attributes.Count > 0 && tempNode.Attributes[0].Value.Length > 0)
                                    {
                                        notesString.Append("Start: " + tempNode.Attributes[0].Value);
                                    }
                                    tempNode = odometer.SelectSingleNode("OdoEnd");
                                    if (tempNode != null && tempNode.Attributes.Count > 0 && tempNode.Attributes[0].Value.Length > 0)
                                    {
                                        notesString.Append("  End: " + tempNode.Attributes[0].Value);
                                    }
                                    tempNode = odometer.SelectSingleNode("SegMiles");
                                    if (tempNode != null && tempNode.Attributes.Count > 0 && tempNode.Attributes[0].Value.Length > 0)
                                    {
                                        notesString.Append("  Net Miles: " + tempNode.Attributes[0].Value);
                                    }
                                    tempNode = odometer.SelectSingleNode("Notes");
                                    if (tempNode != null && tempNode.Attributes.Count > 0 && tempNode.Attributes[0].Value.Length > 0)
                                    {
                                        notesString.Append("  Notes: " + tempNode.Attributes[0].Value);
                                    }

                                    notesString.Append(".");
                                }
                            }

                            // Total Miles is written only when the Mileage element carries a
                            // TotalMiles attribute.
                            if (totalMiles != null)
                            {
                                notesString.Append("<newline/><tab/>");
                                notesString.Append("Total Miles: ");
                                notesString.Append(totalMiles.Value);
                            }
                        }
                    }

					string name = "";
					string code = "";
					// Name and code are derived once and reused for the flat lists and the grouped
					// lists.
					MagicallyCreateProcedureStrings( visitProcedure, out name, out code );
					// Flat lists keep deleted procedures, with their text passed through
					// FormatWithDelete, and carry the full notes text.
					serviceList.Add(FormatWithDelete( name + notesString.ToString(), visitProcedure.IsDelete ));
					servicecodeList.Add(FormatWithDelete( code + " " + name + notesString.ToString(), visitProcedure.IsDelete));

					string procedureGroup="";
					// A procedure whose group uid is empty, whose group does not resolve, or whose
					// group name is null or empty goes under "Ungrouped Procedures".
					if(procedureList[i].Procedure.ProcedureGroupUid != Guid.Empty && procedureList[i].Procedure.ProcedureGroup!=null)
						procedureGroup = procedureList[i].Procedure.ProcedureGroup.Name;
					if(procedureGroup==null || procedureGroup.Length==0)
						procedureGroup = "Ungrouped Procedures";

					// Grouped lists leave out deleted procedures and hold only name or code plus
					// name, without notes.
					if (!visitProcedure.IsDelete)
					{
						// Both dictionaries get a key at the same time, so a key found in one is
						// expected in the other.
						if (procedureGrouped.TryGetValue(procedureGroup, out ArrayList list))
						{
							list.Add(name);
							if (procedureCodeGrouped.TryGetValue(procedureGroup, out list))
							{
								list.Add(code + " " + name);
							}
						}
						else
						{
							list = new ArrayList();
							list.Add(name);
							procedureGrouped.Add(procedureGroup, list);
							list = new ArrayList();
							list.Add(code + " " + name);
							procedureCodeGrouped.Add(procedureGroup, list);
						}
					}

					// Clearing here, after the text has been copied into the lists, keeps one
					// procedure's notes out of the next.
					notesString.Length = 0;

					if( visitProcedure.ObservationOrderVisitProcedure.Count > 0 )
					{
						foreach( ObservationOrder o in visitProcedure.ObservationOrderVisitProcedure )
						{
							// Orders with a null status or status 1 are skipped, and an empty
							// formatted order is not added.
							if( o.ResultStatusIDNull != null && ( o.ResultStatusID != 1 ) )
							{
								String order = FormatOrder( o, visitProcedure.Procedure );
								if( order.Length > 0 )
								{
									resultList.Add(order);
								}
							}
						}							
					}
				}
			}

			if (visit.VisitProcedureVisit.Count > 0)
			{
				if( serviceList.Count > 0 )
				{
                    writer.WriteStartElement(Prefix + FieldNames.ServicesPerformed.ToString());
                    // The text form joins entries with semicolons and ends with a period; the list
                    // form puts each entry on its own line.
                    FormatElement(FieldNames.FormattedText.ToString(), SemicolonSeparatedList(serviceList) + ".", false, false);
                    FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(serviceList), false, false);
                    writer.WriteEndElement();
                }

                if (servicecodeList.Count > 0)
                {
                    writer.WriteStartElement(Prefix + FieldNames.ServicesPerformedWithCodes.ToString());
                    FormatElement(FieldNames.FormattedText.ToString(), SemicolonSeparatedList(servicecodeList) + ".", false, false);
                    FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(servicecodeList), false, false);
                    writer.WriteEndElement();
                }

                FormatGroupedElements(procedureGrouped, FieldNames.ServicesPerformedByGroup.ToString());
				FormatGroupedElements(procedureCodeGrouped, FieldNames.ServicesPerformedWithCodeByGroup.ToString());

                if ( resultList.Count > 0 )
				{
					FormatElement( FieldNames.SPResults.ToString(), NewLineSeparatedList(resultList) );
				}

				// The E&M comment element is written whenever an E&M procedure was found; if no
				// time-based complexity applies, it gets the empty buffer left by the loop.
				if (SPEandMComment == true)
				{
					if (visit.VisitComplexityVisit!=null ) 
					{
						// Time lines are written only when complexity is based on time, whether
						// user entered or automatic.
						if ( 
							visit.VisitComplexityVisit.BasedOnTypeIDNull.HasValue && 
							(visit.VisitComplexityVisit.BasedOnTypeID == (VisitComplexityBase.BasedOnTypeIDs.ComplexityBasedOnTimeUserEntered)||
							visit.VisitComplexityVisit.BasedOnTypeID == (VisitComplexityBase.BasedOnTypeIDs.ComplexityBasedOnTimeAutomatic)
							)
							)
						{
							{
								notesString.Length = 0;
								int counter = 1;
								if (!visit.VisitComplexityVisit.IsDBNullValue("FaceToFaceTime"))
								{
									notesString.Append("(" + counter.ToString() + ") I spent a total of "); 
									counter++;
									notesString.Append(visit.VisitComplexityVisit.FaceToFaceTime);
									notesString.Append(" minutes face to face time");
									notesString.Append(newlineInXml);
								}
								if (!visit.VisitComplexityVisit.IsDBNullValue("CounselingTime"))
								{
									notesString.Append("(" + counter.ToString() + ") I spent a total of "); 
									counter++;
									notesString.Append(visit.VisitComplexityVisit.CounselingTime);
									notesString.Append(" minutes in counseling/coordination of care with the patient");
									notesString.Append(newlineInXml);
								}
								// The description line does not advance the counter because it is
								// always last.
								if (!visit.VisitComplexityVisit.IsDBNullValue("CounselingDescription") && visit.VisitComplexityVisit.CounselingDescription.Length>0)
								{
									notesString.Append("(" + counter.ToString() + ") "); 
									notesString.Append(visit.VisitComplexityVisit.CounselingDescription);
									notesString.Append(newlineInXml);
								}
							}
						}
					}
                    FormatElement(FieldNames.SPEandMComment.ToString(), notesString.ToString());

                }
			}

			// 110433 - dx associations added to the sp field.
			StringBuilder dxAssoc = new StringBuilder();
			// Links are kept only for performed, non-deleted procedures and non-deleted diagnoses
			// on this visit's own procedures.
			if( vpDxes != null )
            {
				foreach (VisitProcedureDiagnosis vpDx in vpDxes)
                {
					if(vpDx.VisitProcedure.IsPerformed && !vpDx.VisitProcedure.IsDelete && !vpDx.VisitDiagnosis.IsDelete && vpDx.VisitProcedure.VisitUid == visit.VisitUid )
					{
						dxAssoc.Append(tableSeparator);
						dxAssoc.Append(vpDx.VisitProcedure.Name);
						dxAssoc.Append(" associated to ");
						dxAssoc.Append(vpDx.VisitDiagnosis.Name);
						dxAssoc.Append(newlineInXml);
					}
				}				
            }
			if( dxAssoc.Length > 0 )
            {
				FormatElement(FieldNames.SPDxAssociations.ToString(), dxAssoc.ToString());
            }

			// Addendum notes come first, followed by the history of the procedures gathered while
			// building them.
			if(addendumString.Length > 0)
			{
				FormatElement(FieldNames.SPAddendumNotes.ToString(), FormatAddendumNotes(addendumString.ToString()) + FormatAddendumHistory(vpSortedList));
			}
		}

		#region Auxiliary Methods
		/// <summary>
		///		void MagicallyCreateProcedureStrings( visitProcedure
		/// </summary>
    /// <param name="visitProcedure"></param>
    /// <param name="procedureName"></param>
    /// <param name="procedureCode"></param>
    private void MagicallyCreateProcedureStrings(VisitProcedure visitProcedure, out string procedureName, out string procedureCode)
    {
      // A code stored on the visit procedure wins over the catalog code. The name falls back to
      // the catalog ShortDescription when the code is empty, when _fieldName is null, or when the
      // stored Name already contains the code. Code "X1" with Name "X1 test" gives
      // ShortDescription; Name "test" is kept.
      if (visitProcedure.IsDBNullValue("Code"))
      {
        procedureCode = visitProcedure.Procedure.Code;
      }
      else
      {
        procedureCode = visitProcedure.Code;
      }

      if (procedureCode.Length > 0)
      {
        if (visitProcedure.IsDBNullValue(_fieldName))
        {
          procedureName = visitProcedure.Procedure.ShortDescription;

          return;
        }
        else
        {
          if (visitProcedure.Name.Contains(procedureCode))
          {
            procedureName = visitProcedure.Procedure.ShortDescription;
          }
          else
          {
            procedureName = visitProcedure.Name;
          }
        }
      }
      else
      {
        procedureName = visitProcedure.Procedure.ShortDescription;
      }
    }
		#endregion

	}
}
