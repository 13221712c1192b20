using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.JobEngine.Jobs
{
    /// <summary>A scheduled job: the job engine starts it with its history row, the database and the job's parameters.</summary>
    public abstract class JobBase
    {
        public abstract void StartJob(JobHistory jobHistory, IDBContext dbContext, string sParams);
    }
}
