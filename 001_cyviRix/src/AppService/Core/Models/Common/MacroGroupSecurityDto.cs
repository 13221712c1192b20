/*
 * A macro group's Guid with its list of security entries.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Common
{
    public class MacroGroupSecurityDto
    {
        public Guid MacroGroupUid { get; set; }
        public List<MacroGroupSecurityDetail> RelMacroGroupSecurityList { get; set; }
    }
}
