/*
 * Macro definition: name, description, goal, text, a PreProcessAQN string, data context and source
 * enums, its group, and lists of diagnoses and procedures to add.
 */
using System.Collections.Generic;
using AppService.Core.Models.FND.Macros;

namespace AppService.Core.Models.Macros
{
    public class MacroDefinitionDto
    {
        /// <summary>The macro group a definition belongs to.</summary>
        public class MacroGroupDto
        {
            public string MacroGroupId { get; set; }
        }

        public IEnumerable<MacroAddDxDto> AddDxs { get; set; }
        /// <summary>
        /// AddSOs and AddSPs share the MacroAddProceduresDto element type. All three lists default
        /// to null.
        /// </summary>
        public IEnumerable<MacroAddProceduresDto> AddSOs { get; set; }
        public IEnumerable<MacroAddProceduresDto> AddSPs { get; set; }
        public cyviRix.Prm.BusinessObject.ListMacro.DataContexts DataContext { get; set; }
        public cyviRix.Prm.BusinessObject.ListMacro.DataSources DataSource { get; set; }
        public string Description { get; set; }
        public string Goal { get; set; }
        public string Id { get; set; }
        public MacroGroupDto MacroGroup { get; set; }
        public string Name { get; set; }
        public string PreProcessAQN { get; set; }
        public string Text { get; set; }
    }
}
