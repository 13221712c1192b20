using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MapSource : EntityObject
    {
        public Guid MapSourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FindTableFromUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FindTableToUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MapDirection { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class MapSourceFactory : ObjectFactory<MapSource>
    {
        public MapSourceFactory(ObjectContext context) : base(context) { }
    }
}
