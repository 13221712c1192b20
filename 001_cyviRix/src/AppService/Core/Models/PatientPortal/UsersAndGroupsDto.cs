/*
 * One user or group entry; IsUser tells which it is, and UserId holds its Guid.
 */
using System;

namespace AppService.Core.Models.PatientPortal
{
    public class UsersAndGroupsDto
    {
        public bool IsUser { get; set; }
        public string Name { get; set; }
        public Guid UserId { get; set; }
    }
}
