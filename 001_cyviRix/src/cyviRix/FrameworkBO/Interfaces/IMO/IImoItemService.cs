/*
 * Declares generic item lookups by code, returning TSingle for one code and TMulti for a params
 * array of codes. Each has an ImoItemCommand overload, and each Full variant wraps the result in a
 * CommandResult.
 */
using AppService.Core.Models.IMO.Common.Commands;
using AppService.Frameworks.Validation;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.IMO
{
    public interface IImoItemService<TSingle, TMulti>
    {
        Task<TSingle> GetItem(string code);

        Task<TSingle> GetItem(ImoItemCommand command);

        Task<CommandResult<TSingle>> GetItemFull(string code);

        Task<CommandResult<TSingle>> GetItemFull(ImoItemCommand command);

        Task<TMulti> GetItems(params string[] codes);

        Task<TMulti> GetItems(ImoItemCommand command);

        Task<CommandResult<TMulti>> GetItemsFull(params string[] codes);

        Task<CommandResult<TMulti>> GetItemsFull(ImoItemCommand command);
    }
}
