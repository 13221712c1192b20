using System;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces.ArchiveNote;
using cyviRix.FrameworkBO.Util;
using cyviRix.JobEngine.Jobs;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.ArchiveNote
{
    /// <summary>
    /// The scheduled job that archives the visit notes completed or addended since the previous run of its schedule
    /// (its JobSchedule row's ActionAQN names this class); the archive service comes from the server's container.
    /// </summary>
    public class ArchiveNoteJob : JobBase
    {
        /// <summary>
        /// A run whose notes failed throws with the service's errors, so the job engine records the run as failed.
        /// </summary>
        public override void StartJob(JobHistory jobHistory, IDBContext dbContext, string sParams)
        {
            IArchiveNoteService archiveNoteService = LegacyEntryPointDependencyService.GetInstance<IArchiveNoteService>(dbContext);
            using (ObjectContext objectContext = dbContext.GetObjectContext("ArchiveNoteJob", true))
            {
                CommandResult<bool> result = archiveNoteService.ArchiveNotes(objectContext, jobHistory);
                if (!result.IsSuccess)
                {
                    throw new ApplicationException(result.GetErrorDescription());
                }
            }
        }
    }
}
