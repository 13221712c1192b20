using System.Collections.Generic;

namespace AppService.Core.Models.Macros
{
    /// <summary>
    /// The outcome of deleting a macro: messages for what was deleted and for what was refused.
    /// </summary>
    public class MacroDeleteResultDto
    {
        public List<string> Deleted { get; set; } = new List<string>();
        public List<string> Errors { get; set; } = new List<string>();
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
