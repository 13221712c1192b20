/*
 * Describes a user group with a name, notes, an external id, an inactive flag and a user-defined
 * marker. It carries two Guid properties, ListUserGroupUid and UserGroupUid, which are separate
 * values here. A factory builds groups in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListUserGroup : EntityObject
    {
        public Guid ListUserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A short, matching ListUserDefinedData and ListUIConfiguration but not the int on
        /// ListReport.
        /// </summary>
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListUserGroupFactory : ObjectFactory<ListUserGroup>
    {
        public ListUserGroupFactory(ObjectContext context) : base(context) { }
    }
}
