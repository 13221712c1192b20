/*
 * Runs appointment slot searches for callers that pass either a search XML string or typed
 * arguments. Start takes the XML string as its first parameter, and the private overload parses it
 * with GetParameter. That overload then forwards to the typed one, which opens an object context
 * and runs either the exact-match finder or the base FindAppointmentSlot. The result is the
 * finder's XML string, or null when the inputs are missing.
 */
using System;
using System.Xml;

using Neo.Core;
using cyviRix.Framework.Service;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Schedule
{
    public class Schedule : SecuredSyncTask
    {
        public Schedule()
            : base()
        {
        }

        /// <summary>
        /// Searches for Free/Open time given a search XML
        /// </summary>
        /// <param name="dbContext">Database reference</param>
        /// <param name="parameters">Must be single string of the FreeAppointmentSlotXML</param>
        /// <returns>The FreeAppointmentSlotResultsXML</returns>
        public override Object Start(IDBContext dbContext, params Object[] parameters)
        {
            // A missing context, no parameters, or a first parameter that is not a non-empty
            // string all return null rather than throwing.
            if (dbContext == null || parameters == null || parameters.Length == 0) return null;

            String findXml = parameters[0] as String;
            if (!String.IsNullOrEmpty(findXml)) return FindAvailableAppointmentTimeSlots(dbContext, findXml);

            return null;
        }

        public object FindAvailableTimeSlots(IDBContext dbContext, String sFindXml)
        {
            // Wraps the string in a parameter array so it passes through the same checks as any
            // other call to Start.
            return this.Start(dbContext, new Object[] { sFindXml });
        }

        public object FindAvailableAppointmentTimeSlots(
            IDBContext dbContext,
            bool searchAllCalendars, bool searchFreeTime, bool exactMatch,
            DateTime searchStartDateTime, DateTime searchEndDateTime,
            System.Guid[] calendarUids, System.Guid[] appointmentTypeUids,
            System.Guid[] serviceSiteIds)
        {
            if (dbContext == null) return null;

            object result = null;

            using (ObjectContext objectContext = dbContext.GetObjectContext(this.GetType().ToString()))
            {
                // Null uid arrays become empty ones before reaching the finders. Service site uids
                // are passed on as given, null included.
                if (calendarUids == null) calendarUids = new System.Guid[0];
                if (appointmentTypeUids == null) appointmentTypeUids = new System.Guid[0];

                // The exact-match finder keeps only start times open on every calendar; otherwise
                // the base class runs the search.
                if (exactMatch)
                {
                    FindAppointmentSlot_ExactMatch example = new FindAppointmentSlot_ExactMatch();

                    result = example.Find(objectContext,
                                            searchAllCalendars, searchFreeTime,
                                            searchStartDateTime, searchEndDateTime,
                                            calendarUids, appointmentTypeUids, serviceSiteIds);
                }
                else
                {
                    FindAppointmentSlot givenSearch = new FindAppointmentSlot();
                    result = givenSearch.Find(objectContext,
                                            searchAllCalendars, searchFreeTime,
                                            searchStartDateTime, searchEndDateTime,
                                            calendarUids, appointmentTypeUids, serviceSiteIds);
                }
            }
            return result;
        }

        /// <summary>
        /// The value GetParameter returns, chosen by the ExactMatch attribute.
        /// </summary>
        enum ProcessType { FindAppointmentSlot, FindAppointmentSlot_ExactMatch };

        /// <summary>
        /// Parses the criteria XML into typed arguments and hands them to the public overload with
        /// no service sites. LoadXml throws on text that is not well-formed XML.
        /// </summary>
        private object FindAvailableAppointmentTimeSlots(IDBContext dbContext, String aptSlotSearchCriteriaXml)
        {
            object result = null;

            using (ObjectContext objectContext = dbContext.GetObjectContext(this.GetType().ToString()))
            {
                // These starting values are placeholders: GetParameter assigns every one of them
                // or throws.
                bool searchAllCalendars = false;
                bool searchFreeTime = true;
                DateTime searchStartDateTime = DateTime.MinValue;
                DateTime searchEndDateTime = DateTime.MinValue;
                System.Guid[] calendarUids = new System.Guid[0];
                System.Guid[] appointmentTypeUids = new System.Guid[0];

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(aptSlotSearchCriteriaXml);

                Schedule.ProcessType processType = Schedule.ProcessType.FindAppointmentSlot;

                processType = GetParameter(xmlDoc, ref searchAllCalendars, ref searchFreeTime,
                                                        ref searchStartDateTime, ref searchEndDateTime,
                                                        ref calendarUids, ref appointmentTypeUids);

                bool exactMatch = (processType == ProcessType.FindAppointmentSlot_ExactMatch);

                result = FindAvailableAppointmentTimeSlots(dbContext,
                    searchAllCalendars, searchFreeTime, exactMatch,
                    searchStartDateTime, searchEndDateTime,
                    calendarUids, appointmentTypeUids, null);
            }

            return result;
        }

        /// <summary>
        /// Get the specified parameters in the Xml and 
        /// sets the pass by reference variables
        /// </summary>
        /// <param name="oParameterXML">Parameter Xml</param>
        /// <param name="bSearchAllCalendars">Whether or not to search all calendars</param>
        /// <param name="bSearchFreeTime">Whether or not to search free time</param>
        /// <param name="dtSearchStartDateTime">The start datetime to be use in the search range</param>
        /// <param name="dtSearchEndDateTime">The end datetime to be use in the search range</param>
        /// <param name="CalendarUids">the array of Calendar UIDs to be searched</param>
        /// <param name="AppointmentTypeUids">the array of Appointment Type UIDs to be searched</param>
        private static ProcessType GetParameter(
                                    XmlDocument oParameterXML,
                                    ref bool bSearchAllCalendars,
                                    ref bool bSearchFreeTime,
                                    ref DateTime dtSearchStartDateTime,
                                    ref DateTime dtSearchEndDateTime,
                                    ref System.Guid[] CalendarUids,
                                    ref System.Guid[] AppointmentTypeUids)
        {
            // Reads StartDateTime, EndDateTime, AllCalendars, FreeTime and ExactMatch from the
            // first SearchCriteria element. Each flag is an integer where zero means false and any
            // other value means true, so ExactMatch="2" selects the exact-match search. Every
            // attribute and both list nodes must be present, or the method throws.
            ProcessType oReturnProcessType = ProcessType.FindAppointmentSlot;

            XmlNode searchCriteriaNode = oParameterXML.SelectSingleNode("//SearchCriteria");
            // DateTime.Parse reads the text using the current culture's formats.
            dtSearchStartDateTime = DateTime.Parse(searchCriteriaNode.Attributes["StartDateTime"].InnerText.Trim());
            dtSearchEndDateTime = DateTime.Parse(searchCriteriaNode.Attributes["EndDateTime"].InnerText.Trim());

            bSearchAllCalendars = (Convert.ToInt32(searchCriteriaNode.Attributes["AllCalendars"].InnerText.Trim()) == 0) ? false : true;
            bSearchFreeTime = (Convert.ToInt32(searchCriteriaNode.Attributes["FreeTime"].InnerText.Trim()) == 0) ? false : true;

            oReturnProcessType = (Convert.ToInt32(searchCriteriaNode.Attributes["ExactMatch"].InnerText.Trim()) == 0)
                                    ? ProcessType.FindAppointmentSlot
                                    : ProcessType.FindAppointmentSlot_ExactMatch;

            int i = 0;
            searchCriteriaNode = oParameterXML.SelectSingleNode("//Calendars");
            // The array is always sized by the number of Calendars children but filled only when
            // not searching all calendars. With AllCalendars="1" and two children, two Guid.Empty
            // entries are returned.
            CalendarUids = new System.Guid[searchCriteriaNode.ChildNodes.Count];
            if (!bSearchAllCalendars)
            {
                foreach (XmlNode node in searchCriteriaNode.ChildNodes)
                {
                    CalendarUids[i++] = new System.Guid(node.InnerText.Trim());
                }
            }

            searchCriteriaNode = oParameterXML.SelectSingleNode("//AppointmentTypes");
            AppointmentTypeUids = new System.Guid[searchCriteriaNode.ChildNodes.Count];
            // Appointment type uids are read only for appointment searches; a free-time search
            // gets one Guid.Empty entry per child. The counter is reset because the calendar loop
            // may have advanced it.
            if (!bSearchFreeTime)
            {
                i = 0;
                foreach (XmlNode node in searchCriteriaNode.ChildNodes)
                {
                    AppointmentTypeUids[i++] = new System.Guid(node.InnerText.Trim());
                }
            }

            return oReturnProcessType;
        }
    }
}
