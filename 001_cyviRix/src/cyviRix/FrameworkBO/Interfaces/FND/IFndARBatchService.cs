/*
 * AR batch operations for a user: create one with a name and a GL NeoDate, fetch the default or
 * the full list, and save a batch. All four return CommandResult wrappers.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.VisitInformation;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndARBatchService
    {
        CommandResult<ARBatchDto> CreateARBatch(ObjectContext context, Guid currentUserUid, string name, NeoDate glDate);
        /// <summary>
        /// arBatchId is nullable, so callers may ask for the default without a batch id.
        /// </summary>
        CommandResult<ARBatchDto> GetDefaultARBatch(ObjectContext context, Guid currentUserUid, Guid? arBatchId);
        CommandResult<List<ARBatchDto>> GetARBatches(ObjectContext context, Guid currentUserUid);
        CommandResult<ARBatchDto> SetARBatch(ObjectContext context, ARBatchDto arBatchDto, Guid ownerUid);
    }
}
