/*
 * Searches schedule calendars for open appointment slots, turns the returned XML into response
 * objects, and checks whether one requested start time is open. The public FindAppointmentSlots
 * validates the request into Guid arrays and a date window of at most 90 days. The private
 * overload moves a past start to now and queries Schedule.FindAvailableAppointmentTimeSlots. For
 * windows longer than one day, it slides the window forward until a result holds a slot element or
 * the 90-day limit is reached. BuildAppointmentSlotsResponseDto then groups the slots by calendar
 * uid. The private search changes the dates on its FindAppointmentSlotsData object, so the caller
 * reads them back afterwards to report the range actually searched.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AppService.Core.Models.DravaTo;
using AppService.Core.Models.InteliChart;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Schedule;
using Neo.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class FindAppointmentSlotsService : IFindAppointmentSlotsService
    {
        /// <summary>
        /// Inclusive day limit, used twice: AdjustSearchWindow clamps the requested window to it,
        /// and ShiftSearchWindow stops sliding once a window would end past it.
        /// </summary>
        public const int MAX_DAYS_TO_SEARCH = 90;

        private readonly IAppServerDbContext dbContextProvider;

        public FindAppointmentSlotsService(IAppServerDbContext dbContextProvider)
        {
            this.dbContextProvider = dbContextProvider;
        }

        /// <summary>
        /// Runs a one-day search (start and end are both the requested StartDate) for the given
        /// location, resource and reason. Returns Success(true) only when a returned slot has the
        /// same time of day as the request, e.g. request 09:30 and slot 09:30 gives true, slot
        /// 09:45 gives false. Failure is returned only for a null request or an unparsable
        /// StartDate; every other miss, including ids that fail validation, is Success(false).
        /// </summary>
        public CommandResult<bool> AppointmentSlotAvailable
            (IcScheduleAppointmentRequestDto scheduleAptRequestDto)
        {
            // Quick validations
            if (scheduleAptRequestDto == null || !DateTime.TryParse(scheduleAptRequestDto.StartDate, out DateTime startDateTime))
            {
                return CommandResult.Failure<bool>("Invalid Argument scheduleAptRequestDto");
            }

            // Build the request
            var searchAppointmentSlotsRequestDto = new IcSearchAppointmentSlotsRequestDto
            {
                // First LocationId and ResourceId are all we'll search on
                VendorLocationId = { scheduleAptRequestDto.VendorLocationId },
                VendorAppointmentResourceId = { scheduleAptRequestDto.VendorAppointmentResourceId },
                VendorAppointmentReasonId = scheduleAptRequestDto.VendorAppointmentReasonId,
                StartDate = scheduleAptRequestDto.StartDate,
                EndDate = scheduleAptRequestDto.StartDate
            };

            // Get and process the response
            var cmdResult = FindAppointmentSlots(searchAppointmentSlotsRequestDto);
            // A request that fails validation still arrives as a successful CommandResult whose
            // DTO has Success = false, so both levels are checked here.
            if (cmdResult.Result == null || !cmdResult.Result.Success || cmdResult.Result.ExternalAppointmentResources.Count == 0)
            {
                return CommandResult.Success(false);
            }
            // With start and end on the same day, the search covers only one day (today if that
            // day has passed), so only the time of day is compared.
            foreach (var resource in cmdResult.Result.ExternalAppointmentResources)
            {
                foreach (var aptSlot in resource.AppointmentSlots)
                {
                    // Slots whose StartDate cannot be parsed are skipped rather than failing the
                    // check.
                    if (DateTime.TryParse(aptSlot.StartDate, out DateTime apptDateTime))
                    {
                        // Only look at time of day (and ignore date)
                        if (apptDateTime.TimeOfDay == startDateTime.TimeOfDay)
                        {
                            return CommandResult.Success(true);
                        }
                    }
                }
            }
            return CommandResult.Success(false);
        }

        /// <summary>
        /// Invalid input is not reported as a failed CommandResult but as a successful one whose
        /// DTO has Success = false and a message, so callers must inspect Result.Success. The
        /// search runs inside an audited object context that stays open until the response is
        /// built.
        /// </summary>
        public CommandResult<IcSearchAppointmentSlotsResponseDto> FindAppointmentSlots
        (IcSearchAppointmentSlotsRequestDto searchAppointmentSlotsRequestDto)
        {
            SearchRequestData searchData = ValidRequestDto(searchAppointmentSlotsRequestDto);
            if (searchData == null)
            {
                return CommandResult.Success(new IcSearchAppointmentSlotsResponseDto()
                {
                    Success = false,
                    Messages = { $"Invalid Argument searchAppointmentSlotsRequestDto" }
                });
            }

            var auditInfo = "Search Appointment Slots";
            using (var objectContext = dbContextProvider.GetDefaultObjectContext("FindAppointmentSlotsService.FindAppointmentSlots").AuditDescription(auditInfo))
            {
                // With no provider calendars, ValidRequestDto has already required at least one
                // service site id, so the search runs across all calendars of those sites.
                bool searchAllCalendars = (searchData.ProviderCalendarIds?.Length ?? 0) == 0;

                // Both flags are fixed to false, so HasAppointmentSlots and
                // BuildAppointmentSlotsResponseDto read the //Calendars node, not
                // //AppointmentTimes.
                bool findExactMatch = false;
                bool searchFreeTime = false;
				// Captured before the search, because the private FindAppointmentSlots rewrites
				// searchParams.StartDate and EndDate in place.
				var orgStartDate = searchData.StartDate;
				var searchParams = new FindAppointmentSlotsData
				{
					DbContextProvider = dbContextProvider,
					StartDate = searchData.StartDate,
					EndDate = searchData.EndDate,
					SearchAllCalendars = searchAllCalendars,
					SearchFreeTime = searchFreeTime,
					FindExactMatch = findExactMatch,
					ProviderCalendarIds = searchData.ProviderCalendarIds,
					AppointmentTypeIds = new[] { searchData.ReasonId },
					ServiceSiteIds = searchData.ServiceSiteIds
				};

                var aptSlotsXml = FindAppointmentSlots(searchParams);

                // True when the start was moved to now or the window was slid forward. The
                // response reports it only when at least one resource was found.
                var dateRangeChanged = orgStartDate != searchParams.StartDate;
                return CommandResult.Success(BuildAppointmentSlotsResponseDto(aptSlotsXml, dateRangeChanged, findExactMatch, searchParams.StartDate, searchParams.EndDate));
            }
        }

        /// <summary>
        /// Returns null for any invalid input instead of throwing. StartDate, EndDate and a Guid
        /// reason id are required. Either every resource id parses, or, when none are given, at
        /// least one location id is required and every one must parse. Location ids are only read
        /// when no resource ids are present, so ServiceSiteIds stays null in that case.
        /// </summary>
        private static SearchRequestData ValidRequestDto(IcSearchAppointmentSlotsRequestDto searchAppointmentSlotsRequestDto)
        {
            if (searchAppointmentSlotsRequestDto == null
                || string.IsNullOrEmpty(searchAppointmentSlotsRequestDto.StartDate)
                || string.IsNullOrEmpty(searchAppointmentSlotsRequestDto.EndDate)
                || string.IsNullOrEmpty(searchAppointmentSlotsRequestDto.VendorAppointmentReasonId)
            )
            {
                return null;
            }

            var requestData = new SearchRequestData();
            // SearchRequestData uses fields, so its members can be passed directly as out
            // arguments.
            if (!Guid.TryParse(searchAppointmentSlotsRequestDto.VendorAppointmentReasonId, out requestData.ReasonId))
            {
                return null;
            }

            if ((searchAppointmentSlotsRequestDto.VendorAppointmentResourceId?.Count ?? 0) > 0)
            {
                try
                {
                    // Guid.Parse throws on the first bad id, and the catch turns that into a
                    // rejected request, so one malformed id rejects the whole list.
                    requestData.ProviderCalendarIds = searchAppointmentSlotsRequestDto.VendorAppointmentResourceId.ConvertAll(Guid.Parse).ToArray();
                }
                catch
                {
                    return null;
                }
            }
            if (requestData.ProviderCalendarIds == null || requestData.ProviderCalendarIds.Length == 0)
            {
                // No providers specified - use the location to get all providers
                if ((searchAppointmentSlotsRequestDto.VendorLocationId?.Count ?? 0) == 0)
                {
                    return null;
                }
                try
                {
                    requestData.ServiceSiteIds = searchAppointmentSlotsRequestDto.VendorLocationId.ConvertAll(Guid.Parse).ToArray();
                }
                catch
                {
                    return null;
                }
                // This is way too complicated for nameless locations
                if (requestData.ServiceSiteIds == null || requestData.ServiceSiteIds.Length == 0)
                {
                    return null;
                }
            }

            // Parses both dates and caps the window length; a failure here also rejects the
            // request.
            if (!AdjustSearchWindow(searchAppointmentSlotsRequestDto, out requestData.StartDate, out requestData.EndDate))
            {
                return null;
            }

            return requestData;
        }

        /// <summary>
        /// AdjustSearchWindow mainly makes sure that the number of days to be searched doesn't take too long.
        /// </summary>
        private static bool AdjustSearchWindow
        (IcSearchAppointmentSlotsRequestDto searchAppointmentSlotsRequestDto, out DateTime startDate, out DateTime endDate)
        {
            // The second TryParse is skipped when the first fails, so endDate needs a value before
            // the call to be definitely assigned.
            endDate = DateTime.Now;

            if (!DateTime.TryParse(searchAppointmentSlotsRequestDto.StartDate, out startDate)
                || !DateTime.TryParse(searchAppointmentSlotsRequestDto.EndDate, out endDate))
            {
                return false;
            }

            // Do we need to truncate the end date?
            TimeSpan dateSpan = (endDate.Date - startDate.Date);
            // Compared by calendar date: an end on an earlier day is rejected, and the same day
            // gives 0, a one-day window.
            if (dateSpan.Days < 0)
            {
                return false;
            }
            // Example: a span of 120 days counts as 121 days, which is more than 90, so the end
            // becomes start + 89, 90 days inclusive. The truncated end keeps the start's time of
            // day, not the requested end's.
            if (dateSpan.Days + 1 > MAX_DAYS_TO_SEARCH)
            {
                endDate = startDate.AddDays(MAX_DAYS_TO_SEARCH - 1);
            }

            return true;
        }

        /// <summary>
        /// Moves the window to the block of the same length that begins the day after the current
        /// end. Both dates become midnights. Returns false for a single-day window or when the new
        /// end passes the limit. Example with original start day 0 and window days 0–6: the next
        /// window is days 7–13, and 13 days from the original gives 14, which is not more than 90,
        /// so the search continues.
        /// </summary>
        private static bool ShiftSearchWindow(DateTime originalStartDate, ref DateTime startDate, ref DateTime endDate)
        {
            // No windows if no search window
            var dateSpan = endDate.Date - startDate.Date;
            if (dateSpan.Days == 0)
            {
                return false;
            }

            // Slide the window
            startDate = endDate.AddDays(1).Date;
            endDate = startDate.AddDays(dateSpan.Days).Date;

            // Don't search more than 90 days from the original start date
            dateSpan = endDate - originalStartDate;
            // endDate is a midnight while originalStartDate may carry a time of day, so Days
            // rounds the difference down. An end at day 90 00:00 from a 10:00 start counts as 89
            // days and still passes.
            if (dateSpan.Days + 1 > MAX_DAYS_TO_SEARCH)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Serves as the loop test for sliding the window: true only when the XML parses and the
        /// chosen container has at least one element child. Empty or unparsable XML counts as no
        /// slots, so sliding continues.
        /// </summary>
        private static bool HasAppointmentSlots(string aptSlotsXml, bool findExactMatch)
        {
            if (string.IsNullOrEmpty(aptSlotsXml))
            {
                return false;
            }

            var aptSlots = new XmlDocument();
            try
            {
                aptSlots.LoadXml(aptSlotsXml);
            }
            catch
            {
                return false;
            }

            // The // path takes the first such node anywhere in the document.
            XmlNode appointmentNodes = findExactMatch ? aptSlots.SelectSingleNode("//AppointmentTimes") : aptSlots.SelectSingleNode("//Calendars");
            if (appointmentNodes?.ChildNodes == null || appointmentNodes.ChildNodes.Count == 0)
            {
                return false;
            }
            // Child nodes can include text or comments, so only an element child counts as a slot
            // entry.
            foreach (XmlNode node in appointmentNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Changes searchParams.StartDate and EndDate in place. A caller compares them with their
        /// earlier values to see whether the range moved.
        /// </summary>
        private static string FindAppointmentSlots(FindAppointmentSlotsData searchParams)
        {
            DateTime now = DateTime.Now;

            string aptSlotsXml;

            // Example: a start three days ago with an end one day ago (span 2) becomes now through
            // now + 2 days.
            if (searchParams.StartDate < now)
            {
                var dateSpan = searchParams.EndDate.Date - searchParams.StartDate.Date;
                searchParams.StartDate = now;
                // Keep the search window's length in days so there are slots to be found.
                if (dateSpan.Days >= 0)
                {
                    searchParams.EndDate = searchParams.StartDate.AddDays(dateSpan.Days);
                }
            }

            // A single-day window is queried once, up to the following midnight, with no check for
            // slots and no sliding.
            if (searchParams.StartDate.Date == searchParams.EndDate.Date)
            {
                return new cyviRix.FrameworkBO.Schedule.Schedule().FindAvailableAppointmentTimeSlots(searchParams.DbContextProvider.DBContext, searchParams.SearchAllCalendars, searchParams.SearchFreeTime, searchParams.FindExactMatch, searchParams.StartDate, searchParams.StartDate.AddDays(1).Date, searchParams.ProviderCalendarIds, searchParams.AppointmentTypeIds, searchParams.ServiceSiteIds) as string;
            }

            // We need at last one valid appointment slot. To do that we move the window up until we find some. This makes things really slow, but just being safe
            var orgStartDate = searchParams.StartDate;
            // ShiftSearchWindow runs only after a result without slots, so a window that found
            // slots is not moved. When the limit stops the loop, the last, possibly empty, result
            // is returned. The end is passed as the midnight after EndDate.
            do
            {
                aptSlotsXml = new cyviRix.FrameworkBO.Schedule.Schedule().FindAvailableAppointmentTimeSlots(searchParams.DbContextProvider.DBContext, searchParams.SearchAllCalendars, searchParams.SearchFreeTime, searchParams.FindExactMatch, searchParams.StartDate, searchParams.EndDate.AddDays(1).Date, searchParams.ProviderCalendarIds, searchParams.AppointmentTypeIds, searchParams.ServiceSiteIds) as string;
            } while (!HasAppointmentSlots(aptSlotsXml, searchParams.FindExactMatch) && ShiftSearchWindow(orgStartDate, ref searchParams.StartDate, ref searchParams.EndDate));

            return aptSlotsXml;
        }

        /// <summary>
        /// Empty XML or an empty container gives Success = true with no resources, dates or range
        /// flag. Otherwise each element child is grouped by its CalendarUid attribute into one
        /// ExternalAppointmentResource, in the order first seen. Each slot's time is
        /// AppointmentDate and BeginTime joined by a space and parsed with DateTime.Parse.
        /// </summary>
        private static IcSearchAppointmentSlotsResponseDto BuildAppointmentSlotsResponseDto
        (string aptSlotsXml, bool dateRangeChanged, bool findExactMatch, DateTime startDate, DateTime endDate)
        {
            if (string.IsNullOrEmpty(aptSlotsXml))
            {
                return new IcSearchAppointmentSlotsResponseDto
                {
                    Success = true
                };
            }

            var aptSlots = new XmlDocument();
            aptSlots.LoadXml(aptSlotsXml);

            XmlNode appointmentNodes = findExactMatch ? aptSlots.SelectSingleNode("//AppointmentTimes") : aptSlots.SelectSingleNode("//Calendars");
            if (appointmentNodes?.ChildNodes == null || appointmentNodes.ChildNodes.Count == 0)
            {
                return new IcSearchAppointmentSlotsResponseDto 
                {
                    Success = true
                };
            }
            
            var icSlots = new IcSearchAppointmentSlotsResponseDto();

            foreach (XmlNode node in appointmentNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    var sDate = node.Attributes["AppointmentDate"].InnerText.Trim();
                    var calendarUid = node.Attributes["CalendarUid"].InnerText.Trim();

                    // Linear lookup, so repeated entries for one calendar append to the same
                    // resource rather than creating duplicates.
                    var icAppointmentResource = icSlots.ExternalAppointmentResources.Find(res => res.VendorAppointmentResourceId == calendarUid);
                    
                    if (icAppointmentResource == null)
                    {
                        icAppointmentResource = new ExternalAppointmentResource
                        {
                            AppointmentSlots = new List<AppointmentSlot>(),
                            VendorAppointmentResourceId = calendarUid
                        };
                        icSlots.ExternalAppointmentResources.Add(icAppointmentResource);
                    }

                    var hyperLink = node.Attributes["HyperLink"].InnerText.Trim();
                    // An entry with HyperLink "1" is itself one slot with its own BeginTime. Other
                    // entries carry a nested AppointmentTimes list, each child giving a slot.
                    bool isHyperLink = "1" == hyperLink;
                    if (isHyperLink)
                    {
                        var sTime = node.Attributes["BeginTime"].InnerText.Trim();
                        // Example: date text followed by " " and "09:30" is parsed as one string,
                        // then rewritten by DateHelper.StandardFormat.
                        var timeDate = DateTime.Parse((sDate + " " + sTime));
                        icAppointmentResource.AppointmentSlots.Add(new AppointmentSlot
                        {
                            StartDate = DateHelper.StandardFormat(timeDate)
                        });
                    }
                    else
                    {
                        foreach (XmlNode time in node.SelectSingleNode("AppointmentTimes"))
                        {
                            var sTime = time.Attributes["BeginTime"].InnerText.Trim();
                            var timeDate = DateTime.Parse((sDate + " " + sTime));
                            icAppointmentResource.AppointmentSlots.Add(new AppointmentSlot
                            {
                                StartDate = DateHelper.StandardFormat(timeDate)
                            });
                        }
                    }
                }
            }

            // The flag is reported only when something was found.
            icSlots.IsDateRangeChanged = dateRangeChanged && icSlots.ExternalAppointmentResources.Count > 0;
            // These are the window after any move to now or slide, not the requested dates.
            icSlots.StartDate = DateHelper.StandardFormat(startDate);
            icSlots.EndDate = DateHelper.StandardFormat(endDate);
            icSlots.Messages = null;
            icSlots.Success = true;

            return icSlots;
        }

        /// <summary>
        /// The validated, parsed request. Public fields rather than properties let ValidRequestDto
        /// fill them through out arguments.
        /// </summary>
        private class SearchRequestData
        {
            public Guid ReasonId;
            public Guid[] ServiceSiteIds;
            public Guid[] ProviderCalendarIds;
            public DateTime StartDate;
            public DateTime EndDate;
        }

        /// <summary>
        /// Mutable search settings. StartDate and EndDate are fields so they can be passed by ref
        /// to ShiftSearchWindow and read back by the caller.
        /// </summary>
        private class FindAppointmentSlotsData
        {
            public IAppServerDbContext DbContextProvider;
            // All start/end times should be standard time-format only.
            public DateTime StartDate;
            public DateTime EndDate;
            public bool SearchAllCalendars;
            public bool SearchFreeTime;
            public bool FindExactMatch;
            public Guid[] ProviderCalendarIds;
            public Guid[] AppointmentTypeIds;
            public Guid[] ServiceSiteIds;
        }
    }
}
