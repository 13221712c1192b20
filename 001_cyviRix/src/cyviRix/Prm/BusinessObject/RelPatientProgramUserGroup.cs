/*
 * Links a patient program to a user group. Only UserGroupUid is exposed.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientProgramUserGroup : EntityObject
    {
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
