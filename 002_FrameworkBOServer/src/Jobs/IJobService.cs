using System;

namespace FrameworkBO.Server.Jobs
{
    /// <summary>
    /// Reads jobs.
    /// </summary>
    public interface IJobService
    {
        /// <summary>
        /// Reads the Job outputs for a Job.
        /// </summary>
        /// <param name="jobUid">The Job UID.</param>
        JobComposite Read(Guid jobUid);
    }
}
