/*
 * Combines the search, item, detail and count service contracts into one interface, each part
 * keeping its own generic result type.
 */
using System.Threading.Tasks;
using AppService.Core.Models.IMO.Common.Commands;
using AppService.Frameworks.Validation;

namespace cyviRix.FrameworkBO.Interfaces.IMO
{
    public interface IImoService<TSearchResult, TSingleItemResult, TMultiItemResult, TSingleDetailResult, TMultiDetailResult, TCountResult> :
        IImoSearchService<TSearchResult>,
        IImoItemService<TSingleItemResult, TMultiItemResult>,
        IImoDetailService<TSingleDetailResult, TMultiDetailResult>,
        IImoCountService<TCountResult>
    {
        /// <summary>
        /// The result is typed as object, so callers cast it themselves.
        /// </summary>
        Task<CommandResult<object>> GetFull(ImoCommand command);
    }
}
