/*
 * Abstract base entity for an email unsubscribe group, holding a name, description, reference id
 * and a Type taken from the nested Types enum.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class EmailUnsubscribeGroupBase : EntityObject
    {
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid EmailUnsubscribeGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ReferenceId { get { return GetValue<string>(); } set { SetValue(value); } }
        public Types Type { get { return GetValue<Types>(); } set { SetValue(value); } }
        /// <summary>
        /// 0 is UndefinedOrNew, so a group whose Type was never set reads as that.
        /// </summary>
        public enum Types { UndefinedOrNew = 0, PatientMarketing = 1, PatientStatements = 2, CountrySponsor = 3, InvestigationCenter = 4, Member = 5 }
    }
}
