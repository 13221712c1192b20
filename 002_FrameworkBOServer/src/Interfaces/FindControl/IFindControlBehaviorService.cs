/*
 * Declares reading and writing a find control's behavior configuration as DTOs, keyed by the Guid
 * pk and scoped to an ObjectContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using AppService.Frameworks.Core.Mappers;
using FrameworkBO.Server.Interfaces.Security;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using FrameworkBO.Server.FindControl;

namespace FrameworkBO.Server.Interfaces.FindControl
{
    public interface IFindControlBehaviorService
    {
        /// <summary>
        /// Failure text comes back through errorMessage rather than the return value, so check it
        /// alongside the returned DTO.
        /// </summary>
        FindControlBehaviorConfigDto GetConfiguration(ObjectContext oc, Guid pk, out string errorMessage);
        /// <summary>
        /// Returns a separate result DTO, not the configuration that was passed in.
        /// </summary>
        FindControlBehaviorConfigResultDto UpdateConfiguration(ObjectContext oc, FindControlBehaviorConfigDto findControlBehaviorConfigDto, Guid pk);
    }
}
