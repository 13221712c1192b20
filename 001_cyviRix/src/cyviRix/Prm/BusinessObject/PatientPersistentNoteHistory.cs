/*
 * A concrete form of PatientPersistentNoteHistoryBase with no additions, so ObjectFactory can be
 * bound to a non-abstract type.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientPersistentNoteHistory : PatientPersistentNoteHistoryBase { }

    public class PatientPersistentNoteHistoryFactory : ObjectFactory<PatientPersistentNoteHistory>
    {
        public PatientPersistentNoteHistoryFactory(ObjectContext context) : base(context) { }
    }
}
