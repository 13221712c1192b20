using System;

namespace AppService.Core.Models.FindControl
{
    public class FcMacroGroupDto
    {
        public class RelMacroGroupSecurityDto
        {
            public Guid UserOrUserGroupUid { get; set; }
        }

        public string ExternalID { get; set; }
        public Guid Id { get; set; }
        public bool Inactive { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public System.Collections.Generic.List<RelMacroGroupSecurityDto> RelMacroGroupSecurityList { get; set; }
    }
}
