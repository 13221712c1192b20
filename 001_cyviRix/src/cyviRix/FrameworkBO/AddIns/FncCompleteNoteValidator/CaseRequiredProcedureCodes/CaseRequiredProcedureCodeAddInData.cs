namespace cyviRix.FrameworkBO.AddIns.FncCompleteNoteValidator.CaseRequiredProcedureCodes
{
    /// <summary>
    /// One data package of the case-required-procedure-codes add-in's configuration XML; the
    /// loader returns them sorted by their handling order.
    /// </summary>
    public class CaseRequiredProcedureCodeAddInData
    {
    }
}
