using System;

namespace FrameworkBO.Util.ChartDocParsing
{
    /// <summary>
    /// A problem read from a chart document. The mapping supplies the date texts; setting one also sets its date
    /// through CDUtil.SetDateIfValid. Problem and Status are never null.
    /// </summary>
    public class ChartDocument_Problem
    {
        private string _startDateString = "";
        private string _endDateString = "";
        private DateTime? _startDate;
        private DateTime? _endDate;
        private CodedValue _problem;
        private CodedValue _status;

        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public DateTime? StartDate { get { return _startDate; } set { _startDate = value; } }
        public DateTime? EndDate { get { return _endDate; } set { _endDate = value; } }
        public string StartDateString { get { return _startDateString; } set { _startDateString = value; CDUtil.SetDateIfValid(value, ref _startDate); } }
        public string EndDateString { get { return _endDateString; } set { _endDateString = value; CDUtil.SetDateIfValid(value, ref _endDate); } }
        public CodedValue Problem { get { return _problem ?? (_problem = new CodedValue()); } set { _problem = value; } }
        public CodedValue Status { get { return _status ?? (_status = new CodedValue()); } set { _status = value; } }
    }
}
