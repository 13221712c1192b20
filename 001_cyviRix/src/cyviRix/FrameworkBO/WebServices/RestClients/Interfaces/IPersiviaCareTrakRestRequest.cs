/*
 * Executes a TRequest asynchronously under an object context and yields a CommandResult carrying
 * TResponse; TRequest is contravariant.
 */
using AppService.Frameworks.Validation;
using Neo.Core;
using System.Net.Http;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Interfaces
{
    public interface IPersiviaCareTrakRestRequest<in TRequest, TResponse>
    {
        Task<CommandResult<TResponse>> ExecuteAsyncCareTrak(ObjectContext objectContext, TRequest request);
    }
}
