/*
 * Diagnosis fields for a macro: id, code, description and lexical code, all strings.
 */
namespace AppService.Core.Models.FND.Macros
{
    public class MacroAddDxDto
    {
        public string Code10 { get; set; }
        public string CodeDescription { get; set; }
        public string Id { get; set; }
        public string LexicalCode { get; set; }
    }
}
