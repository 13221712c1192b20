/*
 * Builds a patient's appointment history as DTOs, optionally limited to a stored timespan, with a
 * display colour per row. Appointments come from the LoadAppointmentHistory fetch and are mapped
 * to DTOs. Rows whose status name matches a requested status id are removed. The remaining rows
 * are walked once to resolve each status by name, set its colour and, when asked, drop canceled
 * statuses.
 */
using AppService.Core.Utilities;
using AppService.Core.Models.FND.AppointmentHistory;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.FND
{
    public class FndAppointmentHistoryService : IFndAppointmentHistoryService
    {
        private readonly string loadApptHistory = "LoadAppointmentHistory";
        public CommandResult<AppointmentHistoryDtos> GetAppontmentHistory(ObjectContext context, Guid patientId, bool excludeCanceled, Guid timeSpan, AppointmentStatusIdsDto request)
        {
            // These defaults apply when timeSpan is Guid.Empty; dates reach the fetch as strings.
            var StartDate = "01/01/1753";
            var EndDate = "12/31/9999";
            if (timeSpan != Guid.Empty)
            {
                var listTimespanFactory = new ListTimespanFactory(context);
                ListTimespan listTimespan = listTimespanFactory.FindObject(timeSpan);
                var timeSpanCalculator = new TimespanCalculator(listTimespan.DataXml);
                StartDate = timeSpanCalculator.StartDate.ToString();
                // An open-ended timespan passes a null end date to the fetch.
                EndDate = timeSpanCalculator.EndDate.HasValue? timeSpanCalculator.EndDate.GetValueOrDefault().ToString(): null;

            }
            var patientAppointment = context.FetchEntityList(loadApptHistory, new object[] { "@PatientUid", patientId, "@StartDate", StartDate, "@EndDate", EndDate}) as IEntityObjectList<Appointment>;

            var appointmentHistoryDtos = new AppointmentHistoryDtos();
            // If the fetch result is not an appointment list, the as-cast yields null and an empty
            // history is returned.
            if (patientAppointment != null)
            {
                var listStatus = new List<ListAppointmentStatus>();
                appointmentHistoryDtos.AppointmentHistoriesDto = patientAppointment
                                                                .Select(x => x.Map<AppointmentHistoryDto>())
                                                                .ToList();

                if (request.AppointmentStatusIds != null)
                {
                    foreach (Guid statusId in request.AppointmentStatusIds)
                    {
                        ListAppointmentStatus status = new ListAppointmentStatusFactory(context).FindObject(statusId);
                        // Matching is by status name, so every appointment whose Status equals the
                        // looked-up name is removed.
                        appointmentHistoryDtos.AppointmentHistoriesDto.RemoveAll(st => st.Status == status.Name);
                    }
                }

                var status_handled = new HashSet<string>(); // tracking handled appointment status

                // Iterates a copy so RemoveAll on the real list inside the loop does not break
                // enumeration; rows already removed are still visited and reuse the cached status.
                foreach (var appt in appointmentHistoryDtos.AppointmentHistoriesDto.ToList())
                {
                    //only look up once
                    ListAppointmentStatus st;
                    // Example: statuses Booked, Booked, Canceled cause two factory lookups; the
                    // second Booked is served from listStatus.
                    if (status_handled.Contains(appt.Status))
                    {
                        st = listStatus.Find(x => x.Name == appt.Status);
                    }
                    else
                    {
                        var t = appt.Status;
                        status_handled.Add(t);
                        st = (ListAppointmentStatus)new ListAppointmentStatusFactory(context).FindFirst("Name like {0}", new object[] { appt.Status });
                        listStatus.Add(st);
                    }
                    // A colour of 0 falls back to opaque black.
                    if (st.Color != 0)
                    {
                        appt.Color = CustomColorConverter.ConvertFromIntegerToRGBAString(st.Color);
                    }
                    else
                    {
                        appt.Color = "rgba(0,0,0,1)";
                    }
                    
                    // Removes every row with this status name at once, so later rows of that
                    // status are already gone from the result.
                    if (excludeCanceled && st.IsCanceledStatus)
                    {
                        appointmentHistoryDtos.AppointmentHistoriesDto.RemoveAll(canceled => canceled.Status == st.Name);
                    }
                }
            }

            return appointmentHistoryDtos;
        }
    }
}
