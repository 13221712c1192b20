/*
 * Request arguments for fetching settings: the user's Guid plus a search version string and build
 * number.
 */
using System;

namespace AppService.Core.Models.ExternalMaterial
{
    public class GetSettingArgs
    {
        public int SearchBuildNumber { get; set; }
        public string SearchVersion { get; set; }
        public Guid UserId { get; set; }
    }
}
