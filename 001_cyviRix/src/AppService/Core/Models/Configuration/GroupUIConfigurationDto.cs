/*
 * Describes one group UI configuration: its Guid key, name, data type id, last-modified time, and
 * whether a user defined it.
 */
using System;

namespace AppService.Core.Models.Configuration
{
    public class GroupUIConfigurationDto
    {
        public string DataTypeId { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string Name { get; set; }
        public Guid Pk { get; set; }
        public bool UserDefined { get; set; }
    }
}
