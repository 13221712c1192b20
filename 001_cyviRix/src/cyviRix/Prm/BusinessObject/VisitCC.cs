/*
 * Holds one CC entry for a visit. Every property reads and writes through GetValue and SetValue,
 * and VisitCCFactory creates instances inside a given ObjectContext. The symptom and the system
 * each appear as a Uid plus a separate name string. The owning Visit is reached through the
 * VisitUid column.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Each Uid and name pair is two separate columns, so setting CCSymptomUid does not change
    /// CCSymptomName; callers keep each pair in step themselves.
    /// </summary>
    public class VisitCC : EntityObject
    {
        public string AddendumNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CCSymptomName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid CCSymptomUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string CCSystemName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid CCSystemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsAddendum { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsCreated { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Preposition { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid RelCCSystemSymptomUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "VisitCC";
        /// <summary>
        /// No VisitUid property is declared here; the relation reads and writes the VisitUid column
        /// directly.
        /// </summary>
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
    }

    public class VisitCCFactory : ObjectFactory<VisitCC>
    {
        /// <summary>
        /// Only forwards the context to ObjectFactory&lt;VisitCC&gt; and adds no behaviour of its
        /// own.
        /// </summary>
        public VisitCCFactory(ObjectContext context) : base(context) { }
    }
}
