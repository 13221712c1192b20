/*
 * Minimal job record holding a key, a name and an inactive flag.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class JobDto
    {
        public Guid JobUid { get; set; }
        public string Name { get; set; }
        public bool Inactive { get; set; }
    }
}
