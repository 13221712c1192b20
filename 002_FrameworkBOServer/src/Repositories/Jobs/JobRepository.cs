/*
 * Looks up one ListJob by its Guid and maps it to a JobDto carrying only uid, name and inactive
 * flag, or returns null when nothing matches.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using System;

namespace FrameworkBO.Server.Repositories.Jobs
{
    public class JobRepository : RepositoryBase, IJobRepository
    {
		public JobRepository(IAppServerDbContext appServerDbContext) : base(appServerDbContext)
		{
		}

		public JobDto Read(Guid jobUid)
		{
			using (var objectContext = AppServerDbContext.GetDefaultObjectContext("JobRepository.Read"))
			{
				// The factory is bound to this context, which the using block disposes, so mapping
				// happens inside it.
				var factory = new ListJobFactory(objectContext);
				var job = factory.FindObject(jobUid);
				return job == null ? null : Map(job);
			}
		}

		#region Map

		public static JobDto Map(ListJob job)
		{
			return new JobDto
			{
				JobUid = job.JobUid,
				Name = job.Name,
				Inactive = job.Inactive
			};
		}
		
		#endregion
	}

}
