/*
 * Finds bookable appointment times on one or more calendars over a date range and returns them as
 * an XML string. Find runs a fixed pipeline. Init stores the context, range and flags and loads
 * the calendars and appointment types. InitResultsArrayList seeds candidate periods into
 * _resultsArrayList. ParseBlockedTime and ParseScheduledTime then cut those periods through
 * RemoveFreeTime and AdjustTimeSlot. AppointmentFreeTimeSlotToXML sorts what is left and writes it
 * out. The appointment query is built by the FetchClause getter, which refills _fetchObjects, so
 * FetchObjects must be read only after FetchClause.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using cyviRix.Prm.BusinessObject;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using Neo.Core;
using System.Xml;

namespace cyviRix.FrameworkBO.Schedule
{
	/// <summary>
	/// An instance holds the state of one search. The parse and XML methods read fields that Init
	/// sets, so Init, directly or through Find, must run before them. Each Find call starts a fresh
	/// result list.
	/// </summary>
	public class FindAppointmentSlot : IDisposable
	{
		//Private Data
		private ObjectContext m_ObjectContext;
		/// <summary>
		/// Calendars taking part in the search, loaded by InitListCalendarList from either all
		/// active calendars or the given uids.
		/// </summary>
		private IEntityObjectList<ListCalendar> m_olcl;
		/// <summary>
		/// Appointment types used to seed typed slots, loaded by InitAppointmentTypeList.
		/// </summary>
		private IEntityObjectList<ListAppointmentType> m_olatl;
		private ViewCalendarAppointmentsFactory m_ViewCalendarAppointmentsFactory;
		private Guid[] m_CalendarUids;
		private DateTime m_dtSearchStartDateTime;
		private DateTime m_dtSearchEndDateTime;
		/// <summary>
		/// Holds AppointmentFreeTimeSlot periods, each on one calendar. They are trimmed, split and
		/// removed in place while blocked and booked time is subtracted.
		/// </summary>
		private ArrayList _resultsArrayList;
		/// <summary>
		/// Positional parameters for the appointment query; entry i fills placeholder {i} in the
		/// clause built by FetchClause.
		/// </summary>
		private ArrayList _fetchObjects;
		/// <summary>
		/// True seeds calendar open hours as untyped free time; false seeds template slots per
		/// appointment type.
		/// </summary>
		private bool m_bSearchFreeTime;
		private bool m_bSearchAllCalendar;
		public FindAppointmentSlot()
		{
		}
		/// <summary>
		/// Only drops the context reference and empties the lists; the context itself is not
		/// disposed here.
		/// </summary>
		public void Dispose()
		{
			m_ObjectContext = null;
			if (_resultsArrayList != null)
			{
				_resultsArrayList.Clear();
			}
			if (_fetchObjects != null)
			{
				_fetchObjects.Clear();
			}
		}
		/// <summary>
		/// Same search with no service-site filter.
		/// </summary>
		public virtual string Find(ObjectContext objectContext, bool bSearchAllCalendars, bool bSearchFreeTime, DateTime dtSearchStartDateTime, DateTime dtSearchEndDateTime, Guid[] CalendarUids, Guid[] AppointmentTypeUids)
		{
			return Find(objectContext, bSearchAllCalendars, bSearchFreeTime, dtSearchStartDateTime, dtSearchEndDateTime, CalendarUids, AppointmentTypeUids, null);
		}
		/// <summary>
		/// The order matters. Periods must be seeded before blocked and booked time can be
		/// subtracted from them, and the XML is built from whatever remains.
		/// </summary>
		public virtual string Find(ObjectContext objectContext, bool searchAllCalendars, bool searchFreeTime, DateTime searchStartDateTime, DateTime searchEndDateTime, Guid[] calendarUids, Guid[] appointmentTypeUids, Guid[] serviceSiteUids)
		{
			this.Init(objectContext, searchAllCalendars, searchFreeTime, searchStartDateTime, searchEndDateTime, calendarUids, appointmentTypeUids, serviceSiteUids);
			this.InitResultsArrayList();
			ParseBlockedTime();
			ParseScheduledTime();
			return AppointmentFreeTimeSlotToXML();
		}
		public virtual void Init(ObjectContext objectContext, bool bSearchAllCalendars, bool bSearchFreeTime, DateTime dtSearchStartDateTime, DateTime dtSearchEndDateTime, Guid[] CalendarUids, Guid[] AppointmentTypeUids)
		{
			Init(objectContext, bSearchAllCalendars, bSearchFreeTime, dtSearchStartDateTime, dtSearchEndDateTime, CalendarUids, AppointmentTypeUids, null);
		}
		/// <summary>
		/// Calendars are loaded before appointment types, and CalendarUids is stored after both.
		/// The two lists are recreated, so a reused instance starts empty.
		/// </summary>
		public virtual void Init(ObjectContext objectContext, bool searchAllCalendars, bool searchFreeTime, DateTime searchStartDateTime, DateTime searchEndDateTime, Guid[] calendarUids, Guid[] appointmentTypeUids, Guid[] serviceSiteUids)
		{
			m_ObjectContext = objectContext;
			m_ViewCalendarAppointmentsFactory = new ViewCalendarAppointmentsFactory(m_ObjectContext);
			m_bSearchAllCalendar = searchAllCalendars;
			m_bSearchFreeTime = searchFreeTime;
			m_dtSearchStartDateTime = searchStartDateTime;
			m_dtSearchEndDateTime = searchEndDateTime;
			this.InitListCalendarList(calendarUids, serviceSiteUids);
			this.InitAppointmentTypeList(appointmentTypeUids);
			m_CalendarUids = calendarUids;
			_resultsArrayList = new ArrayList();
			_fetchObjects = new ArrayList();
		}
		/// <summary>
		/// Returns midnight of the following day by formatting the date as a short date and parsing
		/// it back with Midnight. For example, 14:30 on any day becomes 00:00 the next day, so
		/// loops that start mid-day land on whole days afterwards.
		/// </summary>
		public virtual DateTime NextDate(DateTime dtDate)
		{
			return DateTime.Parse(dtDate.AddDays(1.0).ToString("d") + " " + Midnight);
		}
		/// <summary>
		/// Minutes since midnight, e.g. 13:45 gives 825; the largest value, 1439, fits in a short.
		/// </summary>
		public virtual short ConvertToMinutes(DateTime oDateTime)
		{
			DateTime dt = DateTime.Parse(oDateTime.ToString("d"));
			return Convert.ToInt16(oDateTime.Subtract(dt).TotalMinutes);
		}
		/// <summary>
		/// Subtracts the block StartTime–EndTime, in minutes of the day, from the slot at index i.
		/// It returns the index the caller's loop should continue from. For example, slot 540–720
		/// with block 600–630 keeps 540–600 and inserts 630–720 after it, and the returned i+1
		/// makes the loop step past the new piece.
		/// </summary>
		public virtual int AdjustTimeSlot(AppointmentFreeTimeSlot afts, int i, short StartTime, short EndTime)
		{
			// The slot lies wholly before or after the block and is left as is.
			if (afts.StartTime > EndTime || afts.EndTime < StartTime)
			{
				//do nothing
			}
			else if (afts.StartTime <= StartTime && afts.EndTime > EndTime)
			{
				// The block sits inside the slot, so the slot is split: the part after the block
				// is inserted at i+1 and the original is cut back to the block start.
				_resultsArrayList.Insert(++i, afts.Spawn(EndTime, afts.EndTime));
				afts.EndTime = StartTime;
			}
			else if (afts.StartTime < StartTime && afts.EndTime <= EndTime)
			{
				// The slot starts before the block and ends inside it or at its end, so only its
				// tail is cut back to the block start.
				afts.EndTime = StartTime;
			}
			else if (afts.StartTime >= StartTime && afts.StartTime < EndTime && afts.EndTime > EndTime)
			{
				// The block covers only the slot's start, so the slot keeps its part after the block.
				_resultsArrayList[i] = afts.Spawn(EndTime, afts.EndTime);
			}
			else if ((afts.StartTime >= StartTime && afts.EndTime <= EndTime) || (afts.StartTime < StartTime && afts.EndTime == EndTime) || afts.StartTime < EndTime)
			{
				// The slot is fully covered. The index is decremented so the loop's i++ revisits
				// position i, which now holds the next element.
				_resultsArrayList.RemoveAt(i--);
			}
			return i;
		}
		/// <summary>
		/// Applies one blocked or booked period to every result slot on the same calendar whose
		/// start falls on the same short-date string as StartDateTime.
		/// </summary>
		public virtual void RemoveFreeTime(Guid CalendarUid, DateTime StartDateTime, DateTime EndDateTime)
		{
			short vStartTime = ConvertToMinutes(StartDateTime);
			short vEndTime = ConvertToMinutes(EndDateTime);
			AppointmentFreeTimeSlot cAFTS;
			// Each slot is tested once against the block, in list order.
			for (int i = 0, limit = _resultsArrayList.Count; i < limit; i++)
			{
				cAFTS = (AppointmentFreeTimeSlot)_resultsArrayList[i];
				if (cAFTS.CalendarUid == CalendarUid && cAFTS.StartDateTime.ToString("d") == StartDateTime.ToString("d"))
				{
					i = AdjustTimeSlot(cAFTS, i, vStartTime, vEndTime);
					// The limit is refreshed because AdjustTimeSlot may have inserted or removed
					// an element.
					limit = _resultsArrayList.Count;
				}
			}
		}
		/// <summary>
		/// For each calendar and each day in range, finds that day's template. It subtracts every
		/// slot whose appointment type is Blocking, taking slots in ascending start order. A slot
		/// is kept free when an exclusion row matches its date, start minute and appointment type.
		/// </summary>
		public virtual void ParseBlockedTime()
		{
			IEntityObjectList<ListCalendar> lstListCalendar = this.CalendarList;
			RelCalendarTemplateHeadDaySlotExcludeFactory relcthdseFactory = new RelCalendarTemplateHeadDaySlotExcludeFactory(objectContext);
			RelCalendarCalendarTemplateHeadFactory relcalcthFactory = new RelCalendarCalendarTemplateHeadFactory(objectContext);
			IEntityObjectList<RelCalendarTemplateHeadDaySlotExclude> lstRelCalendarTemplateHeadDaySlotExcludes;
			foreach (ListCalendar cListCalendar in lstListCalendar)
			{
				// The first pass starts at the exact search start time; NextDate then moves to
				// each following midnight.
				for (DateTime currentDateTime = SearchStartDateTime, limit = SearchEndDateTime; currentDateTime <= limit; currentDateTime = NextDate(currentDateTime))
				{
					ListCalendarTemplateDay cListCalendarTemplateDay = cListCalendar.CalendarUtilities.GetCalendarTemplateDay(currentDateTime);
					if (cListCalendarTemplateDay != null)
					{
						// The relation row links this calendar to the template head and carries
						// the exclusions. Only the first match is used, and with no match there
						// are no exclusions.
						IEntityObjectList<RelCalendarCalendarTemplateHead> lstRel = relcalcthFactory.Find("CalendarUid = {0} and CalendarTemplateHeadUid = {1}", cListCalendar.CalendarUid, cListCalendarTemplateDay.CalendarTemplateHeadUid);
						if (lstRel.Count > 0)
						{
							lstRelCalendarTemplateHeadDaySlotExcludes = relcthdseFactory.Find("RelCalendarCalendarTemplateHeadUid={0}", lstRel[0].RelCalendarCalendarTemplateHeadUid);
						}
						else
						{
							lstRelCalendarTemplateHeadDaySlotExcludes = null;
						}
						IEntityObjectList<ListCalendarTemplateDaySlot> cListCalendarTemplateDaySlots = cListCalendarTemplateDay.ListCalendarTemplateDaySlotCalendarTemplateDay.GetSortedList("StartTime", SortDirection.Ascending);
						if (cListCalendarTemplateDaySlots.Count > 0)
						{
							foreach (ListCalendarTemplateDaySlot cListCalendarTemplateDaySlot in cListCalendarTemplateDaySlots)
							{
								if (cListCalendarTemplateDaySlot.AppointmentType.Blocking)
								{
									bool skip = false;
									// Turns the slot's minute offset into a time on the current
									// day; for example, StartTime 570 gives 09:30.
									DateTime StartDateTime = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, (int)Math.Floor((double)cListCalendarTemplateDaySlot.StartTime / 60), cListCalendarTemplateDaySlot.StartTime % 60, 0);
									if (lstRelCalendarTemplateHeadDaySlotExcludes != null)
									{
										foreach (RelCalendarTemplateHeadDaySlotExclude cRelCalendarTemplateHeadDaySlotExclude in lstRelCalendarTemplateHeadDaySlotExcludes)
										{
											if (StartDateTime.ToShortDateString() == cRelCalendarTemplateHeadDaySlotExclude.Date.ToShortDateString() && cRelCalendarTemplateHeadDaySlotExclude.StartTime == cListCalendarTemplateDaySlot.StartTime && cRelCalendarTemplateHeadDaySlotExclude.AppointmentTypeUid == cListCalendarTemplateDaySlot.AppointmentTypeUid)
											{
												skip = true;
												break;
											}
										}
									}
									if (!skip)
									{
										RemoveFreeTime(cListCalendar.CalendarUid, cListCalendarTemplateDaySlot.StartDateTime(currentDateTime), cListCalendarTemplateDaySlot.EndDateTime(currentDateTime));
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Existing appointments that overlap the range are converted into their calendar's time
		/// zone, then subtracted from the free periods.
		/// </summary>
		public virtual void ParseScheduledTime()
		{
			IEntityObjectList<ViewCalendarAppointments> lstAppointments = this.GetAppointmentList();
			foreach (ViewCalendarAppointments cAppointment in lstAppointments)
			{
				RemoveFreeTime(cAppointment.CalendarUid, ToCalendarTime(cAppointment.Calendar.TimeZone, cAppointment.StartDateTime), ToCalendarTime(cAppointment.Calendar.TimeZone, cAppointment.EndDateTime));
			}
		}

		/// <summary>
		/// Converts a time into the named Windows time zone. The input comes back unchanged when
		/// the zone id is empty, unknown or invalid. ToUniversalTime treats a value of unspecified
		/// kind as the server's local time.
		/// </summary>
		public virtual DateTime ToCalendarTime(string targetTimezone, DateTime localtime)
		{
			if (String.IsNullOrEmpty(targetTimezone))
			{
				return localtime;
			}
			TimeZoneInfo tzi;
			try
			{
				tzi = TimeZoneInfo.FindSystemTimeZoneById(targetTimezone);
			}
			catch (TimeZoneNotFoundException)
			{
				return localtime;
			}
			catch (InvalidTimeZoneException)
			{
				return localtime;
			}
			if (tzi == null)
			{
				return localtime;
			}
			DateTime gmt = localtime.ToUniversalTime();
			return TimeZoneInfo.ConvertTimeFromUtc(gmt, tzi);
		}
		
		/// <summary>
		/// Fetches the appointment view for the selected calendars and date range. FetchClause is
		/// passed before FetchObjects, and C# evaluates arguments left to right, so the parameter
		/// array is filled before it is read.
		/// </summary>
		public virtual IEntityObjectList<ViewCalendarAppointments> GetAppointmentList()
		{
			using (ObjectContextUnloadType oc = new ObjectContextUnloadType(this.CalendarAppointmentsFactory.Context, new Type[] { typeof(ViewCalendarAppointments), typeof(Appointment), typeof(ListCalendar) }))
			{
				Neo.Core.FetchSpecification fetchSpec = new Neo.Core.FetchSpecification(CalendarAppointmentsFactory.EntityMap);
				fetchSpec.Qualifier = Qualifier.Format(FetchClause, FetchObjects);
				// Sorted by start so subtraction meets appointments in time order.
				fetchSpec.SortOrderings = new Neo.Core.PropertyComparer[] { new Neo.Core.PropertyComparer("StartDateTime", SortDirection.Ascending) };
				return CalendarAppointmentsFactory.Find(fetchSpec);
			}
		}
		/// <summary>
		/// Seeds typed slots for one calendar on one day. For each appointment type, it takes the
		/// template slots of that type, clips them to the search range and drops excluded ones. For
		/// example, a search starting at 10:00 turns a 09:00–11:00 slot into 10:00–11:00.
		/// </summary>
		public virtual ArrayList InitResultsArrayList(Guid CalendarUid, ListCalendarTemplateDay lctd, IEntityObjectList<ListAppointmentType> latl, DateTime oDateTime)
		{
			ArrayList aAFTS = new ArrayList();
			RelCalendarTemplateHeadDaySlotExcludeFactory relcthdseFactory = new RelCalendarTemplateHeadDaySlotExcludeFactory(objectContext);
			RelCalendarCalendarTemplateHeadFactory relcalcthFactory = new RelCalendarCalendarTemplateHeadFactory(objectContext);
			IEntityObjectList<RelCalendarTemplateHeadDaySlotExclude> lstRelCalendarTemplateHeadDaySlotExcludes;

			foreach (ListAppointmentType cATL in latl)
			{
				// The relation and exclusion lookups give the same result for every appointment
				// type in the loop.
				IEntityObjectList<RelCalendarCalendarTemplateHead> lstRel = relcalcthFactory.Find("CalendarUid = {0} and CalendarTemplateHeadUid = {1}", CalendarUid, lctd.CalendarTemplateHeadUid);
				if (lstRel.Count > 0)
				{
					lstRelCalendarTemplateHeadDaySlotExcludes = relcthdseFactory.Find("RelCalendarCalendarTemplateHeadUid={0}", lstRel[0].RelCalendarCalendarTemplateHeadUid);
				}
				else
				{
					lstRelCalendarTemplateHeadDaySlotExcludes = null;
				}

				// Only template slots of the current appointment type are taken, so each slot is
				// tagged with its type.
				IEntityObjectList<ListCalendarTemplateDaySlot> cListCalendarTemplateDaySlots = lctd.ListCalendarTemplateDaySlotCalendarTemplateDay.Find("AppointmentTypeUid = {0}", cATL.AppointmentTypeUid);
				if (cListCalendarTemplateDaySlots.Count > 0)
				{

					#region calculate

					DateTime localSearchStartDateTime = SearchStartDateTime;
					DateTime localSearchEndDateTime = SearchEndDateTime;

					foreach (ListCalendarTemplateDaySlot cListCalendarTemplateDaySlot in cListCalendarTemplateDaySlots)
					{
						DateTime StartDateTime = cListCalendarTemplateDaySlot.StartDateTime(oDateTime);
						DateTime EndDateTime = cListCalendarTemplateDaySlot.EndDateTime(oDateTime);

						if (StartDateTime < localSearchStartDateTime)
						{
							StartDateTime = localSearchStartDateTime;
						}
						if (EndDateTime > localSearchEndDateTime)
						{
							EndDateTime = localSearchEndDateTime;
						}
						// A slot clipped to zero or negative length is dropped.
						if (StartDateTime < EndDateTime)
						{
							bool skip = false;
							// Exclusions are matched on the unclipped template start, not on the
							// clipped StartDateTime.
							DateTime dt = new DateTime(oDateTime.Year, oDateTime.Month, oDateTime.Day, (int)Math.Floor((double)cListCalendarTemplateDaySlot.StartTime / 60), cListCalendarTemplateDaySlot.StartTime % 60, 0);
							if (lstRelCalendarTemplateHeadDaySlotExcludes != null)
							{
								foreach (RelCalendarTemplateHeadDaySlotExclude cRelCalendarTemplateHeadDaySlotExclude in lstRelCalendarTemplateHeadDaySlotExcludes)
								{
									if (dt.ToShortDateString() == cRelCalendarTemplateHeadDaySlotExclude.Date.ToShortDateString() && cRelCalendarTemplateHeadDaySlotExclude.StartTime == cListCalendarTemplateDaySlot.StartTime && cRelCalendarTemplateHeadDaySlotExclude.AppointmentTypeUid == cListCalendarTemplateDaySlot.AppointmentTypeUid)
									{
										skip = true;
										break;
									}
								}
							}
							if (!skip)
							{
								aAFTS.Add(new AppointmentFreeTimeSlot(CalendarUid, cListCalendarTemplateDaySlot.AppointmentTypeUid, StartDateTime, EndDateTime));
							}
						}
					}
					#endregion
				}
			}
			return aAFTS;
		}
		/// <summary>
		/// Sorts the remaining periods by start and writes one Calendar element per period. Each
		/// element carries name, type, date and time attributes and an AppointmentTimes child that
		/// lists the bookable steps.
		/// </summary>
		public virtual string AppointmentFreeTimeSlotToXML()
		{
			ListCalendarFactory listCalendarFactory = new ListCalendarFactory(objectContext);
			ListAppointmentTypeFactory listAppointmentTypeFactory = new ListAppointmentTypeFactory(objectContext);

			_resultsArrayList.Sort(new AppointmentFreeTimeSlotStartDateSort());

			XmlDocument xmlResponseDoc = new XmlDocument();

			// The skeleton holds an empty Calendars element that every result is appended to.
			xmlResponseDoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><Response> <Calendars> </Calendars></Response>");

			XmlNode Calendars = xmlResponseDoc.SelectSingleNode("//Calendars");

			foreach (AppointmentFreeTimeSlot cAFTS in _resultsArrayList)
			{
				TimeSpan ts = cAFTS.EndDateTime.Subtract(cAFTS.StartDateTime);
				// Periods trimmed down to nothing by the subtraction passes produce no output.
				if (0.0 == ts.TotalMinutes)
				{
					continue;
				}
				ListCalendar cLC = listCalendarFactory.FindObject(cAFTS.CalendarUid);
				ListAppointmentType cLATL = null;
				string appointmentType;
				// An empty appointment type uid marks untyped free time seeded from calendar open
				// hours.
				if (cAFTS.AppointmentTypeUid == Guid.Empty)
				{
					cLATL = null;
					appointmentType = "(free time)";
				}
				else
				{
					cLATL = listAppointmentTypeFactory.FindObject(cAFTS.AppointmentTypeUid);
					appointmentType = cLATL.Name;
				}
				DateTime lastDateTime = cAFTS.StartDateTime;
				// The step length is the appointment type's Duration, or the calendar's
				// DisplayInterval for free time.
				double Duration = Convert.ToDouble(cLATL != null ? cLATL.Duration : cLC.DisplayInterval);
				DateTime endDateTime = lastDateTime.AddMinutes(Duration);

				XmlNode newCalendarNode = xmlResponseDoc.CreateElement("Calendar");

				XmlAttribute newCalendarNameAttribute = xmlResponseDoc.CreateAttribute("CalendarName");
				newCalendarNameAttribute.Value = cLC.Name;
				newCalendarNode.Attributes.SetNamedItem(newCalendarNameAttribute);

				XmlAttribute newAppointmentTypeNameAttribute = xmlResponseDoc.CreateAttribute("AppointmentTypeName");
				newAppointmentTypeNameAttribute.Value = appointmentType;
				newCalendarNode.Attributes.SetNamedItem(newAppointmentTypeNameAttribute);

				XmlAttribute newAppointmentDateAttribute = xmlResponseDoc.CreateAttribute("AppointmentDate");
				newAppointmentDateAttribute.Value = cAFTS.StartDateTime.ToString(DateOnlyFormat);
				newCalendarNode.Attributes.SetNamedItem(newAppointmentDateAttribute);

				XmlAttribute newBeginTimeAttribute = xmlResponseDoc.CreateAttribute("BeginTime");
				newBeginTimeAttribute.Value = cAFTS.StartDateTime.ToString(TimeOnlyFormat);
				newCalendarNode.Attributes.SetNamedItem(newBeginTimeAttribute);

				XmlAttribute newHyperLinkAttribute = xmlResponseDoc.CreateAttribute("HyperLink");
				// "1" when the period is exactly one step long; for example, 09:00–09:30 with a
				// 30-minute step gives "1", while 09:00–10:00 gives "0".
				newHyperLinkAttribute.Value = endDateTime == cAFTS.EndDateTime ? "1" : "0";
				newCalendarNode.Attributes.SetNamedItem(newHyperLinkAttribute);

				XmlAttribute newEndTimeAttribute = xmlResponseDoc.CreateAttribute("EndTime");
				newEndTimeAttribute.Value = cAFTS.EndDateTime.ToString(TimeOnlyFormat);
				newCalendarNode.Attributes.SetNamedItem(newEndTimeAttribute);

				XmlAttribute newCalendarUidAttribute = xmlResponseDoc.CreateAttribute("CalendarUid");
				newCalendarUidAttribute.Value = cAFTS.CalendarUid.ToString();
				newCalendarNode.Attributes.SetNamedItem(newCalendarUidAttribute);

				XmlAttribute newAppointmentTypeUidAttribute = xmlResponseDoc.CreateAttribute("AppointmentTypeUid");
				newAppointmentTypeUidAttribute.Value = cAFTS.AppointmentTypeUid.ToString();
				newCalendarNode.Attributes.SetNamedItem(newAppointmentTypeUidAttribute);

				Calendars.AppendChild(newCalendarNode);

				XmlNode newAppointmentTimesNode = xmlResponseDoc.CreateElement("AppointmentTimes");

				// Emits one bookable time per step from the period start, while the step ends
				// within the period. For example, 09:00–10:00 in 40-minute steps gives only
				// 09:00–09:40.
				while (endDateTime <= cAFTS.EndDateTime)
				{
					XmlNode newAppointmentTimeNode = xmlResponseDoc.CreateElement("AppointmentTime");

					newBeginTimeAttribute = xmlResponseDoc.CreateAttribute("BeginTime");
					newBeginTimeAttribute.Value = lastDateTime.ToString(TimeOnlyFormat);
					newAppointmentTimeNode.Attributes.SetNamedItem(newBeginTimeAttribute);

					newHyperLinkAttribute = xmlResponseDoc.CreateAttribute("HyperLink");
					newHyperLinkAttribute.Value = "1";
					newAppointmentTimeNode.Attributes.SetNamedItem(newHyperLinkAttribute);

					newEndTimeAttribute = xmlResponseDoc.CreateAttribute("EndTime");
					newEndTimeAttribute.Value = endDateTime.ToString(TimeOnlyFormat);
					newAppointmentTimeNode.Attributes.SetNamedItem(newEndTimeAttribute);

					newAppointmentTimesNode.AppendChild(newAppointmentTimeNode);

					lastDateTime = endDateTime;
					endDateTime = lastDateTime.AddMinutes(Duration);
				}

				// The AppointmentTimes child is attached even when no step fits in the period.
				newCalendarNode.AppendChild(newAppointmentTimesNode);
			}
			return xmlResponseDoc.OuterXml;
		}
		public virtual ObjectContext objectContext
		{
			get { return m_ObjectContext; }
		}
		public virtual IEntityObjectList<ListCalendar> CalendarList
		{
			get { return m_olcl; }
		}
		public virtual DateTime SearchStartDateTime
		{
			get { return m_dtSearchStartDateTime; }
		}
		public virtual DateTime SearchEndDateTime
		{
			get { return m_dtSearchEndDateTime; }
		}
		public virtual IEntityObjectList<ListAppointmentType> AppointmentTypeList
		{
			get { return m_olatl; }
		}
		/// <summary>
		/// A new factory is created on every access.
		/// </summary>
		public virtual ListCalendarFactory CalendarFactory
		{
			get { return new ListCalendarFactory(m_ObjectContext); }
		}
		/// <summary>
		/// A new factory is created on every access.
		/// </summary>
		public virtual ListAppointmentTypeFactory AppointmentTypeFactory
		{
			get { return new ListAppointmentTypeFactory(m_ObjectContext); }
		}
		public virtual bool SearchFreeTime
		{
			get { return m_bSearchFreeTime; }
		}
		/// <summary>
		/// Time text NextDate appends to a short date before parsing it back.
		/// </summary>
		public virtual string Midnight
		{
			get { return "12:00:00 AM"; }
		}
		public virtual ViewCalendarAppointmentsFactory CalendarAppointmentsFactory
		{
			get { return m_ViewCalendarAppointmentsFactory; }
		}
		public virtual Guid[] CalendarUids
		{
			get { return m_CalendarUids; }
		}
		public virtual bool SearchAllCalendar
		{
			get { return m_bSearchAllCalendar; }
		}
		public virtual ArrayList ResultsList
		{
			get { return _resultsArrayList; }
		}
		/// <summary>
		/// A 12-hour clock with an AM/PM designator, as used for the BeginTime and EndTime
		/// attributes.
		/// </summary>
		public virtual string TimeOnlyFormat
		{
			get { return "hh:mm tt"; }
		}
		/// <summary>
		/// Abbreviated weekday followed by month/day/year, used for AppointmentDate.
		/// </summary>
		public virtual string DateOnlyFormat
		{
			get { return "ddd MM/dd/yyyy"; }
		}
		//Private Methods
		private void InitListCalendarList(Guid[] CalendarUids, Guid[] serviceSiteUids)
		{
			// Selects all active calendars, or only the given uids, and narrows either set to the
			// given default service sites when any are passed. m_olcl must be set before
			// PreLoadData, because CalendarUidsToString reads CalendarList.
			DynamicQualifier dq = new DynamicQualifier();
			if (SearchAllCalendar)
			{
				dq.AppendCondition("Inactive", false);
			}
			else
			{
				dq.AppendInCondition("CalendarUid", CalendarUids);
			}
			if (serviceSiteUids != null && serviceSiteUids.Length != 0)
			{
				dq.AppendInCondition("DefaultServiceSiteUid", serviceSiteUids);
			}
			FetchSpecification fs = new FetchSpecification(CalendarFactory.EntityMap, dq.Qualifer);
			this.m_olcl = CalendarFactory.Find(fs);
			PreLoadData();
		}
		private void InitAppointmentTypeList(Guid[] AppointmentTypeUids)
		{
			// Free-time searches load every active appointment type; otherwise only the given uids
			// are loaded.
			DynamicQualifier dq = new DynamicQualifier();
			if (SearchFreeTime)
			{
				dq.AppendCondition("Inactive", false);
			}
			else
			{
				dq.AppendInCondition("AppointmentTypeUid", AppointmentTypeUids);
			}
			FetchSpecification fs = new FetchSpecification(AppointmentTypeFactory.EntityMap, dq.Qualifer);
			this.m_olatl = AppointmentTypeFactory.Find(fs);
		}
		private ArrayList InitResultsArrayList(ListCalendar calendar)
		{
			ArrayList aAFTS = new ArrayList();
			// The first day starts at the calendar's next display-interval time after the search
			// start; later days start at midnight through NextDate.
			for (DateTime currentDateTime = calendar.CalendarUtilities.GetNextDisplayIntervalTime(SearchStartDateTime), limit = SearchEndDateTime; currentDateTime <= limit; currentDateTime = NextDate(currentDateTime))
			{
				if (calendar.CalendarUtilities.IsOpen(currentDateTime))
				{
					DateTime StartDateTime = calendar.CalendarUtilities.StartDateTime(currentDateTime);
					DateTime EndDateTime = calendar.CalendarUtilities.EndDateTime(currentDateTime);
					// The day's open hours are clipped to the loop time on the first day and to
					// the search end on the last.
					if (StartDateTime < currentDateTime)
					{
						StartDateTime = currentDateTime;
					}
					if (EndDateTime > limit)
					{
						EndDateTime = limit;
					}
					if (StartDateTime < EndDateTime)
					{
						// Untyped slot; AppointmentFreeTimeSlotToXML treats it as free time
						// stepped by the calendar's display interval.
						aAFTS.Add(new AppointmentFreeTimeSlot(calendar.CalendarUid, StartDateTime, EndDateTime));
					}
				}
			}
			return aAFTS;
		}
		private void InitResultsArrayList()
		{
			// Free-time mode seeds open hours per calendar. Otherwise it seeds typed template
			// slots for each calendar and each day that has a template.
			if (this.SearchFreeTime)
			{
				foreach (ListCalendar cCalendar in CalendarList)
				{
					_resultsArrayList.AddRange(InitResultsArrayList(cCalendar));
				}
			}
			else
			{
				foreach (ListCalendar cCalendar in CalendarList)
				{
					for (DateTime currentDateTime = SearchStartDateTime, limit = SearchEndDateTime; currentDateTime <= limit; currentDateTime = NextDate(currentDateTime))
					{
						ListCalendarTemplateDay cListCalendarTemplateDay = cCalendar.CalendarUtilities.GetCalendarTemplateDay(currentDateTime);
						if (cListCalendarTemplateDay != null)
						{
							_resultsArrayList.AddRange(InitResultsArrayList(cCalendar.CalendarUid, cListCalendarTemplateDay, AppointmentTypeList, currentDateTime));
						}
					}
				}
			}
		}
		/// <summary>
		/// Appends six date values to _fetchObjects and numbers their placeholders from the current
		/// count, so they follow any calendar uids. With two uids, for example, the placeholders
		/// run {2} to {7}. The clause matches appointments that start inside the range, end inside
		/// it, or span it.
		/// </summary>
		private string CreateDateFetchClause(DateTime SearchStartDateTime, DateTime SearchEndDateTime)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("((StartDateTime > {");
			sb.Append(_fetchObjects.Count);
			_fetchObjects.Add(SearchStartDateTime);
			sb.Append("} AND StartDateTime < {");
			sb.Append(_fetchObjects.Count);
			_fetchObjects.Add(SearchEndDateTime);
			sb.Append("}) OR (EndDateTime > {");
			sb.Append(_fetchObjects.Count);
			_fetchObjects.Add(SearchStartDateTime);
			sb.Append("} AND EndDateTime < {");
			sb.Append(_fetchObjects.Count);
			_fetchObjects.Add(SearchEndDateTime);
			sb.Append("}) OR (StartDateTime < {");
			sb.Append(_fetchObjects.Count);
			_fetchObjects.Add(SearchStartDateTime);
			sb.Append("} AND EndDateTime > {");
			sb.Append(_fetchObjects.Count);
			_fetchObjects.Add(SearchEndDateTime);
			sb.Append("}))");
			return sb.ToString();
		}
		private void PreLoadData()
		{
			// Runs a named fetch with name/value pairs: the quoted, comma-separated calendar uids
			// and the range dates as short-date strings.
			objectContext.FetchEntityList("LoadRelCalendarCalendarTemplateHead", new object[] { "@p_vcCalendarUids", CalendarUidsToString(), "@p_dtDateStart", SearchStartDateTime.ToShortDateString(), "@p_dtDateEnd", SearchEndDateTime.ToShortDateString() });
		}
		/// <summary>
		/// Builds text such as 'uid1','uid2'. In all-calendars mode it queries every active
		/// calendar again instead of using CalendarList.
		/// </summary>
		private string CalendarUidsToString()
		{
			StringBuilder sb = new StringBuilder();
			IEntityObjectList<ListCalendar> clcs;
			if (SearchAllCalendar)
			{
				ListCalendarFactory cf = new ListCalendarFactory(objectContext);
				clcs = cf.Find("Inactive = {0}", false);
			}
			else
			{
				clcs = this.CalendarList;
			}
			foreach (ListCalendar clc in clcs)
			{
				if (sb.Length > 0)
				{
					sb.Append(",");
				}
				sb.Append("'" + clc.CalendarUid.ToString() + "'");
			}
			return sb.ToString();
		}
		/// <summary>
		/// The getter has a side effect: it resets _fetchObjects and refills it in step with the
		/// placeholders. For example, uids A and B give "(CalendarUid = {0} OR CalendarUid = {1})
		/// AND " followed by the date clause. With all calendars, or an empty uid array, only the
		/// date clause remains.
		/// </summary>
		private string FetchClause
		{
			get
			{
				this._fetchObjects = new ArrayList();

				StringBuilder sb = new StringBuilder();
				if (!SearchAllCalendar)
				{
					int limit = CalendarUids.Length;
					if (limit > 0)
					{
						sb.Append("(");
						for (int i = 0; i < limit; i++)
						{
							if (i > 0)
							{
								sb.Append(" OR ");
							}
							sb.Append("CalendarUid = {");
							sb.Append(_fetchObjects.Count);
							sb.Append("}");
							_fetchObjects.Add(CalendarUids[i]);
						}
						sb.Append(")");
					}
				}
				if (sb.Length > 0)
				{
					sb.Append(" AND ");
				}
				sb.Append(CreateDateFetchClause(SearchStartDateTime, SearchEndDateTime));
				return sb.ToString();
			}
		}
		/// <summary>
		/// A copy of the current parameters; it matches the clause only after the FetchClause
		/// getter has run.
		/// </summary>
		public object[] FetchObjects
		{
			get { return _fetchObjects.ToArray(); }
		}
	}
	/// <summary>
	/// Holds a start and end time fixed at construction.
	/// </summary>
	public class CalendarDate
	{
		private DateTime m_dtStartDateTime;
		private DateTime m_dtEndDateTime;
		public CalendarDate(DateTime dtStartDateTime, DateTime dtEndDateTime)
		{
			m_dtStartDateTime = dtStartDateTime;
			m_dtEndDateTime = dtEndDateTime;
		}
		public DateTime StartDateTime
		{
			get { return m_dtStartDateTime; }
		}
		public DateTime EndDateTime
		{
			get { return m_dtEndDateTime; }
		}
	}
	/// <summary>
	/// Compares two boxed DateTime values chronologically; the casts throw when an argument is not
	/// a DateTime.
	/// </summary>
	public class DateTimeCompare : IComparer
	{
		public DateTimeCompare()
		{ }
		public int Compare(object x, object y)
		{
			DateTime d1 = (DateTime)x;
			DateTime d2 = (DateTime)y;
			return (d1.CompareTo(d2));
		}
	}
}
