/*
 * Get and update of a visit comment keyed by visit and tile Guids, with no ObjectContext
 * parameter.
 */
using AppService.Core.Models.FND.VisitComment;
using AppService.Frameworks.Validation;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndVisitCommentRepository
    {
        CommandResult<FndVisitCommentDto> GetContent(Guid visitId, Guid tileId);
        CommandResult<FndVisitCommentDto> UpdateContent(Guid visitId, Guid tileId, FndVisitCommentDto visitCommentDto);
    }
}
