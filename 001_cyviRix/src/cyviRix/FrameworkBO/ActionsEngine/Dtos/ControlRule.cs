/*
 * A control rule compares a named control's value against its values using Operator; Conjunction
 * joins its result to the preceding sibling, and T fixes the value type.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.ActionsEngine.Enums;

namespace cyviRix.FrameworkBO.ActionsEngine.Dtos
{
    public abstract class ControlRule : ActionRule
    {
        public string ControlName { get; set; }
        public RuleOperator Operator { get; set; }
        public RuleConjunction Conjunction { get; set; }
        public List<object> Values { get; set; }
    }
    
    public class ControlRule<T>: ControlRule
    {
        public List<T> Values;
    }
}
