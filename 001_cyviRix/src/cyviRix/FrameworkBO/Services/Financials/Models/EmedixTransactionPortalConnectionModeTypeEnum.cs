/*
 * Explicit values 0 through 5; Undefined is 0, the default of an unset field.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public enum EmedixTransactionPortalConnectionModeTypeEnum
    {
        Undefined      = 0x0
      , Claim          = 0x1
      , Statement      = 0x2      
      , ClaimClearingHouse = 0x3
      , EmedixClaimMgmtEmail = 0x4
      , HttpClaimClearinghouseCredential = 0x5
    }
}
