/*
 * Links a patient to a user or a user group through three Guid columns plus its key. Nothing here
 * requires that exactly one of UserUid and UserGroupUid be set. The factory only passes its
 * ObjectContext to ObjectFactory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientDefaultVisitAccess : EntityObject
    {
        public Guid PatientDefaultVisitAccessUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PatientDefaultVisitAccessFactory : ObjectFactory<PatientDefaultVisitAccess>
    {
        public PatientDefaultVisitAccessFactory(ObjectContext context) : base(context) { }
    }
}
