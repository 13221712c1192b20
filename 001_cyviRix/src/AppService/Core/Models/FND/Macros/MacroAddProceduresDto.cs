/*
 * Links a macro id to a procedure id, both kept as strings.
 */
namespace AppService.Core.Models.FND.Macros
{
    public class MacroAddProceduresDto
    {
        public string Id { get; set; }
        public string ProcedureId { get; set; }
    }
}
