/*
 * Exposes a report definition view row: its name, flags for context, inactive and user-defined
 * reports, the report's Uid and the folder it sits in.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewReportDefinition : EntityObject
    {
        public bool ContextReport { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsUserDefined { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ReportFolder and ReportFolderUid both work on the ReportFolderUid key, one as the
        /// related ListReportFolder object and the other as the raw Guid.
        /// </summary>
        public ListReportFolder ReportFolder { get { return GetRelatedObject<ListReportFolder>("ReportFolderUid"); } set { SetRelatedObject("ReportFolderUid", value); } }
        public Guid ReportFolderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ReportUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
