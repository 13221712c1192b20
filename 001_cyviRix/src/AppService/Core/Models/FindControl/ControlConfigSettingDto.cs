using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class ControlConfigSettingDto : Dictionary<string, object>
    {
        /// <summary>Adds or replaces one control property of the setting.</summary>
        public void AddControlProperty(string name, object value)
        {
            this[name] = value;
        }
    }
}
