namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// The outcome of a superbill balance write-off, returned over WCF.
    /// </summary>
    public class AR_SuperbillBalanceWriteoffResult
    {
    }
}
