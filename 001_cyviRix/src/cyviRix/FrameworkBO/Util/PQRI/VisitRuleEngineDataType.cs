/*
 * Kinds of visit data a rule can test, covering CPT, ICD9 and ICD10 code sources.
 */
namespace cyviRix.FrameworkBO.Util.PQRI
{
	public enum VisitRuleEngineDataType
	{
		VisitCPTCodeSO,
		VisitCPTCodeSP,
		BothVisitCPTCode,
		VisitICD9Code,
		ActiveICD9CodeHistory,
		ICD9Code,
		VisitICD10Code,
	}
}
