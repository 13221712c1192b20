using System;

namespace AppService.Core.Models.JalvoTec
{
    public class UserAndUserGroupDto
    {
        public string Name { get; set; }
        public Guid Uid { get; set; }
    }
}
