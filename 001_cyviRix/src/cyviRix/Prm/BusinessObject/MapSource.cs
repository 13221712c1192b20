using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MapSource : MapSourceBase
    {
        /// <summary>
        /// The active item mapping fromItemUid to toItemUid in the map source between the two find
        /// tables, or null when there is no such source or item.
        /// </summary>
        public static MapItem GetMappingItem(ObjectContext objectContext, Guid findTableFromUid, Guid findTableToUid, Guid fromItemUid, Guid toItemUid)
        {
            MapSource mapSource = new MapSourceFactory(objectContext).FindFirst("FindTableFromUid = {0} and FindTableToUid = {1}", findTableFromUid, findTableToUid);
            if (mapSource == null)
            {
                return null;
            }
            return new MapItemFactory(objectContext).FindFirst("MapSourceUid = {0} and FindTableFromItemUid = {1} and FindTableToItemUid = {2} and Inactive = 0", mapSource.MapSourceUid, fromItemUid, toItemUid);
        }
    }

    public class MapSourceFactory : ObjectFactory<MapSource>
    {
        public MapSourceFactory(ObjectContext context) : base(context) { }
    }
}
