/*
 * Defines one find-control column: its names, display type, sort direction and order, filter and
 * select flags, visibility and width, with Clone for copying these settings.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlColumnConfigItemDto
    {
        public object AdditionalInfoDto { get; set; }
        public bool CanFilter { get; set; }
        public bool CanSelect { get; set; }
        public string ColumnDisplayName { get; set; }
        public string ColumnName { get; set; }
        public string SortDirection { get; set; }
        public int SortOrder { get; set; }
        public string Type { get; set; }
        public bool Visible { get; set; }
        public int Width { get; set; }

        /// <summary>A shallow copy of the column settings.</summary>
        public FindControlColumnConfigItemDto Clone()
        {
            // MemberwiseClone copies value and string members independently, but the clone shares
            // the same AdditionalInfoDto object, so changes made inside that object show in both
            // copies.
            return (FindControlColumnConfigItemDto)MemberwiseClone();
        }
    }
}
