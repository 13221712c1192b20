/*
 * Keeps an in-memory copy of one mapping table's active rows. LoadMappings replaces the list with
 * the source's rows in display order and records the source's map direction. The getters filter
 * that list and return clones, so callers cannot alter the stored rows. Until LoadMappings runs,
 * every getter returns an empty list.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    using FrameworkBO.Server.AiDocumentLinking.Interfaces;
    using FrameworkBO.Server.AiDocumentLinking.Models;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;
    using System.Linq;

    public class MappingItemRepository : IMappingItemRepository
    {
        private List<MappingSourceToDestinationDto> mappings = new();
        private MapSourceBase.MapDirections _direction;

        public MapSourceBase.MapDirections Direction => _direction;

        public List<MappingSourceToDestinationDto> GetAllItems() => mappings.Select(m => m.Clone()).ToList();

        /// <summary>
        /// Uses an exact, case-sensitive name match and orders the results by DisplayOrder.
        /// </summary>
        public List<MappingSourceToDestinationDto> GetRowsByFromName(string fromName) =>
            mappings.Where(m => m.FromName == fromName).OrderBy(m => m.DisplayOrder).Select(m => m.Clone()).ToList();

        public List<MappingSourceToDestinationDto> GetRowsByFromUid(Guid fromUid) =>
            mappings.Where(m => m.FromUid == fromUid).OrderBy(m => m.DisplayOrder).Select(m => m.Clone()).ToList();

        public void LoadMappings(ObjectContext objectContext, Guid mapSourceUid)
        {
            // Cleared first, so an unknown map source leaves an empty list rather than the
            // previous rows. Direction is not reset in that case.
            mappings = new List<MappingSourceToDestinationDto>();
            MapSource? mapSource = new MapSourceFactory(objectContext).FindFirst("MapSourceUid = {0}", mapSourceUid);
            if (mapSource == null)
            {
                return;
            }

            _direction = mapSource.MapDirection;

            // Inactive rows are excluded by the query itself.
            IEntityObjectList<MapItem> mapItems = new MapItemFactory(objectContext).Find("MapSourceUid = {0} and Inactive = 0", mapSourceUid);
            foreach (MapItem mapItem in mapItems.OrderBy(mi => mi.DisplayOrder))
            {
                mappings.Add(new MappingSourceToDestinationDto
                {
                    MapItemUid = mapItem.MapItemUid,
                    MapSourceUid = mapItem.MapSourceUid,
                    FromUid = mapItem.FindTableFromItemUid,
                    FromName = mapItem.MapItemFromName,
                    ToUid = mapItem.FindTableToItemUid,
                    ToName = mapItem.MapItemToName,
                    ToSubstitutionText = mapItem.SubstitutionText,
                    DisplayOrder = mapItem.DisplayOrder
                });
            }
        }
    }
}
