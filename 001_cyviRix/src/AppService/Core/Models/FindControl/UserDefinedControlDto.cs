/*
 * Describes a user-defined control: its type string, its configuration settings and any warnings.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class UserDefinedControlDto
    {
        public List<ControlConfigSettingDto> ControlConfigSettings { get; set; }
        public string ControlType { get; set; }
        public List<string> Warnings { get; set; }
    }
}
