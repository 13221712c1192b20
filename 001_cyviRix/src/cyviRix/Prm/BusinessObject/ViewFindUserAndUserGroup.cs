/*
 * Holds one row that can stand for either a user or a user group. UserGroupType tells which kind a
 * row is. The factory creates rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindUserAndUserGroup : EntityObject
    {
        /// <summary>
        /// ForeignKeyIndex is an int; the rows here do not show what its values mean.
        /// </summary>
        public int ForeignKeyIndex { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// UId is the Guid of the user or group the row stands for.
        /// </summary>
        public Guid UId { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string UserGroupType { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ViewFindUserAndUserGroupFactory : ObjectFactory<ViewFindUserAndUserGroup>
    {
        /// <summary>
        /// Passes the context to ObjectFactory, which owns creating rows of this type.
        /// </summary>
        public ViewFindUserAndUserGroupFactory(ObjectContext context) : base(context) { }
    }
}
