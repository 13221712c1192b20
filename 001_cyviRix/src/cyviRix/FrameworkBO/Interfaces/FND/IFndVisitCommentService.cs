/*
 * Visit comment operations on a visit and tile: reading with the current user and restricted visit
 * Guids, updating by visit id, and two DST-related steps on a Visit.
 */
using AppService.Core.Models.FND.VisitComment;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndVisitCommentService
    {
        /// <summary>
        /// Takes a loaded Visit rather than a visit Guid, unlike UpdateContent.
        /// </summary>
        CommandResult<FndVisitCommentDto> GetContent(
            ObjectContext objectContext,
            Visit visit,
            List<Guid> restrictedVisitUids,
            CurrentUserDto user,
            Guid tileId);

        CommandResult<FndVisitCommentDto> UpdateContent(ObjectContext objectContext, Guid visitId, Guid tileId, FndVisitCommentDto visitCommentDto);

        /// <summary>
        /// These two take only the Visit and no ObjectContext; the second also takes a DST config
        /// Guid.
        /// </summary>
        bool MergeDSTPlansToPlanTile(Visit visit);
        void SaveDSTToVisitComment(Visit visit, Guid dstConfigId);
    }
}
