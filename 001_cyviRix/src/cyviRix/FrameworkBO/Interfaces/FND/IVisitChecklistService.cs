/*
 * Read and update of visit checklist data: reads go by visit Guid, while updates carry only the
 * DTO.
 */
using AppService.Core.Models.FND.VisitChecklist;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IVisitChecklistService
    {


        CommandResult<VisitChecklistDataDto> GetVisitCheckListData(ObjectContext objectContext, Guid visitId);
        CommandResult<VisitChecklistDataDto> UpdateVisitChecklistData(ObjectContext objectContext,
             VisitChecklistDataDto updateDto);
    }
}
