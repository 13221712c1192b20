/*
 * Declares a read of visit notes for one user under one visit notes filter, wrapped in a
 * CommandResult.
 */
using AppService.Core.Models.Visits;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard
{
    public interface IHdVisitNotesService
    {
        CommandResult<IEnumerable<VisitNoteDto>> GetVisitNotes(ObjectContext objectContext, Guid userUid, Guid visitNotesFilterUid);
    }
}
