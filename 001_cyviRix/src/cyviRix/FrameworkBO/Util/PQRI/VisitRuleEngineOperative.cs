/*
 * Logical operators for rule conditions, with negated forms of And and Or.
 */
namespace cyviRix.FrameworkBO.Util.PQRI
{
	public enum VisitRuleEngineOperative
	{
		And,
		Or,
		NotAnd,
		NotOr,
	}
}
