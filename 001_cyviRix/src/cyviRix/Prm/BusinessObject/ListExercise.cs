/*
 * Exercise list entry with a Guid key and a Name, plus the factory that creates it in an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListExercise : EntityObject
    {
        public Guid ExerciseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListExerciseFactory : ObjectFactory<ListExercise>
    {
        public ListExerciseFactory(ObjectContext context) : base(context) { }
    }
}
