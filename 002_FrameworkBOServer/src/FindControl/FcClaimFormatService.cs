/*
 * Adds no members to FindControlBaseService, so every operation uses the base class behavior
 * unchanged.
 */
using AppService.Core.Models.FindControl;

using FrameworkBO.Server.Interfaces.FindControl;


using Neo.Core;

using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcClaimFormatService : FindControlBaseService
    {
        public FcClaimFormatService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }
    }
}
