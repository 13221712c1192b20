/*
 * Maps one entry of a value map. Each entry has a from name and a to name, their
 * FindTableFromItemUid and FindTableToItemUid keys, optional SubstitutionText, a DisplayOrder and
 * an Inactive flag. Every entry belongs to a MapSource. The factory adds a lookup that requires
 * both the item key and the source key to match.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MapItem : EntityObject
    {
        public Guid MapItemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// A short column, so display positions range from -32768 to 32767.
        /// </summary>
        public short DisplayOrder { get { return GetValue<short>(); } set { SetValue(value); } }
        public Guid FindTableFromItemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FindTableToItemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string MapItemFromName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MapItemToName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// MapSource and MapSourceUid both work on the MapSourceUid key, and that is the column
        /// FindObject filters on alongside MapItemUid.
        /// </summary>
        public MapSource MapSource { get { return GetRelatedObject<MapSource>("MapSourceUid"); } set { SetRelatedObject("MapSourceUid", value); } }
        public Guid MapSourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SubstitutionText { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class MapItemFactory : ObjectFactory<MapItem>
    {
        public MapItemFactory(ObjectContext context) : base(context) { }

        /// <summary>The item with this key under this map source; null when the key belongs to another source.</summary>
        public MapItem FindObject(Guid mapItemUid, Guid mapSourceUid) { return FindFirst("MapItemUid = {0} and MapSourceUid = {1}", mapItemUid, mapSourceUid); }
    }
}
