/*
 * Names a report folder by its Guid key; ListReport points to it through ReportFolderUid, and the
 * factory builds folders inside an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListReportFolder : EntityObject
    {
        public Guid ReportFolderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListReportFolderFactory : ObjectFactory<ListReportFolder>
    {
        public ListReportFolderFactory(ObjectContext context) : base(context) { }
    }
}
