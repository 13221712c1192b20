/*
 * Models a relationship entry with a Guid key, a display name and two external codes, ANSICode and
 * ExternalID, all stored through the entity base, and pairs it with a context-bound factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListRelationship : EntityObject
    {
        public Guid ListRelationshipUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Both codes are plain strings, and nothing here checks their format.
        /// </summary>
        public string ANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListRelationshipFactory : ObjectFactory<ListRelationship>
    {
        public ListRelationshipFactory(ObjectContext context) : base(context) { }
    }
}
