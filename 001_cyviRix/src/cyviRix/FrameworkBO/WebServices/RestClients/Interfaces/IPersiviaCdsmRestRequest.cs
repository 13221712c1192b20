/*
 * Executes a TRequest asynchronously under an object context, returning a CommandResult of
 * TResponse.
 */
using AppService.Frameworks.Validation;
using Neo.Core;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Interfaces
{
    public interface IPersiviaCdsmRestRequest<in TRequest, TResponse>
    {
        Task<CommandResult<TResponse>> ExecuteAsync(ObjectContext objectContext, TRequest request);
    }
}
