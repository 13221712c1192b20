/*
 * Holds a visit's plan (return interval, PrnText, SymptomText and an exercise style id), stored
 * through the EntityObject base. It reaches its visit through VisitUid and exposes that visit's
 * exercise and diet lists without keeping its own copies.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitPlan : EntityObject
    {
        public const string CurrentEntityName = "VisitPlan";
        public Guid VisitPlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int ReturnNum { get { return GetValue<int>(); } set { SetValue(value); } }
        public int ReturnUnitID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string PrnText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SymptomText { get { return GetValue<string>(); } set { SetValue(value); } }
        public int ExcerciseStyleID { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Visit is resolved by VisitUid, and both list properties below depend on it.
        /// </summary>
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        /// <summary>The exercise and diet recommendations of the plan's visit.</summary>
        public IEntityObjectList<VisitExercise> VisitExerciseVisit { get { return Visit?.VisitExerciseVisit; } }
        /// <summary>
        /// Like VisitExerciseVisit, this returns null rather than an empty list when no Visit is
        /// related, because of the ?. operator, so callers must check before enumerating.
        /// </summary>
        public IEntityObjectList<VisitDiet> VisitDietVisit { get { return Visit?.VisitDietVisit; } }
    }
}
