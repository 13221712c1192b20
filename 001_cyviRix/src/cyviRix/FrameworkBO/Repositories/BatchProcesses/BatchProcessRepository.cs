/*
 * Reads one batch process by its Guid through a factory and returns a DTO copy, or null. It uses a
 * short-lived object context from the base class provider. Either constructor, taking a context
 * provider or an app server db context, hands its source to the base class.
 */
using cyviRix.FrameworkBO.Interfaces;
using System;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using FrameworkBO.MobileNeo;

namespace cyviRix.FrameworkBO.Repositories.BatchProcesses
{
    public class BatchProcessRepository : RepositoryBase, IBatchProcessRepository
    {
        public BatchProcessRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        /// <summary>The server composes it with its app server db context.</summary>
        public BatchProcessRepository(IAppServerDbContext appServerDbContext) : base(appServerDbContext)
        {
        }

        /// <summary>
        /// Read BatchProcess
        /// </summary>
        /// <param name="batchProcessUid"></param>
        public BatchProcessDto Read(Guid batchProcessUid)
        {
            // An empty Guid short-circuits to null with no database call.
            if (batchProcessUid == Guid.Empty)  
            {
                return null;
            }

            using (var dataContext = DBContextProvider.GetDefaultObjectContext(nameof(BatchProcessRepository) + "." + nameof(Read)))
            {
                BatchProcessFactory bpFactory = new BatchProcessFactory(dataContext);
                BatchProcess bp = bpFactory.FindObject(batchProcessUid);

                // Mapping happens inside the using block, so the entity is read before its context
                // is disposed; an unknown Guid gives null.
                return bp == null ? null : Map(bp);
            }
        }

        /// <summary>
        /// A plain field copy; Parameters and the XML fields pass through unchanged.
        /// </summary>
        private static BatchProcessDto Map(BatchProcess bp)
        {
            return new BatchProcessDto()
            {
                BatchProcessUid = bp.BatchProcessUid,
                BatchProcessTypeUid = bp.BatchProcessTypeUid,
                Name = bp.Name,
                Error = bp.Error,
                IntermediateXml = bp.IntermediateXml,
                SummaryXml = bp.SummaryXml, 
                Parameters = bp.Parameters
            };            
        }
    }
}
