/*
 * Holds one report definition row: its definition text, format, flags and sort order, plus the
 * ReportUid of the report it belongs to. ListReport gathers these rows by ReportUid and copies
 * ReportDefinition into its own Rdl when SetReportDefinition runs.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListReportRdl : EntityObject
    {
        public bool ExcelReport { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IncludePracticeNameParameter { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsUserDefined { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ListReport.SetReportDefinition copies this string, so later edits here do not reach a
        /// report that already holds a copy until that method runs again.
        /// </summary>
        public string ReportDefinition { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ReportFormat { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ReportRdlUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ReportUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int SortOrder { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class ListReportRdlFactory : ObjectFactory<ListReportRdl>
    {
        public ListReportRdlFactory(ObjectContext context) : base(context) { }
    }
}
