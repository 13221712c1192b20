namespace AppService.Core.Models.Macros
{
    /// <summary>
    /// What the macro list is asked for: the visit being charted, if any.
    /// </summary>
    public class MacroGetDto
    {
        public string VisitId { get; set; }
    }
}
