/*
 * Resolves, lists, selects and creates AR batches for a user, returning each as an id/name DTO.
 * GetDefaultARBatch prefers an explicitly requested batch, then the first row of the
 * GetDefaultARBatchForUser fetch, then a placeholder. GetARBatches lists the user's open batches,
 * and SetARBatch records a chosen batch through the UpdateDefaultBatchForUser command. Failures
 * come back as unsuccessful CommandResults carrying one validation error.
 */
using AppService.Core.Models.FND.VisitInformation;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Core.Extensions;
using cyviRix.Framework.Reporting;

namespace cyviRix.FrameworkBO.FND
{
    public class FndARBatchService : IFndARBatchService
    {
        public CommandResult<ARBatchDto> GetDefaultARBatch(ObjectContext context, Guid currentUserUid, Guid? arBatchId)
        {
            IEntityObjectList<ARBatch> batchesView;
            // A requested id wins and is returned without checking whether that batch is closed,
            // locked or inactive; a null, empty or unknown id falls through to the per-user
            // lookup.
            if (arBatchId != null && arBatchId != Guid.Empty)
            {
                var batch = new ARBatchFactory(context).FindObject(arBatchId);
                if (batch != null)
                {
                    return new ARBatchDto
                    {
                        Id = batch.ARBatchUid,
                        Name = batch.Name
                    };
                }
            }

            batchesView = new ARBatchFactory(context).FetchEntityList("GetDefaultARBatchForUser", new object[] {
                "@CurrentUserUid",currentUserUid
            });
            if (batchesView.Any())
            {
                ARBatch batch = batchesView.First();
                // Only the first row is considered; if it is closed, locked or inactive, later
                // rows are not tried and the placeholder is returned.
                if (!batch.IsClosed && !batch.IsLocked && !batch.Inactive)
                {
                    return new ARBatchDto
                    {
                        Id = batchesView.First().ARBatchUid,
                        Name = batchesView.First().Name
                    };
                }
            }

            // Guid.Empty with a display name signals that no usable batch exists, as a successful
            // result rather than a failure.
            return new ARBatchDto
            {
                Id = Guid.Empty,
                Name = "No Batch Selected"
            };
        }

        public CommandResult<List<ARBatchDto>> GetARBatches(ObjectContext context, Guid currentUserUid)
        {
            var fs = new FetchSpecification<ARBatch>();
            // Newest GL date first; batches sharing a GL date are ordered by most recent
            // modification.
            fs.AddSortOrdering("GLDate", SortDirection.Descending);
            fs.AddSortOrdering("LastModifiedDate", SortDirection.Descending);
            // Same open, unlocked, active rule the default lookup applies, plus ownership by the
            // given user.
            fs.Qualifier = Qualifier.Format("IsClosed = 0 and IsLocked = 0 and Inactive = 0 and OwnerUid = {0}", currentUserUid);

            var batchesView = new ARBatchFactory(context).Find(fs);

            return batchesView.Select(x => x.Map<ARBatchDto>()).ToList();
        }

        public CommandResult<ARBatchDto> SetARBatch(ObjectContext context, ARBatchDto arBatchDto, Guid ownerUid)
        {
            var arBatch = context.GetObjectFromTable<ARBatch>(arBatchDto.Id, ObjectContext.LoadRules.RegularLoad);
            // An id that does not load fails before any update command runs.
            if (arBatch is null)
            {
                return new CommandResult<ARBatchDto>(false, ValidationResults.CreateFromError("ARBatch not found"));
            }
            else
            {
                var command = new DbObjectContextCommand("UpdateDefaultBatchForUser");
                command.AddParameter("@CurrentUserUid", ownerUid);
                command.AddParameter("@ARBatchUid", arBatch.ARBatchUid);
                command.AddParameter("@Name", arBatch.Name);
                // The scalar is read as a success flag; false yields the same not-found error as a
                // missing batch, so callers cannot tell the two apart.
                var result = Convert.ToBoolean(context.ExecuteScalar(command));
                if (result)
                {
                    return new ARBatchDto
                    {
                        Id = arBatch.ARBatchUid,
                        Name = arBatch.Name
                    };
                }
                else
                {
                    return new CommandResult<ARBatchDto>(false, ValidationResults.CreateFromError("ARBatch not found"));
                }
            }
        }
        public CommandResult<ARBatchDto> CreateARBatch(ObjectContext context, Guid currentUserUid, string name,NeoDate glDate)
        {
            var batchInfo = ARBatch.CreateBatchImmediately(context, name, false, glDate, "", currentUserUid, false, (WorkflowLog)null);
            // A Guid.Empty uid from CreateBatchImmediately is treated as creation failure.
            if (batchInfo.ARBatchUid != Guid.Empty)
            {
                return new ARBatchDto
                {
                    Name = batchInfo.Name,
                    Id = batchInfo.ARBatchUid
                };
            }
            return new CommandResult<ARBatchDto>(false, ValidationResults.CreateFromError("Failed to create new batch"));
        }
    }
}
