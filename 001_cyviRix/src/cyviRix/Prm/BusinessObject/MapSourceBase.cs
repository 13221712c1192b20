using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class MapSourceBase : EntityObject
    {
        public Guid MapSourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FindTableFromUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FindTableToUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public MapDirections MapDirection { get { return GetValue<MapDirections>(); } set { SetValue(value); } }

        /// <summary>
        /// The direction the source's items map in, stored as its number; the code names no value.
        /// </summary>
        public enum MapDirections { }
    }
}
