/*
 * Finds appointment slots that start at the same time on every searched calendar and returns them
 * as XML. Find passes the arguments to Init, then runs four steps in order. It keeps only the days
 * on which all calendars are open, builds free ranges per calendar and day, and runs the
 * blocked-time and scheduled-time passes over that list. Rendering then cuts each range into
 * slots, groups them by day and start time, and drops any start time missing from a calendar.
 * ResultsList and the dates field carry data between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Neo.Core;
using System.Collections;
using System.Xml;
using cyviRix.FrameworkBO;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Schedule
{
    public class FindAppointmentSlot_ExactMatch : FindAppointmentSlot
    {
        /// <summary>
        /// Day ranges kept by InitDatesToSearch, each running from a day's start to the NextDate
        /// after it. InitResultsArrayList reads them through DatesToSearch.
        /// </summary>
        private ArrayList m_DatesToSearch;

        public FindAppointmentSlot_ExactMatch()
            : base()
        {
        }

        public override string Find(ObjectContext objectContext,
                            bool bSearchAllCalendars, bool bSearchFreeTime,
                            DateTime dtSearchStartDateTime, DateTime dtSearchEndDateTime,
                            System.Guid[] CalendarUids, System.Guid[] AppointmentTypeUids)
        {
            // Forwards to the full overload with no service sites.
            return Find(objectContext, bSearchAllCalendars, bSearchFreeTime, dtSearchStartDateTime, dtSearchEndDateTime, CalendarUids, AppointmentTypeUids, null);
        }

        public override string Find(ObjectContext objectContext,
                            bool searchAllCalendars, bool searchFreeTime,
                            DateTime searchStartDateTime, DateTime searchEndDateTime,
                            System.Guid[] calendarUids, System.Guid[] appointmentTypeUids,
                            System.Guid[] serviceSiteUids)
        {
            // Init receives the search arguments before the steps below. Those steps read
            // CalendarList, SearchFreeTime, AppointmentTypeList and the search range from the base
            // class.
            Init(objectContext,
                 searchAllCalendars, searchFreeTime,
                 searchStartDateTime, searchEndDateTime,
                 calendarUids, appointmentTypeUids, serviceSiteUids);

            // Dates must exist before results are built from them. Results must exist before the
            // blocked-time and scheduled-time passes work on them.
            InitDatesToSearch();
            InitResultsArrayList();
            ParseBlockedTime();
            ParseScheduledTime();

            return AppointmentFreeTimeSlotToXML();
        }

        /// <summary>
        /// Returns the XML String representing available timeslots from the search arraylist
        /// </summary>
        /// <returns>String XML Representation of search results</returns>
        public override string AppointmentFreeTimeSlotToXML()
        {
            // Both factories are created once here and shared with ArrayListToSortedList, so
            // grouping and rendering look up calendars and appointment types the same way.
            ListCalendarFactory olcf = new ListCalendarFactory(objectContext);
            ListAppointmentTypeFactory olatf = new ListAppointmentTypeFactory(objectContext);

            // Builds the day-grouped slots. As a side effect this empties ResultsList and removes
            // start times not shared by every calendar.
            SortedList sl = ArrayListToSortedList(olcf, olatf);

            // Create result XML
            XmlDocument xdoc = new XmlDocument();
            // Output shape: Response/AppointmentTimes holds one AppointmentTime per day. Each day
            // holds AppointmentFreeTimeSlots, and each slot carries a Calendars list naming every
            // calendar that has it.
            xdoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                         "<Response>" +
                         " <AppointmentTimes> " +
                         " </AppointmentTimes>" +
                         "</Response>");

            // Find the AppointmentTimes node
            XmlNode aptTimesNode = xdoc.SelectSingleNode("//AppointmentTimes");

            foreach (DateTime curDate in sl.Keys)
            {
                AppointmentSortedByDate asbd = sl[curDate] as AppointmentSortedByDate;
                // The day header is built from the first free range grouped under that date. Its
                // BeginTime and EndTime describe that one range, not the span of all the day's
                // slots. Days left with no start times after filtering produce no element.
                AppointmentFreeTimeSlot aptSlot = asbd.AppointmentFreeTimeSlot_Header;
                // Skip dates without any time slots
                if (asbd.AppointmentSortedByTime.Count == 0) continue;

                // Setup attributes to be added to the appointment time node
                XmlNode aptTimeNode = xdoc.CreateElement("AppointmentTime");
                aptTimesNode.AppendChild(aptTimeNode);
                XmlAttribute aptTimeAttribute = xdoc.CreateAttribute("AppointmentDate");
                aptTimeAttribute.Value = aptSlot.StartDateTime.ToString(DateOnlyFormat);
                aptTimeNode.Attributes.SetNamedItem(aptTimeAttribute);
                aptTimeAttribute = xdoc.CreateAttribute("BeginTime");
                aptTimeAttribute.Value = aptSlot.StartDateTime.ToString(TimeOnlyFormat);
                aptTimeNode.Attributes.SetNamedItem(aptTimeAttribute);
                aptTimeAttribute = xdoc.CreateAttribute("EndTime");
                aptTimeAttribute.Value = aptSlot.EndDateTime.ToString(TimeOnlyFormat);
                aptTimeNode.Attributes.SetNamedItem(aptTimeAttribute);

                XmlNode aptTimeSlotNode = xdoc.CreateElement("AppointmentFreeTimeSlots");
                aptTimeNode.AppendChild(aptTimeSlotNode);
                foreach (DateTime curDateTime in asbd.AppointmentSortedByTime.Keys)
                {
                    ArrayList alAppointmentSlots = asbd.AppointmentSortedByTime[curDateTime] as ArrayList;

                    // Skip any empty slot list.
                    if (alAppointmentSlots.Count == 0) continue;

                    XmlNode aptTimeCalendarSlot = xdoc.CreateElement("AppointmentFreeTimeSlot");
                    aptTimeSlotNode.AppendChild(aptTimeCalendarSlot);

                    // The first entry's times and appointment type speak for the whole group,
                    // since every entry in the list shares this start-time key.
                    aptSlot = alAppointmentSlots[0] as AppointmentFreeTimeSlot;

                    ListAppointmentType olat = null;
                    string appointmentTypeName;

                    // An empty uid marks free time. It is written with the "(free time)" label
                    // instead of a looked-up appointment type name.
                    if (aptSlot.AppointmentTypeUid.Equals(Guid.Empty))
                    {
                        olat = null;
                        appointmentTypeName = "(free time)";
                    }
                    else
                    {
                        olat = olatf.FindObject(aptSlot.AppointmentTypeUid);

                        appointmentTypeName = olat.Name;
                    }

                    aptTimeAttribute = xdoc.CreateAttribute("BeginTime");
                    aptTimeAttribute.Value = aptSlot.StartDateTime.ToString(TimeOnlyFormat);
                    aptTimeCalendarSlot.Attributes.SetNamedItem(aptTimeAttribute);
                    aptTimeAttribute = xdoc.CreateAttribute("HyperLink");
                    aptTimeAttribute.Value = "1";
                    aptTimeCalendarSlot.Attributes.SetNamedItem(aptTimeAttribute);
                    aptTimeAttribute = xdoc.CreateAttribute("EndTime");
                    aptTimeAttribute.Value = aptSlot.EndDateTime.ToString(TimeOnlyFormat);
                    aptTimeCalendarSlot.Attributes.SetNamedItem(aptTimeAttribute);
                    aptTimeAttribute = xdoc.CreateAttribute("AppointmentTypeName");
                    aptTimeAttribute.Value = appointmentTypeName;
                    aptTimeCalendarSlot.Attributes.SetNamedItem(aptTimeAttribute);
                    aptTimeAttribute = xdoc.CreateAttribute("AppointmentTypeUid");
                    aptTimeAttribute.Value = aptSlot.AppointmentTypeUid.ToString();
                    aptTimeCalendarSlot.Attributes.SetNamedItem(aptTimeAttribute);

                    XmlNode calendarNode = xdoc.CreateElement("Calendars");
                    aptTimeCalendarSlot.AppendChild(calendarNode);

                    // Writes one Calendar element per entry in insertion order, so a slot open on
                    // three calendars lists all three.
                    for (int i = 0; i < alAppointmentSlots.Count; i++)
                    {
                        aptSlot = alAppointmentSlots[i] as AppointmentFreeTimeSlot;
                        ListCalendar calendar = olcf.FindObject(aptSlot.CalendarUid);

                        // Create the Calendar Node
                        XmlNode node = xdoc.CreateElement("Calendar");
                        aptTimeAttribute = xdoc.CreateAttribute("CalendarName");
                        aptTimeAttribute.Value = calendar.Name;
                        node.Attributes.SetNamedItem(aptTimeAttribute);
                        aptTimeAttribute = xdoc.CreateAttribute("CalendarUid");
                        aptTimeAttribute.Value = aptSlot.CalendarUid.ToString();
                        node.Attributes.SetNamedItem(aptTimeAttribute);
                        calendarNode.AppendChild(node);
                    }
                }
            }

            return xdoc.OuterXml;
        }

        /// <summary>
        /// Keeps a day only if every calendar in CalendarList reports being open at that day's
        /// start moment. The counter stops at the first closed calendar and is then compared with
        /// the calendar count. For example, with three calendars and the second one closed, the
        /// counter reaches 1 and the day is dropped. With no calendars both values are 0, so every
        /// day is kept.
        /// </summary>
        private void InitDatesToSearch()
        {
            m_DatesToSearch = new ArrayList();

            DateTime dtStart = SearchStartDateTime;
            DateTime dtEnd = SearchEndDateTime;
            DateTime dt, dtNext;

            // Keep only the days on which every calendar is open
            while (dtStart <= dtEnd)
            {
                // Check all Calendars
                int columnHitCtr = 0;

                IEntityObjectList<ListCalendar> lcl = this.CalendarList;

                foreach (ListCalendar lc in lcl)
                {
                    // IsOpen is checked at dtStart itself, the exact moment the day range begins.
                    if (!lc.CalendarUtilities.IsOpen(dtStart))
                        break;

                    columnHitCtr++;
                }

                dt = dtStart;
                // NextDate's result is both the end of the kept range and the start of the next
                // pass, so kept ranges are contiguous. The loop continues while that start is not
                // after SearchEndDateTime.
                dtStart = NextDate(dtStart);
                dtNext = dtStart;

                if (lcl.Count == columnHitCtr)
                {
                    m_DatesToSearch.Add(new CalendarDate(dt, dtNext));
                }
            }
        }

        /// <summary>
        /// Free-time searches take each calendar's open hours for each day. Appointment searches
        /// instead use each calendar's template day for the date with the base overload that takes
        /// the appointment type list. Days with no template day add nothing.
        /// </summary>
        private void InitResultsArrayList()
        {
            IEntityObjectList<ListCalendar> lcl = this.CalendarList;

            if (this.SearchFreeTime)
            {
                foreach (ListCalendar lc in lcl)
                {
                    this.ResultsList.AddRange(this.InitResultsArrayList(lc, this.DatesToSearch));
                }
            }
            else
            {
                foreach (ListCalendar lc in lcl)
                {
                    foreach (CalendarDate cd in this.DatesToSearch)
                    {
                        ListCalendarTemplateDay lctd = lc.CalendarUtilities.GetCalendarTemplateDay(cd.StartDateTime);
                        if (lctd != null)
                        {
                            this.ResultsList.AddRange(this.InitResultsArrayList(lc.CalendarUid,
                                                                                lctd,
                                                                                this.AppointmentTypeList,
                                                                                cd.StartDateTime));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each day range, aligns the start to the calendar's next display interval. If the
        /// calendar is open there, it clamps the calendar's open span around that time to the day
        /// range. Example: if alignment gives 08:00 and the open span is 07:00–17:00, the slot
        /// becomes 08:00–17:00. A span that ends up empty or inverted is not added.
        /// </summary>
        private ArrayList InitResultsArrayList(ListCalendar calendar, ArrayList ocds)
        {
            ArrayList list = new ArrayList();

            foreach (CalendarDate cd in ocds)
            {
                DateTime startDateTime = calendar.CalendarUtilities.GetNextDisplayIntervalTime(cd.StartDateTime);
                DateTime endDateTime = cd.EndDateTime;

                if (calendar.CalendarUtilities.IsOpen(startDateTime))
                {
                    DateTime newStartDateTime = calendar.CalendarUtilities.StartDateTime(startDateTime);
                    DateTime newEndDateTime = calendar.CalendarUtilities.EndDateTime(startDateTime);
                    if (newStartDateTime < startDateTime) newStartDateTime = startDateTime;
                    // Caps the end at the day range's end, so a span running past it is cut there.
                    if (newEndDateTime > endDateTime) newEndDateTime = endDateTime;
                    if (newStartDateTime < newEndDateTime)
                        list.Add(new AppointmentFreeTimeSlot(calendar.CalendarUid, newStartDateTime, newEndDateTime));
                }
            }

            return list;
        }

        /// <summary>
        /// Regroups ResultsList into a date-keyed SortedList of AppointmentSortedByDate objects,
        /// each keyed internally by slot start time. It then empties ResultsList and filters every
        /// day with FinalizeScheduleTime.
        /// </summary>
        private SortedList ArrayListToSortedList(ListCalendarFactory olcf, ListAppointmentTypeFactory olatf)
        {
            SortedList sl = new SortedList(new DateTimeCompare());

            //Sort by time in the arraylist
            foreach (AppointmentFreeTimeSlot aftsOriginal in this.ResultsList)
            {
                ListCalendar olc = olcf.FindObject(aftsOriginal.CalendarUid);
                ListAppointmentType olat = null;
                // Check empty guid to see if it is free time or appointment
                if (aftsOriginal.AppointmentTypeUid.Equals(Guid.Empty))
                {
                    olat = null;
                }
                else
                {
                    olat = olatf.FindObject(aftsOriginal.AppointmentTypeUid);
                }

                // Grab the date from date time.  
                DateTime searchDateTime = aftsOriginal.StartDateTime.Date;

                DateTime curDateTime = aftsOriginal.StartDateTime;
                // Slot length in minutes: the appointment type's Duration, or the calendar's
                // DisplayInterval for free time.
                double durationTime = (olat == null)
                                           ? (double)(olc.DisplayInterval)
                                           : (double)(olat.Duration);
                // Only whole slots are produced. Take a 09:00–10:00 range with 25 minutes: the
                // loop adds 09:00–09:25 and 09:25–09:50, then stops because 10:15 is past 10:00.
                // With 20 minutes it adds three slots, the last ending exactly at 10:00.
                DateTime appointmentTime = curDateTime.AddMinutes(durationTime);

                // Cut the free time into slots of the appointment duration
                while (appointmentTime <= aftsOriginal.EndDateTime)
                {
                    //  Modify the arraylist to sorted by time
                    if (sl.ContainsKey(searchDateTime))
                    {
                        // A day's header comes from whichever range first created its group. Later
                        // ranges on the same date only add slots to it.
                        AppointmentSortedByDate asbd = sl[searchDateTime] as AppointmentSortedByDate;
                        asbd.Add(curDateTime, appointmentTime, aftsOriginal);
                    }

                    else
                    {
                        AppointmentSortedByDate asbd = new AppointmentSortedByDate(aftsOriginal);
                        asbd.Add(curDateTime, appointmentTime, aftsOriginal);
                        sl.Add(searchDateTime, asbd);
                    }

                    curDateTime = appointmentTime;
                    appointmentTime = curDateTime.AddMinutes(durationTime);
                }
            }

            // By this point every range has been copied into the groups, and rendering reads only
            // the sorted list.
            ResultsList.Clear();

            IEntityObjectList<ListCalendar> lcl = this.CalendarList;

            foreach (DateTime dateTimeKey in sl.Keys)
            {
                AppointmentSortedByDate asbd = sl[dateTimeKey] as AppointmentSortedByDate;
                FinalizeScheduleTime(lcl, asbd);
            }

            return sl;
        }

        /// <summary>
        /// this is recursive method that finalizes the schedule
        /// checks each time slot and its entry against the calendar listed
        /// if the on of the time slots don't have entries for each of the calendar listed
        /// then we remove that time slot and retry the process
        /// </summary>
        /// <param name="lcl"></param>
        /// <param name="asbd"></param>
        private void FinalizeScheduleTime(IEntityObjectList<ListCalendar> lcl, AppointmentSortedByDate asbd)
        {
            // Removing a key invalidates this enumeration, so after one removal the method
            // recurses with a fresh enumeration and returns at once. It ends when a full pass
            // finds each remaining start time with exactly as many entries as there are calendars.
            // Example: with two calendars, if 09:00 has two entries and 09:20 only one, 09:20 is
            // removed and the next pass keeps 09:00.
            foreach (DateTime dateTimeKey in asbd.AppointmentSortedByTime.Keys)
            {
                ArrayList alAppointmentSlots = asbd.AppointmentSortedByTime[dateTimeKey] as ArrayList;
                if (alAppointmentSlots.Count != lcl.Count)
                {
                    asbd.AppointmentSortedByTime.Remove(dateTimeKey);
                    alAppointmentSlots.Clear();
                    FinalizeScheduleTime(lcl, asbd);
                    return;
                }
            }
        }

        private ArrayList DatesToSearch
        {
            get { return this.m_DatesToSearch; }
        }
    }

    /// <summary>
    /// Holds one day's slots: a header built from the first range seen, and a SortedList keyed by
    /// start time. Slots from different calendars that share a start time go into the same list.
    /// </summary>
    public class AppointmentSortedByDate
    {
        private AppointmentFreeTimeSlot m_aftsHeader;
        private SortedList m_AppointmentSortedByTime;

        public AppointmentSortedByDate(
            AppointmentFreeTimeSlot afts)
        {
            // The header is a new slot built from the range's calendar, times and appointment
            // type, not the range object itself.
            this.m_aftsHeader = new AppointmentFreeTimeSlot(afts.CalendarUid, afts.StartDateTime, afts.EndDateTime);
            this.m_aftsHeader.AppointmentTypeUid = afts.AppointmentTypeUid;
            m_AppointmentSortedByTime = new SortedList(new DateTimeCompare());
        }

        /// <summary>
        /// Builds a new slot with the given times but the source range's calendar and appointment
        /// type. It appends the slot to the list for that start time, creating the list on first
        /// use.
        /// </summary>
        public void Add(DateTime dtStartDateTime, DateTime dtEndDateTime, AppointmentFreeTimeSlot afts)
        {
            AppointmentFreeTimeSlot aftsNew = new AppointmentFreeTimeSlot(afts.CalendarUid, dtStartDateTime, dtEndDateTime);
            aftsNew.AppointmentTypeUid = afts.AppointmentTypeUid;
            if (this.AppointmentSortedByTime.ContainsKey(dtStartDateTime))
            {
                ArrayList aftsList = this.AppointmentSortedByTime[dtStartDateTime] as ArrayList;
                aftsList.Add(aftsNew);
            }

            else
            {
                ArrayList alAppointmentFreeTimeSlot = new ArrayList();
                alAppointmentFreeTimeSlot.Add(aftsNew);
                AppointmentSortedByTime.Add(dtStartDateTime, alAppointmentFreeTimeSlot);
            }
        }

        public SortedList AppointmentSortedByTime
        {
            get { return m_AppointmentSortedByTime; }
        }

        public AppointmentFreeTimeSlot AppointmentFreeTimeSlot_Header
        {
            get { return m_aftsHeader; }
        }
    }
}
