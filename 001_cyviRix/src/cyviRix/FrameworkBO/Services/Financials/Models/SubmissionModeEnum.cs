namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// Inactive is zero and therefore the default submission mode.
    /// </summary>
    public enum SubmissionModeEnum
    {
        Inactive, Production, Testing
    }
}
