/*
 * Minimal job schedule record holding only a key, a name and an inactive flag.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class JobScheduleDto
    {
        public Guid JobScheduleUid { get; set; }
        public string Name { get; set; }
        public bool Inactive { get; set; }
    }
}
