/*
 * Describes a saved UI filter: name, Pk, filter type, configuration id, a serialized Data string,
 * a default flag and an optional RestrictedToUid.
 */
using System;

namespace AppService.Core.Models.Filter
{
    public class UIFilterDto
    {
        public string Data { get; set; }
        public string FilterTypeId { get; set; }
        public bool IsDefault { get; set; }
        public string Name { get; set; }
        public Guid Pk { get; set; }
        public Guid? RestrictedToUid { get; set; }
        public string UIConfigurationId { get; set; }
    }
}
