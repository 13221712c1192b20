/*
 * Archives notes for a job history record within an optional date range; both bounds default to
 * null, and a bool CommandResult reports the outcome.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using AppService.Frameworks.Validation;

namespace cyviRix.FrameworkBO.Interfaces.ArchiveNote
{
    public interface IArchiveNoteService
    {
        CommandResult<bool> ArchiveNotes(
               ObjectContext objectContext,
               JobHistory jobHistory,
               DateTime? startdate = null,
               DateTime? endDate = null
               );
    }
}
