/*
 * Default SIG operations: listing a user's defaults, fetching one by id and saving one.
 */
using AppService.Core.Models.FNC.Rx;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndDefaultSIGService
    {
        CommandResult<List<DefaultSigDto>> GetList(ObjectContext context, Guid currentUserId);
        /// <summary>
        /// Save returns the ProviderDefaultSIG business object, not a CommandResult like the two
        /// reads.
        /// </summary>
        ProviderDefaultSIG SaveDefaultSIG(ObjectContext objectContext, Guid currentUserId, DefaultSigDto defaultSIG);
        CommandResult<DefaultSigDto> GetDefaultSIG(ObjectContext objectContext, Guid defaultSIGId);
    }
}
