using System;

namespace AppService.Core.Models.Macros
{
    /// <summary>
    /// What the editor does with a macro's result: the action and the text it acts with.
    /// </summary>
    public class MacroActionValueDto
    {
        public enum Actions
        {
            SetText,
            InsertText,
            InsertSpecialText,
            ShowDateControl,
            CloseAppWindow,
            Comment,
            Copy,
            Failed,
            ToggleOn,
            BlockSit
        }

        public Actions Action { get; set; }
        public Guid MacroResultId { get; set; }
        public string Value { get; set; }
    }
}
