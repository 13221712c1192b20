using System;

namespace AppService.Core.Models.HomeDashboard.ProviderEAndM
{
    /// <summary>
    /// A care management log entry of an E/M bar chart detail; IsDeleted marks one the user removed.
    /// </summary>
    public class CareManagementLogDto
    {
        public Guid Id { get; set; }
        public bool IsDeleted { get; set; }
    }
}
