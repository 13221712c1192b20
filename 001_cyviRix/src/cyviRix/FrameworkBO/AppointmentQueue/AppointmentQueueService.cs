/*
 * Builds the appointment queue: it turns a request into name/value parameters for the
 * "GetAppointmentQueueDetails" fetch, maps each returned row to a DTO, and adds an AKA name, an
 * unsubmitted charge capture, visit note summaries and eligibility notes. Single-appointment reads
 * and the status and room updates go through the same fetch, using a parameter set narrowed to one
 * appointment UID. Each update saves and clears the object context before the row is fetched
 * again, so the caller gets the queue view of the changed appointment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Appointments;
using AppService.Core.Models.AppointmentQueue;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.AppointmentQueue;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;
using Neo.Extensions;
using AppService.Core.Models.HomeDashboard;
using cyviRix.FrameworkBO.Interfaces;
using System.Xml.Linq;
using AppService.Core.Models.Providers;

namespace cyviRix.FrameworkBO.AppointmentQueue
{
	/// <summary>
	/// Holds only the injected collaborators; each call works on the ObjectContext it is given, so
	/// no request state is kept between calls.
	/// </summary>
	public class AppointmentQueueService : IAppointmentQueueService
	{
		private readonly IAppointmentQueueEligibilityNoteService _appointmentQueueEligibilityNoteService;
		private readonly IAutoTypeMapper<AppointmentQueueDetail, AppointmentQueueDetailDto> _appointmentQueueDetailMapper;
        private readonly IAutoTypeMapper<ChargeCapture, ChargeCaptureDto> _chargeCaptureMapper;
        private readonly IAutoTypeMapper<cyviRix.Prm.BusinessObject.VisitNoteSummary, VisitNoteSummaryDto> _appointmentQueueDetail_VisitNoteSummaryMapper;
        private readonly IChargeCaptureService _chargeCaptureService;

        public AppointmentQueueService(
			IAppointmentQueueEligibilityNoteService appointmentQueueEligibilityNoteService, 
			IAutoTypeMapper<AppointmentQueueDetail, AppointmentQueueDetailDto> appointmentQueueDetailMapper,
			IAutoTypeMapper<ChargeCapture, ChargeCaptureDto> chargeCaptureMapper,
			IAutoTypeMapper<cyviRix.Prm.BusinessObject.VisitNoteSummary, VisitNoteSummaryDto> appointmentQueueDetail_VisitNoteSummaryMapper,
			IChargeCaptureService chargeCaptureService)
		{
			_appointmentQueueEligibilityNoteService = appointmentQueueEligibilityNoteService;
			_appointmentQueueDetailMapper = appointmentQueueDetailMapper;
            _chargeCaptureMapper = chargeCaptureMapper;
            _appointmentQueueDetail_VisitNoteSummaryMapper = appointmentQueueDetail_VisitNoteSummaryMapper;
            _chargeCaptureService = chargeCaptureService;
        }

		public CommandResult<AppointmentQueueDetailListDto> GetAppointments(
			ObjectContext context, AppointmentQueueRequestDto request, int resultLimit, ICurrentUserBase currentUser)
		{
            // The parameters and the sort XML come from the request, and resultLimit is passed
            // through as @Limit.
            var detailsBO = BuildParameters(request, resultLimit);
            var sortedAppointments = FetchSortedAppointments(context, detailsBO);
			// maps BOList to DTO, basically discards the extra entry used to calculate MoreAppointmentsAvailable
			var results = MapFromBoToDto(context, currentUser.CurrentUserUid, sortedAppointments, resultLimit, !request.FetchAll);
			// Note summaries and eligibility notes are added after mapping, so they apply only to
			// the rows that remain after trimming.
			AttachVisitNoteSummariesForAllAppointments(context, results);
			GenerateEligibilityNotes(results);

			return results;
		}

		/// <summary>
		/// Get Appointment details of HomeDashboard
		/// </summary>
		/// <param name="context">objectContext</param>
		/// <param name="request">Model AppointmentQueueDetails DTO request</param>
		/// <param name="currentUser">Current user credentials</param>
		public CommandResult<AppointmentQueueDetailDto> GetAppointment(
			ObjectContext context, VisitAppointmentChangedDto request, ICurrentUserBase currentUser)
		{
            // A single appointment skips eligibility notes, unlike the list call.
            var appointmentQueueDetailBO = FetchSingleAppointmentQueueDetail(context, request.AppointmentId);
            if (appointmentQueueDetailBO == null)
            {
                // A missing or ambiguous appointment is a success with a null payload, not a
                // failure.
                return AppService.Frameworks.Validation.CommandResult.Success<AppointmentQueueDetailDto>(null);
            }

			var appointmentQueueDetailDTO = MapAppointmentQueueDetail(context, appointmentQueueDetailBO, currentUser.CurrentUserUid);
			AttachVisitNoteSummarySingleAppointment(context, appointmentQueueDetailDTO);

            return appointmentQueueDetailDTO;
        }

		private void AttachVisitNoteSummariesForAllAppointments(ObjectContext context, AppointmentQueueDetailListDto results)
		{
            // The note summaries are read from the context once and then filtered per appointment,
            // rather than read once per detail.
            FetchSpecification fetchSpec = new FetchSpecification(typeof(cyviRix.Prm.BusinessObject.VisitNoteSummary));
            IEntityObjectList<cyviRix.Prm.BusinessObject.VisitNoteSummary> notes = context.GetLocalObjects<cyviRix.Prm.BusinessObject.VisitNoteSummary>(fetchSpec);
			foreach (var detail in results.Details)
			{
				IncludeVisitNoteSummariesForAppointment(notes, detail);
			}
        }

		private void AttachVisitNoteSummarySingleAppointment(ObjectContext context, AppointmentQueueDetailDto detail)
		{
			FetchSpecification fetchSpec = new FetchSpecification(typeof(cyviRix.Prm.BusinessObject.VisitNoteSummary));
			IEntityObjectList<cyviRix.Prm.BusinessObject.VisitNoteSummary> notes = context.GetLocalObjects<cyviRix.Prm.BusinessObject.VisitNoteSummary>(fetchSpec);

            IncludeVisitNoteSummariesForAppointment(notes, detail);
		}

        private void IncludeVisitNoteSummariesForAppointment(IEntityObjectList<cyviRix.Prm.BusinessObject.VisitNoteSummary> notes, AppointmentQueueDetailDto detail)
		{
			// Notes are matched to the detail by AppointmentUid; if none match, VisitNoteSummaries
			// is left exactly as the detail mapper set it.
			var theseNotes = notes.Where(note => note.AppointmentUid == detail.AppointmentId).ToList();
			if(theseNotes.Any())
            {
				List<VisitNoteSummaryDto> results = new List<VisitNoteSummaryDto>(theseNotes.Count);
				// The list is attached before it is filled; because the detail holds the same
				// list, the AddRange below still shows up on it.
				detail.VisitNoteSummaries = results;

				results.AddRange(theseNotes.Select(n => _appointmentQueueDetail_VisitNoteSummaryMapper.Map(n)));
			}
		}

        private object[] BuildParametersForSingleAppointmentQueueDetail(Guid appointmentUid)
        {
	        // The array alternates parameter name and value. The empty filter strings, a date
	        // range from 1900 to 2900 that any appointment date falls inside, and @Limit of 1
	        // narrow the fetch to just the given appointment UID.
	        object[] bo = new object[]
	        {
		        "@AppointmentUids", appointmentUid.ToString(),
		        "@CalendarUids", "",
		        "@AppointmentStatusUids", "",
		        "@RoomUids", "",
		        "@AppointmentTypeUids", "",
		        "@StartDate", new DateTime(1900, 1, 1).Date,
		        "@EndDate", new DateTime(2900, 1, 1).Date,
		        "@SortOptionsXml", "<root></root>",
		        "@Limit", 1
	        };

            return bo;
        }

        private object[] BuildParameters(
	        AppointmentQueueRequestDto request, int resultLimit)
        {
	        var sortXML = GetSortXml(request);
           
	        // Each ID list is joined with ";" (two calendar IDs become "a;b"), and a null list
	        // becomes "". A null StartDate or EndDate is passed as a null value.
	        object[] bo = new object[]
	        {
		        "@AppointmentUids", "",
		        "@CalendarUids", request.CalendarIds != null ? string.Join(";", request.CalendarIds) : "",
		        "@AppointmentStatusUids",
		        request.AppointmentStatusIds != null ? string.Join(";", request.AppointmentStatusIds) : "",
		        "@RoomUids", request.RoomIds != null ? string.Join(";", request.RoomIds) : "",
		        "@AppointmentTypeUids", request.AppointmentTypeIds != null ? string.Join(";", request.AppointmentTypeIds) : "",
		        "@StartDate", request.StartDate?.Date,
		        "@EndDate", request.EndDate?.Date,
		        "@Limit", resultLimit,
		        "@SortOptionsXml", sortXML
	        };

	        return bo;
        }
        /// <summary>
        /// Builds &lt;root&gt; holding one &lt;sortOption&gt; per ordering, each with
        /// &lt;column&gt; and &lt;isAscending&gt;; the bool is written as "True" or "False". With
        /// no orderings the result is an empty root element, "&lt;root /&gt;".
        /// </summary>
        public string GetSortXml(AppointmentQueueRequestDto request)
        {
	        // Build XML sort options
	        var xSortOptions = new XElement("root");

	        if (request.SortOrders != null && request.SortOrders.SortOrderingsDetails != null &&
	            request.SortOrders.SortOrderingsDetails.Count() >= 1)
	        {
		        foreach (var sortOption in request.SortOrders.SortOrderingsDetails)
		        {
			        // Orderings are added in request order, so the first one listed is the primary
			        // sort column.
			        XElement theSortOption = new XElement("sortOption"),
				        colName = new XElement("column", sortOption.ParameterValue),
				        ascending = new XElement("isAscending", sortOption.IsAscending.ToString());

			        theSortOption.Add(colName);
			        theSortOption.Add(ascending);
			        xSortOptions.Add(theSortOption);
		        }
	        }

	        return xSortOptions.ToString();
        }

        public List<AppointmentQueueDetail> FetchSortedAppointments(ObjectContext context, object[] parameters)
		{
			var factory = new AppointmentQueueDetailFactory(context);
            // The rows come back in the order the fetch returns them, and that order is kept.
            var list = factory.FetchEntityList("GetAppointmentQueueDetails", parameters) as IEntityObjectList<AppointmentQueueDetail>;

            List<AppointmentQueueDetail> items = new List<AppointmentQueueDetail>(list.Count);
            foreach(var item in list)
			{
				// Entries that are not AppointmentQueueDetail are dropped instead of causing a
				// cast failure.
				var i = item as AppointmentQueueDetail;
                if (i != null)
                {
                    items.Add(i);
                }
			}

            return items;
        }

		private AppointmentQueueDetail FetchSingleAppointmentQueueDetail(ObjectContext context, Guid appointmentUid)
		{
            var parameters = BuildParametersForSingleAppointmentQueueDetail(appointmentUid);
            var appointmentQueueDetailList = FetchSortedAppointments(context, parameters);
            // Exactly one row is required; zero rows, or more than one, both give null.
            if (appointmentQueueDetailList.Count == 1)
            {
	            return appointmentQueueDetailList[0];
            }
            else
			{
                return null;
			}
		}

        private AppointmentQueueDetailListDto MapFromBoToDto(
			ObjectContext objectContext, Guid currentUserId, List<AppointmentQueueDetail> list, int resultLimit, bool limitResults = true)
		{
			AppointmentQueueDetailListDto results = new AppointmentQueueDetailListDto()
			{
				MoreAppointmentsAvailable = limitResults && list.Count > resultLimit
			};

			if (results.MoreAppointmentsAvailable)
			{
				// Removes the entry at index resultLimit. In the 21-row example that is index 20,
				// which leaves 20 rows. With FetchAll, nothing is removed.
				list.RemoveAt(resultLimit);
			}

			List<AppointmentQueueDetailDto> details = new List<AppointmentQueueDetailDto>(list.Count);
			foreach (var item in list)
			{
				details.Add(MapAppointmentQueueDetail(objectContext, item, currentUserId));
			}

			results.Details = details;

			return results;
		}

		public CommandResult<AppointmentQueueDetailDto> UpdateAppointmentStatus(
			ObjectContext objectContext,
            AppointmentStatusUpdateRequest updateDto,
            ICurrentUserBase currentUser)
		{
			AppointmentFactory apptFactory = new AppointmentFactory(objectContext);
			// Both the appointment and the status must exist before anything is changed; either
			// one missing returns a failure with a message.
			Appointment appt = apptFactory.FindObject(updateDto.appointmentId);

			if (appt == null)
			{
				return CommandResult.Failure<AppointmentQueueDetailDto>("Invalid AppointmentId.");
			}

			ListAppointmentStatusFactory appointmentStatusFactory = new ListAppointmentStatusFactory(objectContext);
			ListAppointmentStatus appointmentStatus = appointmentStatusFactory.FindObject(updateDto.appointmentStatusId);

			if (appointmentStatus == null)
			{
				return CommandResult.Failure<AppointmentQueueDetailDto>("Invalid AppointmentStatusId.");
            }

			appt.AppointmentStatusUid = appointmentStatus.AppointmentStatusUid;
			// Fee handling runs only when the assignment actually changed the status. Setting the
			// same status again creates no cancellation superbill.
			if (appt.AppointmentStatusChanged)
			{
				var targetChargeCalls = appt.TargetStatusCallsForChargeCancelationFee(appt.AppointmentStatusUid);
				if (targetChargeCalls.ChargeFee)
				{
					// The cancellation superbill is placed in the batch that the current user's
					// settings auto-assign for the appointment's financial center.
					var allowedAssignedBatch = currentUser.GetAutoAssignedBatchForNewSuperbillProcedure(appt.Context,appt.FinancialCenter);
					appt.GenerateChargeCancelationSuperbill(targetChargeCalls, currentUser.CurrentUserUid, allowedAssignedBatch.ARBatchUid);
				}
			}
			// Saving comes before Clear, so pending changes, including any superbill, are written
			// before the context is emptied. The appointment is then fetched again through the
			// queue fetch.
			objectContext.SaveChanges();
			objectContext.Clear();

			AppointmentQueueDetail appointmentQueueDetail = FetchSingleAppointmentQueueDetail(objectContext, appt.AppointmentUid);

			// If the fetch again finds no single row, the mapper returns null, and the result is a
			// success with a null payload.
			return CommandResult.Success(MapAppointmentQueueDetail(objectContext, appointmentQueueDetail, currentUser.CurrentUserUid));
		}

		public CommandResult<AppointmentQueueDetailDto> UpdateRoom(
			ObjectContext objectContext,
            AppointmentRoomUpdateRequest updateDto,
            ICurrentUserBase currentUser)
		{
			AppointmentFactory apptFactory = new AppointmentFactory(objectContext);
			Appointment appt = apptFactory.FindObject(updateDto.appointmentId);

			if (appt == null)
			{
				return CommandResult.Failure<AppointmentQueueDetailDto>("Invalid AppointmentId.");
			}

			// Guid.Empty skips the room lookup and is written to RoomUid as it is. Any other ID
			// must match an existing room.
			if(updateDto.roomId != Guid.Empty)
			{
                ListRoomFactory roomFactory = new ListRoomFactory(objectContext);
                ListRoom room = roomFactory.FindObject(updateDto.roomId);

                if (room == null)
                {
                    return CommandResult.Failure<AppointmentQueueDetailDto>("Invalid RoomId.");
                }
            }

			appt.RoomUid = updateDto.roomId;
			objectContext.SaveChanges();
			objectContext.Clear();

			AppointmentQueueDetail appointmentQueueDetail = FetchSingleAppointmentQueueDetail(objectContext, appt.AppointmentUid);

			return CommandResult.Success(MapAppointmentQueueDetail(objectContext, appointmentQueueDetail, currentUser.CurrentUserUid));
		}

		private AppointmentQueueDetailDto MapAppointmentQueueDetail(
			ObjectContext objectContext,
            AppointmentQueueDetail appointmentQueueDetail, 
			Guid currentUserId)
		{
            // A null detail maps to null; the update methods rely on this when their fetch again
            // finds nothing.
            if (appointmentQueueDetail == null) return null;

			AppointmentQueueDetailDto appointmentQueueDetailDto = _appointmentQueueDetailMapper.Map(appointmentQueueDetail);
			appointmentQueueDetailDto.PatientAkaName = GetPatientAkaName(objectContext, appointmentQueueDetailDto.PatientId);

			// The charge capture looked up is the unsubmitted one for this patient and the current
			// user, so the same row can show a different charge capture to different users.
			var chargeCapture = _chargeCaptureService.GetUnsubmittedChargeCapture(appointmentQueueDetail.Context, appointmentQueueDetail.PatientUid, currentUserId);

            appointmentQueueDetailDto.UnsubmittedChargeCapture = _chargeCaptureMapper.Map(chargeCapture);

            return appointmentQueueDetailDto;
		}

		private void GenerateEligibilityNotes(AppointmentQueueDetailListDto results)
		{
			// A null result or an empty detail list needs no notes, so the method returns early.
			if(results == null || !results.Details.Any())
			{
				return;
			}

			foreach(var result in results.Details)
			{
				// Each note is built from the row's eligibility status, member ID, subscriber ID
				// and other payer type code.
				result.EligibilityNote = _appointmentQueueEligibilityNoteService
					.GenerateNote(result.EligibilityStatus, result.PlanMemberID, result.EligibilitySubscriberID, result.OtherPayerTypeCode);
			}
		}

		private static string GetPatientAkaName(ObjectContext objectContext, Guid? patienId)
		{
			// A null or empty patient ID gives "" without a lookup. A person who is not found, or
			// who has no AKA name, also gives "".
			if (!(patienId == null || patienId == Guid.Empty))
			{
				Person person = objectContext.GetObject<Person>((Guid) patienId);
				return person?.AkaFullNameOnly ?? "";
			}

			return "";
		}
	}
}
