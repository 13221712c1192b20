using System;

namespace AppService.Core.Models.JalvoTec
{
    public class UserSettingDto
    {
        public string Name { get; set; }
        public Guid UserSettingUid { get; set; }
    }
}
