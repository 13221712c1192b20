/*
 * Abstract base for a visit's PE rows. Each row holds its symptom, system, parent system and
 * description by both Uid and name, along with notes, a normal flag, whether each level is
 * bilateral and which side was recorded. Values live in the EntityObject base through GetValue and
 * SetValue. Because the class is abstract, it is used only through derived types such as VisitPE.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class VisitPEBase : EntityObject
    {
        public string AddendumNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        public BilateralityValues BilateralityValue { get { return GetValue<BilateralityValues>(); } set { SetValue(value); } }
        /// <summary>
        /// BilateralityValueNull passes the name BilateralityValue to GetValue and SetValue. It
        /// works with the same value as an int?, so a row with no side recorded can be read or
        /// cleared as null.
        /// </summary>
        public int? BilateralityValueNull { get { return GetValue<int?>("BilateralityValue"); } set { SetValue(value, "BilateralityValue"); } }
        /// <summary>The sort-key column's name, as the code sorts by it; the column itself is DisplaySortKey.</summary>
        public const string DisplaySort = "DisplaySort";
        public string DisplaySortKey { get { return GetValue<string>(DisplaySort); } set { SetValue(value, DisplaySort); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// The three Is...Bilateral flags are stored apart from BilateralityValue, so setting one
        /// does not change the other.
        /// </summary>
        public bool IsPEParentSystemBilateral { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPESymptomBilateral { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPESystemBilateral { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool NormalFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PEDescriptionName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PEDescriptionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PEParentSystemName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PEParentSystemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PESymptomName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PESymptomUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PESystemName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PESystemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The members are the ints 0 to 8 in declaration order, so Right is 2 and NotSet is 8.
        /// BilateralityValueNull works with these numbers, and renumbering or reordering the
        /// members changes what stored numbers mean.
        /// </summary>
        public enum BilateralityValues { Both = 0, Left = 1, Right = 2, NoOp = 3, NotBilateral = 4, LeftOnly = 5, BothSides = 6, RightOnly = 7, NotSet = 8 }
        public const string CurrentEntityName = "VisitPE";
    }
}
