/*
 * Describes one external material item: its id, name, category, URL, optional publish date,
 * untyped extra data, and whether it is trackable and already viewed.
 */
using System;

namespace AppService.Core.Models.ExternalMaterial
{
    public class ExternalMaterialSourceDto
    {
        public object AdditionalData { get; set; }
        public string CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string ExternalMaterialSourceId { get; set; }
        public bool IsTrackable { get; set; }
        public bool IsViewed { get; set; }
        /// <summary>
        /// Location is a free string, not ExternalMaterialLocationType, so no value is checked
        /// against that enum here.
        /// </summary>
        public string Location { get; set; }
        public string Name { get; set; }
        public DateTime? PublishedDate { get; set; }
        public string URL { get; set; }
    }
}
