using System;

namespace AppService.Core.Models.Macros
{
    public class MacroActionValueDto
    {
        public string Action { get; set; }
        public object Actions { get; set; }
        public Guid MacroResultId { get; set; }
        public string Value { get; set; }
    }
}
