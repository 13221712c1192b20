using System;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory
{
    /// <summary>
    /// A time frame as the chart sends it (the ListTimeFrame chosen, the value entered and the date, as text), to be
    /// written into a history row's TimeFrame column.
    /// </summary>
    public class InitTimeFrameProperties
    {
        public Guid TimeFrameId { get; set; }
        public string TimeFrameValue { get; set; }
        public string TimeFrameDate { get; set; }

        /// <summary>
        /// Writes the frame: its uid, value and date (null when the text is no date), and as its answer the time
        /// frame's name after the value ("3 Years ago"), or the date text when no time frame is chosen.
        /// </summary>
        public void ApplyTo(TimeFrame timeFrame, ObjectContext objectContext)
        {
            DateTime date;
            ListTimeFrame listTimeFrame = TimeFrameId == Guid.Empty ? null : new ListTimeFrameFactory(objectContext).FindObject(TimeFrameId);
            timeFrame.TimeFrameUid = TimeFrameId == Guid.Empty ? (Guid?)null : TimeFrameId;
            timeFrame.Value = string.IsNullOrEmpty(TimeFrameValue) ? null : TimeFrameValue;
            timeFrame.FuzzyDate = DateTime.TryParse(TimeFrameDate, out date) ? date : (DateTime?)null;
            if (listTimeFrame == null)
            {
                timeFrame.Answer = string.IsNullOrEmpty(TimeFrameDate) ? null : TimeFrameDate;
            }
            else
            {
                timeFrame.Answer = string.IsNullOrEmpty(TimeFrameValue) ? listTimeFrame.Name : TimeFrameValue + " " + listTimeFrame.Name;
            }
        }
    }
}
