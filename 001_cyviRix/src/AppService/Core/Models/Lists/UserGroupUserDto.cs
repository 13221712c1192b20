/*
 * User group member: a Guid, a name and an IsUser flag.
 */
using System;

namespace AppService.Core.Models.Lists
{
    public class UserGroupUserDto
    {
        public bool IsUser { get; set; }
        public string Name { get; set; }
        public Guid UserId { get; set; }
    }
}
