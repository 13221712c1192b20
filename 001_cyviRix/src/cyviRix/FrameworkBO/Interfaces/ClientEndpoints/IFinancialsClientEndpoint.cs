/*
 * Client endpoint marked for WCF dependency injection with a single operation: writing off a
 * superbill balance from write-off arguments, returning a result object.
 */
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Financials.Models;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{

    [WcfDependencyInjection]
    public interface IFinancialsClientEndpoint
    {
        AR_SuperbillBalanceWriteoffResult SuperbillBalanceWriteoff(AR_SuperbillBalanceWriteoffArgs writeoffArgs);
    }
}
