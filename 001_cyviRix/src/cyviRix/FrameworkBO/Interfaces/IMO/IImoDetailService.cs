/*
 * Declares generic detail lookups by code, returning TSingle for one code and TMulti for a params
 * array of codes. Each has an ImoDetailCommand overload, and each Full variant wraps the result in
 * a CommandResult.
 */
using AppService.Core.Models.IMO.Common.Commands;
using AppService.Frameworks.Validation;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.IMO
{
    public interface IImoDetailService<TSingle, TMulti>
    {
        Task<TSingle> GetDetail(string code);

        Task<TSingle> GetDetail(ImoDetailCommand command);

        Task<CommandResult<TSingle>> GetDetailFull(string code);

        Task<CommandResult<TSingle>> GetDetailFull(ImoDetailCommand command);

        Task<TMulti> GetDetails(params string[] codes);

        Task<TMulti> GetDetails(ImoDetailCommand command);

        Task<CommandResult<TMulti>> GetDetailsFull(params string[] codes);

        Task<CommandResult<TMulti>> GetDetailsFull(ImoDetailCommand command);
    }
}
