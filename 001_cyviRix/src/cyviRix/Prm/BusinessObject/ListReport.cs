/*
 * Represents a report row that carries its definition text, its folder, its RDL rows and some
 * user-defined settings. SetReportDefinition copies the definition text of one ListReportRdl row
 * into Rdl. ReportQueryInfos derives query information from whatever Rdl holds at the moment it is
 * read. The folder and RDL links are looked up by key names through the entity base, and the
 * factory builds reports inside an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListReport : EntityObject, cyviRix.Framework.Interfaces.IReportDefinitionProvider
    {
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsExcel { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Collects every ListReportRdl whose ReportUid matches; ListReportRdl declares that
        /// ReportUid property.
        /// </summary>
        public IEntityObjectList<ListReportRdl> ListReportRdlReport { get { return GetRelatedObjects<ListReportRdl>("ReportUid"); } }
        public int Modifier { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Rdl { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListReportFolder ReportFolder { get { return GetRelatedObject<ListReportFolder>("ReportFolderUid"); } set { SetRelatedObject("ReportFolderUid", value); } }
        public Guid ReportFolderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ReportParameters { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListReportRdl ReportRdl { get { return GetRelatedObject<ListReportRdl>("ReportRdlUid"); } set { SetRelatedObject("ReportRdlUid", value); } }
        public int ReportRdlIndex { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid ReportUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UIConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int UserDefined { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid UserDefinedControlGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Recomputed from Rdl on every read, with no cache in this class, so enumerating it twice
        /// calls FromRdl twice and picks up any change made to Rdl in between.
        /// </summary>
        public System.Collections.Generic.IEnumerable<cyviRix.Framework.Interfaces.ReportQueryInfo> ReportQueryInfos { get { return cyviRix.Framework.Interfaces.ReportQueryInfo.FromRdl(Rdl); } }

        /// <summary>Points the report at the definition (RDL) of the given report RDL row.</summary>
        public void SetReportDefinition(Guid reportRdlUid)
        {
            // A new factory built on this entity's own Context does the lookup, so it searches the
            // same object context as the report.
            ListReportRdl rdl = new ListReportRdlFactory(Context).FindObject(reportRdlUid);
            // When no row matches, Rdl is set to null rather than left unchanged. Only the text is
            // copied, so this call does not change ReportRdl or ReportRdlIndex.
            Rdl = rdl == null ? null : rdl.ReportDefinition;
        }
    }

    public class ListReportFactory : ObjectFactory<ListReport>
    {
        public ListReportFactory(ObjectContext context) : base(context) { }
    }
}
