/*
 * Decides whether a change event on a visit note matches a user's saved visit-note list filter.
 * The criteria come from one of two places: a stored ListFilter record, whose Criteria XML goes
 * through ConvertFilter and ExtractFilterValues into EDDVisitNoteFilterValues, or JSON read
 * straight into that same type. Either way the result sits in the FilterValues property from
 * EDDFilterBase. IsDataEventApplyToFilter reads the column values the event carries through
 * GetEntityDetail, loads the affected Visit and one VisitCoSign record through objContext, and
 * tests each enabled criterion in turn, stopping at the first mismatch. The "Me" criteria compare
 * against the UserId saved in the values when the filter was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Framework;
using Neo.Core;
using Neo.Database;
using System.Xml;
using FrameworkBO.EventDrivenData;
using FrameworkBO.EventDrivenData.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.EventDrivenData.Utils;


namespace cyviRix.FrameworkBO.EventDrivenData.Filters
{
    /// <summary>
    /// The criteria combine as a logical AND: an event matches only if every criterion the filter
    /// turns on accepts it. Most criteria read a named column from the event's EntityDetails. The
    /// co-sign, superbill, visit-type, appointment and transcription checks read records loaded
    /// from the database instead.
    /// </summary>
    public class EDDVisitNoteFilter : EDDFilterBase, IEDDFilter<EDDVisitNoteFilterValues>
    {
        /// <summary>
        /// Builds the filter from a stored ListFilter record. The filter id and context are wrapped
        /// in ListFilterParams and VisitFilterConvertArgs so that ConvertFilter can look up the
        /// record and parse its criteria. The user id travels with them because every "Me"
        /// criterion later compares event columns against it. If no record is found, FilterValues
        /// stays unset and IsDataEventApplyToFilter rejects every event.
        /// </summary>
        public EDDVisitNoteFilter(ObjectContext context, Guid filterId, Guid userId)
        {
            ListFilterParams filterParams = new ListFilterParams();
            filterParams.FilterId = filterId;
            filterParams.ObjContext = context;
            VisitFilterConvertArgs convertArgs = new VisitFilterConvertArgs() 
            {  FilterParams = filterParams, 
               UserId = userId };
            // The database read and XML parsing happen here, so a constructed instance is ready
            // for matching with no further setup call.
            ConvertFilter(convertArgs);
        }

        /// <summary>
        /// Builds the filter from JSON in the EDDVisitNoteFilterValues shape, with no database
        /// access. The raw text is kept in FilterValuesJSON next to the parsed values. A null or
        /// empty string leaves FilterValues null, so IsDataEventApplyToFilter returns false for
        /// every event.
        /// </summary>
        public EDDVisitNoteFilter(string filterJSON)
        {
            if (!String.IsNullOrEmpty(filterJSON))
            {
                this.FilterValuesJSON = filterJSON;
                this.FilterValues = EDDFilterUtil.ConvertFromJSON<EDDVisitNoteFilterValues>(filterJSON);
            }
        }

        /// <summary>
        /// Uses a direct cast. A null FilterValues gives null, and a FilterValues of another type
        /// throws InvalidCastException instead of returning null.
        /// </summary>
        public EDDVisitNoteFilterValues GetFilterValues()
        {
            return (EDDVisitNoteFilterValues)this.FilterValues;
        }

        /// <summary>
        /// Returns true only when every enabled criterion accepts the event. For a column-based
        /// criterion, a missing column rejects the event, while a column that is present but empty
        /// lets that criterion pass. objContext is handed to the Visit and VisitCoSign factories
        /// and to the transcription query, so the caller chooses which database session answers
        /// those lookups.
        /// </summary>
        public bool IsDataEventApplyToFilter(EDDChangeEventDetails eventDetails, ObjectContext objContext = null)
        {
            if (this.FilterValues != null)
            {
                EDDVisitNoteFilterValues visitNoteFilterValues = this.FilterValues as EDDVisitNoteFilterValues;
                Guid visitUid = Guid.Empty;

                cyviRix.Prm.BusinessObject.Visit visit = null;
                cyviRix.Prm.BusinessObject.VisitCoSign visitCoSign = null;

                // The VisitUid column gates the whole method: without it the event is rejected
                // before any criterion is examined, even for a filter that enables nothing.
                EDDEntityDetail visitUidDetail = GetEntityDetail(eventDetails, "VisitUid");
                if (visitUidDetail == null)
                {
                    return false;
                }
                else
                {
                    // An empty VisitUid leaves visit and visitCoSign null; the co-sign criteria
                    // then skip, but the visit-type and appointment criteria below
                    // dereference visit without a null check.
                    if (!String.IsNullOrEmpty(visitUidDetail.ColumnValue))
                    {
                        // new Guid throws FormatException on text that is not a GUID, so a
                        // malformed VisitUid escapes this method as an exception instead of
                        // producing false. The same holds for every other GUID column parsed
                        // below.
                        visitUid = new Guid(visitUidDetail.ColumnValue);

                        //GetVisit
                        cyviRix.Prm.BusinessObject.VisitFactory factory = new cyviRix.Prm.BusinessObject.VisitFactory(objContext);
                        // The co-sign lookup that follows runs only when a visit was found.
                        visit = factory.FindObject(visitUid);

                        //GetVisitCoSign

                        if (visit != null)
                        {
                            // Only one co-sign row per visit is fetched, so all the co-sign,
                            // originating-provider and approval criteria below judge the visit by
                            // that single record.
                            visitCoSign = new VisitCoSignFactory(objContext).FindFirst("VisitUid={0}", visitUid);
                        }



                    }
                }


               
                //VisitStartDate
                if (visitNoteFilterValues.VisitStartDate != DateTime.MinValue)
                {
                    EDDEntityDetail visitDateDetail = GetEntityDetail(eventDetails, "VisitDate");
                    if (visitDateDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        DateTime dateStart = EDDFilterUtil.ConvertDate("yyyy-MM-dd", visitDateDetail.ColumnValue);

                        if (dateStart < visitNoteFilterValues.VisitStartDate)
                        {
                            return false;
                        }
                    }
                }
                //VisitEndDate
                if (visitNoteFilterValues.VisitEndDate != DateTime.MinValue)
                {
                    EDDEntityDetail visitDateDetail = GetEntityDetail(eventDetails, "VisitDate");
                    if (visitDateDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        DateTime dateEnd = EDDFilterUtil.ConvertDate("yyyy-MM-dd", visitDateDetail.ColumnValue);

                        if (dateEnd > visitNoteFilterValues.VisitEndDate)
                        {
                            return false;
                        }
                    }
                }

                //other user
                if (visitNoteFilterValues.ProviderOther && visitNoteFilterValues.Provider.Count > 0)
                {
                    EDDEntityDetail providerUidDetail = GetEntityDetail(eventDetails, "ProviderUid");
                    if (providerUidDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(providerUidDetail.ColumnValue))
                        {
                            Guid providerUid = new Guid(providerUidDetail.ColumnValue);

                            if (!visitNoteFilterValues.Provider.Contains(providerUid))
                            {
                                return false;
                            }
                        }
                    }
                }
                //me
                if (visitNoteFilterValues.ProviderMe)
                {
                    EDDEntityDetail providerUidDetail = GetEntityDetail(eventDetails, "ProviderUid");
                    if (providerUidDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(providerUidDetail.ColumnValue))
                        {
                            Guid providerUid = new Guid(providerUidDetail.ColumnValue);

                            if (visitNoteFilterValues.UserId != providerUid)
                            {
                                return false;
                            }
                        }
                    }
                }

                // Same rule as ProviderMe, applied to the RenderingProviderUid column.
                if (visitNoteFilterValues.RenderingProviderMe)
                {
                    EDDEntityDetail renderingProviderUidDetail = GetEntityDetail(eventDetails, "RenderingProviderUid");
                    if (renderingProviderUidDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(renderingProviderUidDetail.ColumnValue))
                        {
                            Guid renderingProviderUid = new Guid(renderingProviderUidDetail.ColumnValue);

                            if (visitNoteFilterValues.UserId != renderingProviderUid)
                            {
                                return false;
                            }
                        }
                    }
                }

                // As with providers, an empty RenderingProvider list disables this check even when
                // the flag is on.
                if (visitNoteFilterValues.RenderingProviderOther && visitNoteFilterValues.RenderingProvider.Count > 0)
                {
                    EDDEntityDetail renderingProviderUidDetail = GetEntityDetail(eventDetails, "RenderingProviderUid");
                    if (renderingProviderUidDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(renderingProviderUidDetail.ColumnValue))
                        {
                            Guid renderingProviderUid = new Guid(renderingProviderUidDetail.ColumnValue);

                            if (!visitNoteFilterValues.RenderingProvider.Contains(renderingProviderUid))
                            {
                                return false;
                            }
                        }

                    }
                }

                // Compares the LastModifiedByUid column against the filter owner, so an event
                // passes only if the owner made the most recent change.
                if (visitNoteFilterValues.LastModifiedMe)
                {
                    EDDEntityDetail lastModifiedByUidDetail = GetEntityDetail(eventDetails, "LastModifiedByUid");
                    if (lastModifiedByUidDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(lastModifiedByUidDetail.ColumnValue))
                        {
                            Guid lastModifiedByUid = new Guid(lastModifiedByUidDetail.ColumnValue);

                            if (visitNoteFilterValues.UserId != lastModifiedByUid)
                            {
                                return false;
                            }
                        }
                    }
                }

                // This list is not checked for emptiness, unlike the provider lists. With
                // LastModifiedOther on and no users listed, any event with a non-empty
                // LastModifiedByUid fails.
                if (visitNoteFilterValues.LastModifiedOther)
                {
                    EDDEntityDetail lastModifiedByUidDetail = GetEntityDetail(eventDetails, "LastModifiedByUid");
                    if (lastModifiedByUidDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(lastModifiedByUidDetail.ColumnValue))
                        {
                            Guid lastModifiedByUid = new Guid(lastModifiedByUidDetail.ColumnValue);

                            if (!visitNoteFilterValues.LastModifiedUser.Contains(lastModifiedByUid))
                            {
                                return false;
                            }
                        }
                    }
                }

                // The co-sign criteria read the VisitCoSign record loaded above, not event
                // columns, and are skipped when no such record exists. A visit that has no co-sign
                // row therefore passes all of them.
                if (visitNoteFilterValues.CosignProviderMe && visitCoSign != null)
                {
                    if (visitNoteFilterValues.UserId != visitCoSign.CosignUid)
                    {
                        return false;
                    }
                }

                // There is no emptiness test on CosignProvider here. With the flag on and an empty
                // list, any visit that has a co-sign record fails.
                if (visitNoteFilterValues.CosignProviderOther && visitCoSign != null)
                {
                    if (!visitNoteFilterValues.CosignProvider.Contains(visitCoSign.CosignUid))
                    {
                        return false;
                    }
                }

                // The originating provider is taken from the co-sign record's CompletedUid, not
                // from any event column.
                if (visitNoteFilterValues.OriginatingProviderMe && visitCoSign != null)
                {
                    if (visitNoteFilterValues.UserId != visitCoSign.CompletedUid)
                    {
                        return false;
                    }
                }

                // Unlike the co-sign list, an empty OriginatingProvider list disables this check.
                if (visitNoteFilterValues.OriginatingProviderOther && visitCoSign != null && visitNoteFilterValues.OriginatingProvider.Count > 0)
                {
                    if (!visitNoteFilterValues.OriginatingProvider.Contains(visitCoSign.CompletedUid))
                    {
                        return false;
                    }
                }

                // "All" accepts only the Approver and Waiting states. A co-sign record in any
                // other IsApproved state fails.
                if (visitNoteFilterValues.ApprovalStatusAll && visitCoSign !=null)
                {
                    if (visitCoSign.IsApproved != VisitCoSign.IsApproveds.Approver && visitCoSign.IsApproved != VisitCoSign.IsApproveds.Waiting)
                    {
                        return false;
                    }
                }
                // Requires the Approver state. Combined with ApprovalStatusWaiting, no co-sign
                // record can pass, since IsApproved holds one value at a time.
                if (visitNoteFilterValues.ApprovalStatusApproved && visitCoSign != null)
                {
                    if (visitCoSign.IsApproved != VisitCoSign.IsApproveds.Approver)
                    {
                        return false;
                    }
                }
                // Requires the Waiting state. Visits with no co-sign record still pass.
                if (visitNoteFilterValues.ApprovalStatusWaiting && visitCoSign != null)
                {
                    if (visitCoSign.IsApproved != VisitCoSign.IsApproveds.Waiting)
                    {
                        return false;
                    }
                }

                // This block reads the IsCompleted column, as do the incomplete check and the
                // second complete check; when VisitComplete is on, that column
                // must be present.
                if (visitNoteFilterValues.VisitComplete)
                {
                    EDDEntityDetail isCompleteDetail = GetEntityDetail(eventDetails, "IsCompleted");
                    if (isCompleteDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(isCompleteDetail.ColumnValue))
                        {
                            // The text counts as true only if it reads "true" in any letter case.
                            // Any other non-empty text, such as "1", counts as incomplete and
                            // fails this check.
                            bool isComplete = (isCompleteDetail.ColumnValue.ToLower() == "true" ? true : false);

                            if (isComplete != visitNoteFilterValues.VisitComplete)
                            {
                                return false;
                            }
                        }
                    }
                }

                // Rejects the event when IsCompleted reads true. An empty column value passes, so
                // the event's completion state is then left untested.
                if (visitNoteFilterValues.VisitIncomplete)
                {
                    EDDEntityDetail isCompleteDetail = GetEntityDetail(eventDetails, "IsCompleted");
                    if (isCompleteDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(isCompleteDetail.ColumnValue))
                        {
                            bool isComplete = (isCompleteDetail.ColumnValue.ToLower() == "true" ? true : false);

                            if (isComplete)
                            {
                                return false;
                            }
                        }
                    }
                }
                // Requires IsCompleted to read true. The event is rejected when the column is
                // missing or holds non-"true" text, and passes when the value is empty.
                if (visitNoteFilterValues.VisitComplete)
                {
                    EDDEntityDetail isCompletedDetail = GetEntityDetail(eventDetails, "IsCompleted");
                    if (isCompletedDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(isCompletedDetail.ColumnValue))
                        {
                            bool isCompleted = (isCompletedDetail.ColumnValue.ToLower() == "true" ? true : false);

                            if (!isCompleted)
                            {
                                return false;
                            }
                        }
                    }
                }

                // An empty ClinicalNoteType list means no note-type restriction. Otherwise the
                // event's ClinicalNoteTypeUid must be one of the listed ids.
                if (visitNoteFilterValues.ClinicalNoteType.Count > 0)
                {
                    EDDEntityDetail clinicalNoteTypeUidDetail = GetEntityDetail(eventDetails, "ClinicalNoteTypeUid");
                    if (clinicalNoteTypeUidDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(clinicalNoteTypeUidDetail.ColumnValue))
                        {
                            Guid clinicalNoteTypeUid = new Guid(clinicalNoteTypeUidDetail.ColumnValue);

                            if (!visitNoteFilterValues.ClinicalNoteType.Contains(clinicalNoteTypeUid))
                            {
                                return false;
                            }
                        }
                    }
                }

                // The superbill status of the event is tested only when the SuperbillRequired
                // column reads true. If it reads false, or is empty, this criterion passes without
                // looking at any superbill. If a superbill is required, the loaded visit needs at
                // least one SuperbillVisit in Ready to Submit status.
                if (visitNoteFilterValues.SuperbillStatusReadyToSubmit)
                {
                    EDDEntityDetail superbillRequired = GetEntityDetail(eventDetails, "SuperbillRequired");
                    if (superbillRequired == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(superbillRequired.ColumnValue))
                        {
                            bool isReadyToSubmit = (superbillRequired.ColumnValue.ToLower() == "true" ? true : false);

                            if (isReadyToSubmit)
                            {
                                if (visit == null)
                                {
                                    return false;
                                }
                                // Goes through the visit's SuperbillVisit collection, so each
                                // check may load those records through the visit object.
                                var superbill = visit.SuperbillVisit.Where(x => x.SuperbillStatusUid == SystemGuid.ListSuperbillStatus_Ready_to_Submit);
                                if (superbill.Count() == 0)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                // For a visit that requires a superbill, at least one SuperbillVisit must be in
                // Ready to Review or Ready to Submit status. A visit whose superbills are all in
                // other statuses fails.
                if (visitNoteFilterValues.SuperbillStatusNotReady)
                {
                    EDDEntityDetail superbillRequired = GetEntityDetail(eventDetails, "SuperbillRequired");
                    if (superbillRequired == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(superbillRequired.ColumnValue))
                        {
                            bool isNotReady = (superbillRequired.ColumnValue.ToLower() == "true" ? true : false);

                            if (isNotReady)
                            {
                                if (visit == null)
                                {
                                    return false;
                                }
                                var superbill = visit.SuperbillVisit.Where(x => x.SuperbillStatusUid == SystemGuid.ListSuperbillStatus_Ready_to_Review || x.SuperbillStatusUid == SystemGuid.ListSuperbillStatus_Ready_to_Submit);
                                if (superbill.Count() == 0)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                // For a visit that requires a superbill, at least one SuperbillVisit must be in
                // Ready to Review status. With several superbill flags on, each must hold on its
                // own.
                if (visitNoteFilterValues.SuperbillStatusReadyToReview)
                {
                    EDDEntityDetail superbillRequired = GetEntityDetail(eventDetails, "SuperbillRequired");
                    if (superbillRequired == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(superbillRequired.ColumnValue))
                        {
                            bool isReadyToReview = (superbillRequired.ColumnValue.ToLower() == "true" ? true : false);

                            if (isReadyToReview)
                            {
                                if (visit == null)
                                {
                                    return false;
                                }
                                var superbill = visit.SuperbillVisit.Where(x => x.SuperbillStatusUid == SystemGuid.ListSuperbillStatus_Ready_to_Review);
                                if (superbill.Count() == 0)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                // A standard visit here is one whose VisitType reference is null. The visit-type
                // flags combine with AND, so turning on two of them, such as Refill and Private,
                // rejects every visit, since VisitTypeUid holds one value at a time.
                if (visitNoteFilterValues.StandardVisit)
                {
                    if (((VisitBase)visit).VisitType != null)
                    {
                        return false;
                    }
                }
                // Passes only when VisitTypeUid equals the system Refill type id.
                if (visitNoteFilterValues.RefillVisit)
                {
                    if (((VisitBase)visit).VisitTypeUid != SystemGuid.VisitType_Refill)
                    {
                        return false;
                    }
                }

                // Passes only when VisitTypeUid equals the system Private type id.
                if (visitNoteFilterValues.PrivateVisit)
                {
                    if (visit.VisitTypeUid != SystemGuid.VisitType_Private)
                    {
                        return false;
                    }
                }

                // Passes only when VisitTypeUid equals the system Lab type id.
                if (visitNoteFilterValues.LabVisit)
                {
                    if (visit.VisitTypeUid != SystemGuid.VisitType_Lab)
                    {
                        return false;
                    }
                }

                // Passes only when VisitTypeUid equals the system StrikeOut type id.
                if (visitNoteFilterValues.StrikeOutVisit)
                {
                    if (visit.VisitTypeUid != SystemGuid.VisitType_StrikeOut)
                    {
                        return false;
                    }
                }

                // An empty Patient list means no patient restriction. Otherwise a present
                // PatientUid column must hold one of the listed ids, and an empty column value
                // passes.
                if (visitNoteFilterValues.Patient.Count() > 0)
                {
                    EDDEntityDetail patientUidDetail = GetEntityDetail(eventDetails, "PatientUid");
                    if (patientUidDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(patientUidDetail.ColumnValue))
                        {
                            Guid patientUid = new Guid(patientUidDetail.ColumnValue);

                            if (!visitNoteFilterValues.Patient.Contains(patientUid))
                            {
                                return false;
                            }
                        }
                    }
                }

                // Same pattern for the ServiceSiteUid column against the ServiceSite list.
                if (visitNoteFilterValues.ServiceSite.Count() > 0)
                {
                    EDDEntityDetail serviceSiteUidDetail = GetEntityDetail(eventDetails, "ServiceSiteUid");
                    if (serviceSiteUidDetail == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(serviceSiteUidDetail.ColumnValue))
                        {
                            Guid serviceSiteUid = new Guid(serviceSiteUidDetail.ColumnValue);

                            if (!visitNoteFilterValues.ServiceSite.Contains(serviceSiteUid))
                            {
                                return false;
                            }
                        }
                    }
                }

                // Requires the loaded visit to have an appointment. Turning on both VisitHasAppt
                // and VisitNoAppt rejects every event.
                if (visitNoteFilterValues.VisitHasAppt)
                {
                    if (((VisitBase)visit).Appointment == null)
                    {
                        return false;
                    }
                }
                // Requires the loaded visit to have no appointment.
                if (visitNoteFilterValues.VisitNoAppt)
                {
                    if (((VisitBase)visit).Appointment != null)
                    {
                        return false;
                    }
                }

                // Entered only when transcription statuses were chosen, a visit was found and that
                // visit has a voice attachment. It calls the database function
                // GetVoiceAttachmentStatus with the attachment's recorded, sent, received and
                // merged dates and its ready-to-transcribe flag, through objContext.
                if (visitNoteFilterValues.TranscriptonStatus.Count() > 0 && visit != null)
                {
                    if (((VisitBase)visit).VoiceAttachment != null)
                    {
                        // The values go in as command parameters, not spliced into the SQL text.
                        DataStoreCommand cmd = new DataStoreCommand();
                        cmd.CommandText = "SELECT dbo.GetVoiceAttachmentStatus(@dateRecorded, @dateSent, @datereceived, @dateMerged, @readyToTranscribe)";
                        cmd.CommandType = System.Data.CommandType.Text;

                        DateTime dateRecording = ((VoiceAttachmentBase)((VisitBase)visit).VoiceAttachment).DateRecorded;
                        DateTime dateSent = ((VoiceAttachmentBase)((VisitBase)visit).VoiceAttachment).DateSent;
                        DateTime dateReceived = ((VoiceAttachmentBase)((VisitBase)visit).VoiceAttachment).DateReceived;
                        DateTime dateMerged = ((VoiceAttachmentBase)((VisitBase)visit).VoiceAttachment).DateMerged;
                        bool readyToTranscribe = ((VoiceAttachmentBase)((VisitBase)visit).VoiceAttachment).ReadyToTranscribe;

                        cmd.AddParameter("@dateRecorded", ((VoiceAttachmentBase)((VisitBase)visit).VoiceAttachment).DateRecorded);
                        cmd.AddParameter("@dateSent", ((VoiceAttachmentBase)((VisitBase)visit).VoiceAttachment).DateSent);
                        cmd.AddParameter("@dateReceived", ((VoiceAttachmentBase)((VisitBase)visit).VoiceAttachment).DateReceived);
                        cmd.AddParameter("@dateMerged", ((VoiceAttachmentBase)((VisitBase)visit).VoiceAttachment).DateMerged);
                        cmd.AddParameter("@readyToTranscribe", ((VoiceAttachmentBase)((VisitBase)visit).VoiceAttachment).ReadyToTranscribe);
                        object status = objContext.ExecuteScalar(cmd);

                    }
                }

                // Guid.Empty means no appointment status was chosen. Visits with no appointment,
                // or none found, pass. Only an existing appointment with a different
                // AppointmentStatusUid fails.
                if (visitNoteFilterValues.AppointmentStatusUid != Guid.Empty && visit != null)
                {
                    if (((VisitBase)visit).Appointment != null)
                    {
                        if (((AppointmentBase)((VisitBase)visit).Appointment).AppointmentStatusUid != visitNoteFilterValues.AppointmentStatusUid)
                        {
                            return false;
                        }
                    }
                }

                // Same rule for the appointment's CalendarUid: visits without an appointment are
                // not filtered out by calendar.
                if (visitNoteFilterValues.CalendarUid != Guid.Empty && visit != null)
                {
                    if (((VisitBase)visit).Appointment != null)
                    {
                        if (((AppointmentBase)((VisitBase)visit).Appointment).CalendarUid != visitNoteFilterValues.CalendarUid)
                        {
                            return false;
                        }
                    }
                }
                // Reached only when every enabled criterion has accepted the event.
                return true;

            }
            // No filter values were ever set, from a record or from JSON, so nothing can match.
            return false;
        }


        /// <summary>
        /// Returns the first entity detail whose ColumnName equals colName exactly, using a
        /// case-sensitive ordinal string comparison. It returns null when no detail has that name
        /// or when colName is null or empty. Callers treat null as "column not present" and reject
        /// the event.
        /// </summary>
        private EDDEntityDetail GetEntityDetail(EDDChangeEventDetails eventDetails, string colName)
        {
            if (!String.IsNullOrEmpty(colName))
            {
                var entityDetail = eventDetails.EntityDetails.FirstOrDefault(x => x.ColumnName == colName);
                return entityDetail;
            }
            return null;
        }

        /// <summary>
        /// Overrides the base conversion step. args must be a VisitFilterConvertArgs carrying the
        /// filter id, context and user id. When GetListFilterObject finds no record, FilterValues
        /// keeps its earlier value, which for the database constructor means unset.
        /// </summary>
        protected override void ConvertFilter(object args = null)
        {
            if (args != null)
            {
                VisitFilterConvertArgs convertArgs = args as VisitFilterConvertArgs;
                cyviRix.Prm.BusinessObject.ListFilter filter = this.GetListFilterObject(convertArgs.FilterParams.ObjContext, convertArgs.FilterParams.FilterId);

                if (filter != null)
                {
                    EDDVisitNoteFilterValues values = this.ExtractFilterValues(filter.Criteria, convertArgs.FilterParams.FilterId, convertArgs.UserId);
                    // Sets FilterId again, although ExtractFilterValues already assigned it, so
                    // the stored values always carry the id the record was loaded under.
                    values.FilterId = convertArgs.FilterParams.FilterId; 
                    this.FilterValues = values;
                }
            }
        }

        /// <summary>
        /// Finds the first Control element, at any depth, whose Name attribute equals ctrlName.
        /// Matching uses the name alone. It returns null when the document is null, the name is
        /// empty, or no element matches.
        /// </summary>
        private XmlNode GetNode(XmlDocument xmlDoc, string ctrlName, string parentCtrlName = null)
        {
            if (xmlDoc != null && !String.IsNullOrEmpty(ctrlName))
            {
                XmlNode node = null;
                node = xmlDoc.SelectSingleNode("//Control[@Name='" + ctrlName +"']");
                return node;
            }
            return null;
        }

        /// <summary>
        /// Splits a semicolon-separated string of ids into a list of Guids through
        /// EDDFilterUtil.TransformString.
        /// </summary>
        private List<Guid> CreateGuidList(string uids)
        {
            return EDDFilterUtil.TransformString(uids, ';');
        }

        /// <summary>
        /// Turns the stored Criteria XML into filter values, one control at a time. A control that
        /// is absent leaves its property at the value EDDVisitNoteFilterValues starts with. A
        /// control that is present must carry the attribute read for it, since indexing a missing
        /// attribute yields null and reading its Value then throws. FilterId and UserId are always
        /// set, even when the XML is empty.
        /// </summary>
        private EDDVisitNoteFilterValues ExtractFilterValues(string filterXml, Guid filterId, Guid userId)
        {
            EDDVisitNoteFilterValues filter = new EDDVisitNoteFilterValues();
            filter.FilterId = filterId;
            filter.UserId = userId;

            if (!String.IsNullOrEmpty(filterXml))
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode matchNode = null;

                // The stored criteria are a run of sibling Control elements with no single root,
                // and XmlDocument needs exactly one root to parse. Wrapping them in a Controls
                // element satisfies that. Malformed criteria make LoadXml throw XmlException.
                xmlDoc.LoadXml("<Controls>" + filterXml + "</Controls>");

                
                //VisitStartDate
                matchNode = GetNode(xmlDoc, "_timespanDate");
                if (matchNode != null)
                {
                    // The start and end dates both come from the single _timespanDate control,
                    // read through its StartDate and EndDate attributes.
                    filter.VisitStartDate = EDDFilterUtil.ConvertDate(matchNode.Attributes["StartDate"].Value);
                }
                //VisitEndDate
                matchNode = GetNode(xmlDoc, "_timespanDate");
                if (matchNode != null)
                {
                    filter.VisitEndDate = EDDFilterUtil.ConvertDate(matchNode.Attributes["EndDate"].Value);
                }

                //ProviderMe
                matchNode = GetNode(xmlDoc, "radioProviderMe");
                if (matchNode != null)
                {
                   // Each radio or checkbox flag is true only when its Value attribute reads
                   // "true" in any letter case. Every other value gives false.
                   filter.ProviderMe = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }
                // Provider List
                matchNode = GetNode(xmlDoc, "findProvider");
                if (matchNode != null)
                {
                    // The Guid attribute holds the chosen provider ids separated by semicolons.
                    // They are only applied when radioProviderList is also true.
                    filter.Provider = CreateGuidList(matchNode.Attributes["Guid"].Value);
                }
                //ProviderOther
                matchNode = GetNode(xmlDoc, "radioProviderList");
                if (matchNode != null)
                {
                   filter.ProviderOther = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //RenderingProviderMe
                matchNode = GetNode(xmlDoc, "radioRenderingProviderMe");
                if (matchNode != null)
                {
                    filter.RenderingProviderMe = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }
                //RenderingProviderList
                matchNode = GetNode(xmlDoc, "findRenderingProvider");
                if (matchNode != null)
                {
                    filter.RenderingProvider = CreateGuidList(matchNode.Attributes["Guid"].Value);
                }
                //RenderingProviderOther
                matchNode = GetNode(xmlDoc, "radioRenderingProviderList");
                if (matchNode != null)
                {
                    filter.RenderingProviderOther = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //LastModifiedMe
                matchNode = GetNode(xmlDoc, "radioLastModifiedMe");
                if (matchNode != null)
                {
                    filter.LastModifiedMe = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }
                //LastModifiedUser
                matchNode = GetNode(xmlDoc, "findLastModifiedUser");
                if (matchNode != null)
                {
                    filter.LastModifiedUser = CreateGuidList(matchNode.Attributes["Guid"].Value);
                }
                //LastModifiedOther
                matchNode = GetNode(xmlDoc, "radioLastModifiedList");
                if (matchNode != null)
                {
                    filter.LastModifiedOther = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //CosignProvider
                matchNode = GetNode(xmlDoc, "findCosignProvider", "panelCosignProvider");
                if (matchNode != null)
                {
                    filter.CosignProvider = CreateGuidList(matchNode.Attributes["Guid"].Value);
                }
                XmlNodeList oldMatchNode = xmlDoc.SelectNodes("/Controls/Control/Control[@Name='radioCosignProviderMe']");
                //CosignProviderMe
                matchNode = GetNode(xmlDoc, "radioCosignProviderMe");

                if (matchNode != null)
                {
                    filter.CosignProviderMe = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }
                //CosignProviderList
                matchNode = GetNode(xmlDoc, "radioCosignProviderList", "panelCosignProvider");
                if (matchNode != null)
                {
                    filter.CosignProviderOther = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //OriginatingProvider
                matchNode = GetNode(xmlDoc, "findCompletedProvider");
                // The originating-provider list comes from the findCompletedProvider control,
                // matching the CompletedUid field that IsDataEventApplyToFilter checks it against.
                if (matchNode != null)
                {
                    filter.OriginatingProvider = CreateGuidList(matchNode.Attributes["Guid"].Value);
                }
                //PreparedByMe
                matchNode = GetNode(xmlDoc, "radioOriginatingProviderMe");
                if (matchNode != null)
                {
                    filter.OriginatingProviderMe = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //PreparedByList
                matchNode = GetNode(xmlDoc, "radioOriginatingProviderList");
                if (matchNode != null)
                {
                    filter.OriginatingProviderOther = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //ApprovalStatusAll
                matchNode = GetNode(xmlDoc, "radioApprovalStatusAll");
                // The three approval-status radios are read separately. Each one that is true adds
                // its own check during matching.
                if (matchNode != null)
                {
                    filter.ApprovalStatusAll = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //ApprovalStatusApproved
                matchNode = GetNode(xmlDoc, "radioApprovalStatusApproved");
                if (matchNode != null)
                {
                    filter.ApprovalStatusApproved = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //ApprovalStatusWaiting
                matchNode = GetNode(xmlDoc, "radioApprovalStatusWaiting");
                if (matchNode != null)
                {
                    filter.ApprovalStatusWaiting = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //VisitIncomplete
                matchNode = GetNode(xmlDoc, "radioVisitIncomplete");
                // VisitIncomplete and VisitComplete come from separate controls, so both can end
                // up true if both controls say so. Matching would then reject every event that has
                // a non-empty IsCompleted value.
                if (matchNode != null)
                {
                    filter.VisitIncomplete = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //VisitComplete
                matchNode = GetNode(xmlDoc, "radioVisitComplete");
                if (matchNode != null)
                {
                    filter.VisitComplete = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //VisitAll
                matchNode = GetNode(xmlDoc, "radioVisitAll");
                if (matchNode != null)
                {
                    filter.VisitAll = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //ClinicalNoteType
                matchNode = GetNode(xmlDoc, "findClinicalNoteType");
                if (matchNode != null)
                {
                    filter.ClinicalNoteType = CreateGuidList(matchNode.Attributes["Guid"].Value);
                }

                //SuperbillStatusReadyToSubmit
                matchNode = GetNode(xmlDoc, "radioSuperbillStatusReadyToSubmit");
                // The three superbill radios that feed matching are read independently, each from
                // its own control name.
                if (matchNode != null)
                {
                    filter.SuperbillStatusReadyToSubmit = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //SuperbillStatusNotReady
                matchNode = GetNode(xmlDoc, "radioSuperbillStatusNotReady");
                if (matchNode != null)
                {
                    filter.SuperbillStatusNotReady = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //SuperbillStatusReadyToReview
                matchNode = GetNode(xmlDoc, "radioSuperbillReadyToReview");
                if (matchNode != null)
                {
                    filter.SuperbillStatusReadyToReview = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //SuperbillStatusAll
                matchNode = GetNode(xmlDoc, "radioSuperbillStatusAll");
                if (matchNode != null)
                {
                    filter.SuperbillStatusAll = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //StandardVisit
                matchNode = GetNode(xmlDoc, "typeStandardCheckBox");
                // The visit-type checkboxes are independent, so several can be true at once.
                if (matchNode != null)
                {
                    filter.StandardVisit = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //RefillVisit
                matchNode = GetNode(xmlDoc, "typeRefillCheckBox");
                if (matchNode != null)
                {
                    filter.RefillVisit = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //PrivateVisit
                matchNode = GetNode(xmlDoc, "typePrivateCheckBox");
                if (matchNode != null)
                {
                    filter.PrivateVisit = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //LabVisit
                matchNode = GetNode(xmlDoc, "typeLabCheckBox");
                if (matchNode != null)
                {
                    filter.LabVisit = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //StrikeOutVisit
                matchNode = GetNode(xmlDoc, "typeStrikeOutCheckBox");
                if (matchNode != null)
                {
                    filter.StrikeOutVisit = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //Patient
                matchNode = GetNode(xmlDoc, "Patient");
                // The patient control is looked up by the plain name "Patient", unlike the
                // "find"-prefixed list controls. Its Guid attribute is split on semicolons like
                // the others.
                if (matchNode != null)
                {
                    filter.Patient = CreateGuidList(matchNode.Attributes["Guid"].Value);
                }

                //Service Site
                matchNode = GetNode(xmlDoc, "findServiceSite");
                // The ServiceSite list comes from findServiceSite; an empty attribute gives
                // whatever TransformString returns for empty text.
                if (matchNode != null)
                {
                    filter.ServiceSite = CreateGuidList(matchNode.Attributes["Guid"].Value);
                }

                //VisitsAll
                matchNode = GetNode(xmlDoc, "prmRadioButtonVisitsAll");
                if (matchNode != null)
                {
                    filter.VisitsAll = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //VisitHasAppt
                matchNode = GetNode(xmlDoc, "prmRadioButtonVisitHasAppt");
                // The two appointment radios are read separately, so stored criteria with both set
                // to true yield a filter no visit can satisfy.
                if (matchNode != null)
                {
                    filter.VisitHasAppt = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //VisitNoAppt
                matchNode = GetNode(xmlDoc, "prmRadioButtonVisitNoAppt");
                if (matchNode != null)
                {
                    filter.VisitNoAppt = (matchNode.Attributes["Value"].Value.ToLower() == "true" ? true : false);
                }

                //TranscriptonStatus
                matchNode = GetNode(xmlDoc, "findTranscriptionStatus");
                if (matchNode != null)
                {
                    // The transcription status ids are stored as a semicolon-separated list, like
                    // the provider lists.
                    filter.TranscriptonStatus = CreateGuidList(matchNode.Attributes["Guid"].Value);
                }

                //AppointmentStatusUid 
                matchNode = GetNode(xmlDoc, "findAppointmentStatus");
                // A single id, not a list. It is only parsed when the Guid attribute is non-empty;
                // otherwise the property keeps its starting value, which matching treats as unset
                // when it is Guid.Empty. Non-GUID text throws FormatException.
                if (matchNode != null && !String.IsNullOrEmpty(matchNode.Attributes["Guid"].Value))
                {
                    filter.AppointmentStatusUid = new Guid(matchNode.Attributes["Guid"].Value);
                }

                //CalendarUid
                matchNode = GetNode(xmlDoc, "findCalendar");
                // Same rule for the calendar id. A present control with an empty Guid attribute
                // means no calendar restriction.
                if (matchNode != null && !String.IsNullOrEmpty(matchNode.Attributes["Guid"].Value))
                {
                    filter.CalendarUid = new Guid(matchNode.Attributes["Guid"].Value);
                }
            }

            // When filterXml is null or empty, the returned values carry only FilterId and UserId,
            // so matching applies no criteria beyond the required VisitUid column.
            return filter;
        }



    }
}
