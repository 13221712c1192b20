/*
 * Request naming a batch process type by Guid, with an IsNew flag.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    public class InteruptStatementRequest
    {
        public bool IsNew { get; set; }

        public Guid BatchProcessTypeUid { get; set; }
    }
}
