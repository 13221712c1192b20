/*
 * A UI configuration keyed by Guid, holding its data type id and its settings payload as strings.
 */
using System;

namespace AppService.Core.Models.Configuration
{
    public class UIConfigurationDto
    {
        public string Data { get; set; }
        public string DataTypeId { get; set; }
        public Guid Pk { get; set; }
    }
}
