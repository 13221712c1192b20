/*
 * Pairs one state's kind with the rule tree evaluated to decide it.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.ActionsEngine.Enums;

namespace cyviRix.FrameworkBO.ActionsEngine.Dtos
{
    public class ActionData
    {
        public ActionStateType ActionStateType { get; set; }
        public List<ActionRule> Rules { get; set; }
    }
}
