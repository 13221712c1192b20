/*
 * Contract for the outage service. It exposes its ISystemStatusOutageAccess as a settable property
 * and returns the outages asynchronously, wrapped in a CommandResult.
 */
using AppService.Core.Models.SystemStatus;
using AppService.Frameworks.Validation;
using Neo.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FrameworkBO.Server.SystemStatus;

namespace FrameworkBO.Server.Interfaces.SystemStatus
{
    public interface ISystemStatusService
    {
        ISystemStatusOutageAccess SystemStatusOutageAccess { get; set; }
        Task<CommandResult<SystemStatusOutagesDto>> GetOutagesAsync(ObjectContext objectContext);
    }
}
