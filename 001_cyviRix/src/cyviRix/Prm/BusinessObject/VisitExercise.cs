/*
 * Links one exercise from ListExercise to a visit, with its own Name column and an IsDelete flag;
 * no factory is declared here.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitExercise : EntityObject
    {
        public const string CurrentEntityName = "VisitExercise";
        public Guid VisitExerciseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ExerciseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads and writes through the ExerciseUid column, which is also exposed as the Guid
        /// property above.
        /// </summary>
        public ListExercise Exercise { get { return GetRelatedObject<ListExercise>("ExerciseUid"); } set { SetRelatedObject("ExerciseUid", value); } }
    }
}
