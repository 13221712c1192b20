/*
 * Wraps one user group Guid, which is Guid.Empty when unset.
 */
using System;

namespace AppService.Core.Models.Security
{
    public class UserGroupDto
    {
        public Guid UserGroupId { get; set; }
    }
}
