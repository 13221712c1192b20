namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// The result of a visit's code validation call, returned over WCF.
    /// </summary>
    public class CallCodeValidationReturn
    {
    }
}
