/*
 * Holds one parsed medication: text fields start as empty strings, each date string keeps its raw
 * text and passes it to CDUtil.SetDateIfValid to set the matching DateTime, and the coded
 * medication is created on first read.
 */
using System;

namespace FrameworkBO.Util.ChartDocParsing
{
    /// <summary>
    /// A medication read from a chart document; items without a Description are dropped by the parser.
    /// </summary>
    public class ChartDocument_Medication
    {
        private string _startDateString = "";
        private string _endDateString = "";
        private DateTime? _startDate;
        private DateTime? _endDate;
        private CodedValue _medication;

        public string Description { get; set; } = "";
        public string Instructions { get; set; } = "";
        public DateTime? StartDate { get { return _startDate; } set { _startDate = value; } }
        public DateTime? EndDate { get { return _endDate; } set { _endDate = value; } }
        /// <summary>
        /// The text is always stored; what happens to StartDate is left to SetDateIfValid through
        /// the ref argument. Setting StartDate directly leaves StartDateString unchanged.
        /// </summary>
        public string StartDateString { get { return _startDateString; } set { _startDateString = value; CDUtil.SetDateIfValid(value, ref _startDate); } }
        public string EndDateString { get { return _endDateString; } set { _endDateString = value; CDUtil.SetDateIfValid(value, ref _endDate); } }
        /// <summary>
        /// Never returns null: a null backing field, even after assigning null, becomes a new
        /// CodedValue on the next read.
        /// </summary>
        public CodedValue Medication { get { return _medication ?? (_medication = new CodedValue()); } set { _medication = value; } }
    }
}
