namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// Both All and ALL exist with different values; the leading underscores let numeric names be
    /// valid identifiers.
    /// </summary>
    public enum TransactionPortalReturnTypeEnum
    {
        All
        , ALL
        , AFR
        , AUR
        , CA
        , CR
        , EC
        , PFR
        , RE
        , RPT00
        , RPT11
        , RPTCA
        , RPTRC
        , RPTRD
        , RPTRG
        , RPTRS
        , RPTSR
        , RR
        , SEND
        , SR
        , TA1
        , TACK
        , XS
        , _277
        , _835
        , _997
        , _999
    }
}
