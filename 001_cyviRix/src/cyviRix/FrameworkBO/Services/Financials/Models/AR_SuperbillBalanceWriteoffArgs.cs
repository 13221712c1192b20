namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// What a superbill balance write-off is to do, sent over WCF.
    /// </summary>
    public class AR_SuperbillBalanceWriteoffArgs
    {
    }
}
