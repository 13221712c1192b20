/*
 * Declares a lookup of one ResponseCodeDto by its external id string.
 */
using AppService.Core.Models.Financials.Clearinghouse.eMedix;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    public interface IResponseCodeService
    {

        ResponseCodeDto GetResponseCode(Neo.Core.ObjectContext objectContext, string responseCodeExternalId);

    }
}
