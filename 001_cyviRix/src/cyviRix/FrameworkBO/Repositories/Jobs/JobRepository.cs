/*
 * Reads one job by its Uid and returns a JobDto with its key, name and inactive flag, or null when
 * no job has that Uid. The object context opened for the lookup is disposed before the method
 * returns.
 */
using System;
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Jobs
{
    public class JobRepository : RepositoryBase, IJobRepository
    {
        public JobRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        public JobDto Read(Guid jobUid)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("JobRepository.Read"))
            {
                ListJobFactory factory = new ListJobFactory(objectContext);
                ListJob listJob = factory.FindObject(jobUid);
                // Mapping happens inside the using block, before the context is disposed.
                return listJob == null ? null : Map(listJob);
            }
        }

        static JobDto Map(ListJob job)
        {
            return new JobDto
                {
                    JobUid = job.JobUid,
                    Name = job.Name,
                    Inactive = job.Inactive
                };
        }
    }
}
