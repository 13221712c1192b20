/*
 * Maps each RuleOperator to its comparison symbol, such as NotEquals to "!="; any value without a
 * case, including one cast from an undefined number, gives an empty string.
 */
namespace cyviRix.FrameworkBO.ActionsEngine.Enums
{
    public static class RuleOperatorExtensions
    {
        public static string ToSymbolString(this RuleOperator opr)
        {
            switch (opr)
            {
                case RuleOperator.Equals:
                    return "=";
                case RuleOperator.NotEquals:
                    return "!=";
                case RuleOperator.LessThan:
                    return "<";
                case RuleOperator.GreaterThan:
                    return ">";
                case RuleOperator.LessThanEquals:
                    return "<=";
                case RuleOperator.GreaterThanEquals:
                    return ">=";
                default:
                    return "";
                
            }
            
        }
    }
}
