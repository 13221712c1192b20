/*
 * Two implicit values: Superbill is 0 and SuperbillProcedure is 1.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public enum AR_SuperbillBalanceWriteoffEntityTypeEnum
    {
        Superbill,
        SuperbillProcedure
    }
}
