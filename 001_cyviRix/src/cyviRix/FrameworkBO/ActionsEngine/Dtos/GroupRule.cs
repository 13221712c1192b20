/*
 * Nests rules so they evaluate together as one term.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.ActionsEngine.Dtos
{
    public class GroupRule : ActionRule
    {
        public List<ActionRule> Rules { get; set; }
    }
}
