/*
 * Loads one batch process detail row through its factory and copies it into a DTO, and can
 * overwrite that row's DetailXml. Each public call opens its own object context from the base
 * class provider, labelled with the class and method name. The context is disposed before the call
 * returns, so no tracked entity leaves the method. The static finder is public and takes the
 * caller's context, so other code can run the same lookup inside its own unit of work.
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
    public class BatchProcessDetailRepository : RepositoryBase, IBatchProcessDetailRepository
    {
        public BatchProcessDetailRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        /// <summary>The server composes it with its app server db context.</summary>
        public BatchProcessDetailRepository(IAppServerDbContext appServerDbContext) : base(appServerDbContext)
        {
        }

        /// <summary>
        /// Read BatchProcessDetail
        /// </summary>
        /// <param name="batchProcessDetailUid"></param>
        public BatchProcessDetailDto Read(Guid batchProcessDetailUid)
        {
            // An empty Guid is treated as not found and returns null without opening a context.
            if (batchProcessDetailUid == Guid.Empty)  
            {
                return null;
            }

            using (var dataContext = DBContextProvider.GetDefaultObjectContext(nameof(BatchProcessDetailRepository) + "." + nameof(Read)))
            {
                BatchProcessDetail bpd = FindBatchProcessDetail(dataContext, batchProcessDetailUid);
                // Mapping runs inside the using block, so the entity's properties are read while
                // its context is still alive.
                return bpd == null ? null : Map(bpd);
            }
        }

        public void SaveDetailXmlAsXml(Guid batchProcessDetailUid, string xml)
        {
            using (var dataContext = DBContextProvider.GetDefaultObjectContext(nameof(BatchProcessDetailRepository) + ".SaveDetailXml"))
            {
                BatchProcessDetail bpd = FindBatchProcessDetail(dataContext, batchProcessDetailUid);

                // A missing row is ignored: nothing is saved and no error is raised.
                if (bpd == null)
                {
                    return;
                }

                bpd.DetailXml = xml;

                // The save commits the change made to the entity found through this same context.
                dataContext.SaveChanges(true, 30);
            }
        }



        /// <summary>
        /// The returned entity belongs to the caller's context and must be used before that context
        /// is disposed.
        /// </summary>
        public static BatchProcessDetail FindBatchProcessDetail(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            BatchProcessDetailFactory bpdFactory = new BatchProcessDetailFactory(objectContext);
            BatchProcessDetail bpd = bpdFactory.FindObject(batchProcessDetailUid);
            return bpd;
        }

        /// <summary>
        /// Copies the fields one for one; IntermediateXml, DetailXml and Error come across as
        /// stored.
        /// </summary>
        private static BatchProcessDetailDto Map(BatchProcessDetail bpd)
        {
            return new BatchProcessDetailDto()
            {
                BatchProcessDetailUid = bpd.BatchProcessDetailUid,

                BatchProcessUid = bpd.BatchProcessUid,
                Uid = bpd.Uid,
                Uid2 = bpd.Uid2,

                Selected = bpd.Selected,

                IntermediateXml = bpd.IntermediateXml,
                DetailXml = bpd.DetailXml, 
                Error = bpd.Error
            };
        }
    }
}
