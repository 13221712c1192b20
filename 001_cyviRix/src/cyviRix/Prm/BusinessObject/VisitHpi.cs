/*
 * Holds one HPI row of a visit as an EntityObject whose properties all read and write through
 * GetValue and SetValue, so the base class keeps every value. The row links to its visit by
 * VisitUid and to a category by HpiCategoryUid, which HpiCategory resolves to a ListHpiCategory.
 * IsDelete and IsAddendum are plain flags on the row, and nothing in this class acts on them.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitHpi : EntityObject
    {
        public string AddendumNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CCSymptomName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid CCSymptomUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CCSystemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Denies { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>The sort-key column's name, as the code sorts by it; the column itself is DisplaySortKey.</summary>
        public const string DisplaySort = "DisplaySort";
        /// <summary>
        /// Reads and writes under the DisplaySort constant rather than under its own name, so the
        /// property name and that name are not interchangeable.
        /// </summary>
        public string DisplaySortKey { get { return GetValue<string>(DisplaySort); } set { SetValue(value, DisplaySort); } }
        public string HpiCategoryName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid HpiCategoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string HpiName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsAddendum { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "VisitHpi";
        /// <summary>
        /// HpiCategory and HpiCategoryUid share the key name HpiCategoryUid. The getter looks the
        /// related ListHpiCategory up by that key, and the setter hands the object to
        /// SetRelatedObject under the same name.
        /// </summary>
        public ListHpiCategory HpiCategory { get { return GetRelatedObject<ListHpiCategory>("HpiCategoryUid"); } set { SetRelatedObject("HpiCategoryUid", value); } }
    }
}
