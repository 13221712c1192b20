/*
 * Maps a job-server lookup row, its key and Name, through the EntityObject base, with a factory
 * that works within a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListJobServer : EntityObject
    {
        public Guid ListJobServerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListJobServerFactory : ObjectFactory<ListJobServer>
    {
        public ListJobServerFactory(ObjectContext context) : base(context) { }
    }
}
