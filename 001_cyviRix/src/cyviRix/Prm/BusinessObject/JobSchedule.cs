/*
 * Maps a scheduled job row. Column properties go through GetValue and SetValue, and related list
 * rows are resolved from Guid columns with GetRelatedObject. Child history and filter rows come
 * from GetRelatedObjects matched on JobScheduleUid. The repeat interval is stored as one minute
 * count. To edit it, call ParseRepeatInterval to fill the unmapped RepeatDays, RepeatHours and
 * RepeatMinutes, change those fields, then call SetRepeatInterval. Changes to the three fields
 * never reach the column until that last call. Report parameters are stored as XML text in
 * MethodParams.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.IO;
using System.Xml.Serialization;
using AppService.Core.Models.FindControl;

namespace cyviRix.Prm.BusinessObject
{
    public class JobSchedule : EntityObject
    {
        public string ActionAQN { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Job, JobPreferred and JobRestart all resolve to ListJob rows, each through its own key
        /// column.
        /// </summary>
        public ListJob Job { get { return GetRelatedObject<ListJob>("JobUid"); } set { SetRelatedObject("JobUid", value); } }
        /// <summary>
        /// Lists the JobHistory rows whose JobScheduleUid equals this schedule's.
        /// </summary>
        public IEntityObjectList<JobHistory> JobHistoryJobSchedule { get { return GetRelatedObjects<JobHistory>("JobScheduleUid"); } }
        public ListJob JobPreferred { get { return GetRelatedObject<ListJob>("JobPreferredUid"); } set { SetRelatedObject("JobPreferredUid", value); } }
        public ListJob JobRestart { get { return GetRelatedObject<ListJob>("JobRestartUid"); } set { SetRelatedObject("JobRestartUid", value); } }
        public ListJobScheduleTimeBase JobScheduleTimeBase { get { return GetRelatedObject<ListJobScheduleTimeBase>("JobScheduleTimeBaseUid"); } set { SetRelatedObject("JobScheduleTimeBaseUid", value); } }
        public ListJobScheduleTimeBase JobScheduleTimeBasePreferred { get { return GetRelatedObject<ListJobScheduleTimeBase>("JobScheduleTimeBasePreferredUid"); } set { SetRelatedObject("JobScheduleTimeBasePreferredUid", value); } }
        public Guid JobScheduleUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListJobServer JobServer { get { return GetRelatedObject<ListJobServer>("JobServerUid"); } set { SetRelatedObject("JobServerUid", value); } }
        public Guid JobUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastErrorDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads and writes the same LastErrorDate column as the property above, but as a nullable
        /// value. The column name is passed explicitly because the property name differs from it.
        /// </summary>
        public DateTime? LastErrorDateNull { get { return GetValue<DateTime?>("LastErrorDate"); } set { SetValue(value, "LastErrorDate"); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public IEntityObjectList<ListFilter> ListFilterJobSchedule { get { return GetRelatedObjects<ListFilter>("JobScheduleUid"); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime? NextRunDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        /// <summary>Minutes between runs, packed from the repeat fields (null: the schedule runs once).</summary>
        public int? RepeatInterval { get { return GetValue<int?>(); } set { SetValue(value); } }
        public bool RunImmediately { get { return GetValue<bool>(); } set { SetValue(value); } }

        /// <summary>
        /// Holds text; SetMethodParamsForScheduledReport fills it with serialized XML.
        /// </summary>
        public string MethodParams { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>The repeat interval unpacked for editing (no columns): <see cref="ParseRepeatInterval"/> fills them, <see cref="SetRepeatInterval"/> packs them.</summary>
        public int RepeatDays { get; set; }
        public int RepeatHours { get; set; }
        public int RepeatMinutes { get; set; }

        /// <summary>Unpacks <see cref="RepeatInterval"/> into days, hours and minutes.</summary>
        public void ParseRepeatInterval()
        {
            // A null interval is treated as zero, so all three fields come out as 0 for a run-once
            // schedule.
            int minutes = RepeatInterval ?? 0;
            // 1440 minutes per day. For example, 1505 minutes gives 1505 / 1440 = 1 day.
            RepeatDays = minutes / (24 * 60);
            // % and / bind left to right, so this is (minutes % 1440) / 60. For 1505 that is 65 /
            // 60 = 1 hour.
            RepeatHours = minutes % (24 * 60) / 60;
            // Because 1440 is a multiple of 60, minutes % 60 equals the remainder within the hour.
            // For 1505 that is 5.
            RepeatMinutes = minutes % 60;
        }

        /// <summary>Packs days, hours and minutes into <see cref="RepeatInterval"/> (null when they come to nothing).</summary>
        public void SetRepeatInterval()
        {
            // The fields are not range-checked. For example, 1 day, 1 hour and 5 minutes packs to
            // (24 + 1) * 60 + 5 = 1505. An hours value of 30 is accepted and parses back as 1 day
            // and 6 hours.
            int minutes = (RepeatDays * 24 + RepeatHours) * 60 + RepeatMinutes;
            // A zero or negative total stores null. A later ParseRepeatInterval then yields zeros,
            // not the negative values.
            RepeatInterval = minutes > 0 ? minutes : (int?)null;
        }

        /// <summary>Stores the report parameters of a scheduled report (as XML) in MethodParams.</summary>
        public void SetMethodParamsForScheduledReport(ScheduledReportMethodParamsObject methodParams)
        {
            // The text is read inside the using block, before the writer is disposed.
            using (StringWriter writer = new StringWriter())
            {
                // A new serializer is built on each call. Because the target is a StringWriter,
                // the XML declaration names UTF-16 encoding.
                new XmlSerializer(typeof(ScheduledReportMethodParamsObject)).Serialize(writer, methodParams);
                MethodParams = writer.ToString();
            }
        }
    }

    public class JobScheduleFactory : ObjectFactory<JobSchedule>
    {
        public JobScheduleFactory(ObjectContext context) : base(context) { }
    }
}
