/*
 * Wraps one optional KdbConfigurationId Guid, which is null when unset.
 */
using System;

namespace AppService.Core.Models.Users.Settings
{
    public class KdbConfigurationSettingDto
    {
        public Guid? KdbConfigurationId { get; set; }
    }
}
