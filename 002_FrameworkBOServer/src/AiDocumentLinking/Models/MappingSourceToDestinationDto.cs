/*
 * Describes one row of a mapping table: the source and target item ids and names, the substitution
 * text and the display order.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    using cyviRix.Prm.BusinessObject;

    public class MappingSourceToDestinationDto
    {
        public Guid MapItemUid { get; set; }
        public Guid MapSourceUid { get; set; }
        public Guid FromUid { get; set; }
        public string? FromName { get; set; }
        public Guid ToUid { get; set; }
        public string? ToName { get; set; }
        public string? ToSubstitutionText { get; set; }
        public short DisplayOrder { get; set; }

        /// <summary>
        /// Copies every field into a new instance, so changing the copy leaves the stored row
        /// alone. MappingItemRepository's getters return these copies.
        /// </summary>
        public MappingSourceToDestinationDto Clone() => new()
        {
            MapItemUid = MapItemUid,
            MapSourceUid = MapSourceUid,
            FromUid = FromUid,
            FromName = FromName,
            ToUid = ToUid,
            ToName = ToName,
            ToSubstitutionText = ToSubstitutionText,
            DisplayOrder = DisplayOrder,
        };

        /// <summary>
        /// Ignores this instance's values and builds a new one from the given MapItem. It uses the
        /// same field mapping as MappingItemRepository.LoadMappings.
        /// </summary>
        public MappingSourceToDestinationDto Clone(MapItem mapItem) => new()
        {
            MapItemUid = mapItem.MapItemUid,
            MapSourceUid = mapItem.MapSourceUid,
            FromUid = mapItem.FindTableFromItemUid,
            FromName = mapItem.MapItemFromName,
            ToUid = mapItem.FindTableToItemUid,
            ToName = mapItem.MapItemToName,
            ToSubstitutionText = mapItem.SubstitutionText,
            DisplayOrder = mapItem.DisplayOrder,
        };
    }
}
