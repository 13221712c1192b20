using cyviRix.FrameworkBO.TransactionPortal;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    /// <summary>
    /// Provides manager for the eMedix TransactionPortalPortType Service Manager.
    /// 
    /// Use this Service to manipulate TransactionPortalPortType should any changes on how we interact with TransactionPortalPortType arises in the future.
    /// </summary>
    public interface ITransactionPortalPortTypeService
    {

        /// <summary>
        /// Is also the same as Proper Service Manager
        /// use to access the Internal Proper TransactionPortalPortTypeClient
        /// </summary>
        /// <returns></returns>
        TransactionPortalPortType GetClient();

    }
}
