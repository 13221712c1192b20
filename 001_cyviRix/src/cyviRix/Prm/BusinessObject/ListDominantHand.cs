/*
 * Dominant hand list entry with a Guid key, an ExternalID and a display Name. Each property reads
 * and writes through the inherited GetValue and SetValue, and the factory creates instances in a
 * given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDominantHand : EntityObject
    {
        public Guid DominantHandUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListDominantHandFactory : ObjectFactory<ListDominantHand>
    {
        public ListDominantHandFactory(ObjectContext context) : base(context) { }
    }
}
