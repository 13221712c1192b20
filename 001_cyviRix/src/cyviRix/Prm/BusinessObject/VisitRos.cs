/*
 * Holds one ROS row of a visit, a symptom under a system, with its deny flag, notes, and addendum
 * and deletion flags, stored through the EntityObject base. The nested Comparer sorts such rows
 * and reads only RosSystemSystemDisplayOrder, RosSystemName, RosSystemUid and RosSymptomName, so
 * those values must be filled before sorting.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitRos : EntityObject
    {
        public string AddendumNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool DenyFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsAddendum { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RosSymptomName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RosSystemName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int RosSystemSystemDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid RosSystemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "VisitRos";

        /// <summary>
        /// Orders a visit's review-of-systems rows as the provider's ROS order asks (0: by the systems' display order,
        /// else by system name), keeping each system's rows together, its symptoms by name.
        /// </summary>
        public class Comparer : System.Collections.IComparer
        {
            private readonly int rosOrder;

            public Comparer(int rosOrder)
            {
                this.rosOrder = rosOrder;
            }

            public int Compare(object x, object y)
            {
                // An argument that is not a VisitRos throws InvalidCastException, and a null
                // argument throws NullReferenceException on the first property read.
                var a = (VisitRos)x;
                var b = (VisitRos)y;
                // Any rosOrder other than 0 sorts by name, using ordinal comparison that ignores
                // case; string.Compare places a null name before any other.
                int result = rosOrder == 0
                    ? a.RosSystemSystemDisplayOrder.CompareTo(b.RosSystemSystemDisplayOrder)
                    : string.Compare(a.RosSystemName, b.RosSystemName, StringComparison.OrdinalIgnoreCase);
                // Breaking ties by RosSystemUid keeps two systems with the same order or name from
                // interleaving their symptoms.
                if (result == 0)
                    result = a.RosSystemUid.CompareTo(b.RosSystemUid);
                // Example with rosOrder 0, one system at order 2 holding Cough and Ache, and one
                // at order 1 holding Fever: the result is Fever, Ache, Cough.
                return result != 0 ? result : string.Compare(a.RosSymptomName, b.RosSymptomName, StringComparison.OrdinalIgnoreCase);
            }
        }
    }

    public class VisitRosFactory : ObjectFactory<VisitRos>
    {
        public VisitRosFactory(ObjectContext context) : base(context) { }
    }
}
