/*
 * Hands out a new TransactionPortalPortTypeClient on every GetClient call, typed as
 * TransactionPortalPortType, so each caller receives its own instance.
 */
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.FrameworkBO.TransactionPortal;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    public class TransactionPortalPortTypeService : ITransactionPortalPortTypeService
    {
        public TransactionPortalPortType GetClient()
        {
            return new TransactionPortalPortTypeClient();
        }
    }
}
