/*
 * Extends the base service with a per-user permission check for sending an Epa.
 */
using System;
using AppService.Core.Models.Security;

namespace cyviRix.FrameworkBO.Interfaces.Util
{
    public interface IEpaCommonService : IEpaCommonServiceBase
    {
        ComplexPermissionResultDto IsSendEpaAllowed(Guid userId);
    }
}
