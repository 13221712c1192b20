/*
 * Declares home dashboard reads of promote interop records filtered by a search DTO, and of a
 * title string, each wrapped in a CommandResult.
 */
using Neo.Core;
using AppService.Frameworks.Validation;
using AppService.Core.Models.PromoteInterop;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard
{
    public interface IHdPromoteInteropService
    {
        CommandResult<IEnumerable<PromoteInteropDto>> GetPromoteInteropRecords(ObjectContext objectContext, PromoteInteropSearchDto promoteInteropSearchDto);
        CommandResult<string> GetPromoteInteropTitle(ObjectContext objectContext);
    }
}
