/*
 * Creates and reads email status rows, each tied to an email tracking record, and turns them into
 * DTOs. Every public method opens its own object context from the injected provider and disposes
 * it before returning. Mapping happens inside that scope, so the linked tracking data is read
 * while the context is alive. The list read fetches at most fifty of the newest rows, then
 * re-sorts them in memory with the nested comparer, which puts a "Sent" row ahead of the other
 * rows of the same tracking record.
 */
using System.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Repositories.Models;
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using FrameworkBO.MobileNeo;

namespace cyviRix.FrameworkBO.Repositories.Email
{
    /// <summary>
    /// EmailStatusRepository
    /// </summary>
    public class EmailStatusRepository : IEmailStatusRepository
    {
        private readonly IDBContextProvider _dbContextProvider;

        public EmailStatusRepository(IDBContextProvider dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        /// <summary>
        /// dateTimeOverride lets a caller set CreatedDateTime explicitly; when it is null, this
        /// method leaves that property unassigned.
        /// </summary>
        public EmailStatusDto CreateEmailStatus(Guid emailStatusUid, 
                                                Guid emailTrackingUid, 
                                                string emailAddress, 
                                                string status, 
                                                string statusExtension, 
                                                string note,
                                                Guid modifiedByUid,
                                                DateTime? dateTimeOverride = null)
        {
            using (var dataContext = _dbContextProvider.GetDefaultObjectContext(nameof(EmailStatusRepository) + "." + nameof(CreateEmailStatus)))
            {
                var emailStatusFactory = new EmailStatusFactory(dataContext);
                var model = emailStatusFactory.CreateObject(emailStatusUid);

                model.EmailStatusUid = emailStatusUid;
                model.EmailTrackingUid = emailTrackingUid;
                model.EmailAddress = emailAddress;
                model.Status = status;
                model.StatusExtension = statusExtension;
                model.Note = note;
                model.LastModifiedByUid = modifiedByUid;

                if (dateTimeOverride.HasValue)                
                    model.CreatedDateTime = dateTimeOverride.Value;

                // The DTO is built after the save from the same entity, so it reflects the values
                // just written.
                dataContext.SaveChanges(true, 30);
                return MapToDto(model);
            }
        }

        public EmailStatusDto ReadEmailStatus(Guid emailStatusUid)
        {
            using (var dataContext = _dbContextProvider.GetDefaultObjectContext(nameof(EmailStatusRepository) + "." + nameof(ReadEmailStatus)))
            {
                var emailStatusFactory = new EmailStatusFactory(dataContext);

                var model = emailStatusFactory.FindObject(emailStatusUid);

                // A missing row returns null, so MapToDto is never handed null.
                if (model == null) return null;

                return MapToDto(model);
            }
        }

        public IEnumerable<EmailStatusDto> ReadEmailStatusList(string emailAddressFilter)
        {
            using (var dataContext = _dbContextProvider.GetDefaultObjectContext(nameof(EmailStatusRepository) + "." + nameof(ReadEmailStatusList)))
            {
                var emailStatusFactory = new EmailStatusFactory(dataContext);

                var fetchSpec = new FetchSpecification(typeof(EmailStatus));
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("CreatedDateTime", SortDirection.Descending) };
                // The limit applies to the database query: at most 50 rows, the most recent by
                // CreatedDateTime, reach the in-memory sort.
                fetchSpec.FetchLimit = 50;

                // A null or empty filter adds no qualifier, so the latest rows for all addresses
                // come back; otherwise the filter string is passed unchanged as the LIKE operand.
                if (!string.IsNullOrEmpty(emailAddressFilter))
                {
                    fetchSpec.Qualifier = Qualifier.Format("EmailAddress LIKE {0}", emailAddressFilter);
                }

               
                var models = emailStatusFactory.Find(fetchSpec);

                // ToList forces the mapping now, before the context is disposed, because Select
                // alone is deferred.
                var dtoLst = models.Select(MapToDto).ToList();

                //resort with the comparer
                dtoLst.Sort(new EmailStatusDtoComparer());

                return dtoLst;
            }
        }

        /// <summary>
        /// When the status has no linked EmailTracking, the subject and body extracts become empty
        /// strings, not null.
        /// </summary>
        private EmailStatusDto MapToDto(EmailStatus emailStatus)
        {
            var dto = new EmailStatusDto
            {
                EmailStatusUid = emailStatus.EmailStatusUid,
                EmailTrackingUid = emailStatus.EmailTrackingUid,
                EmailAddress = emailStatus.EmailAddress,
                Status = emailStatus.Status,
                StatusExtension = emailStatus.StatusExtension,
                Note = emailStatus.Note,
                SubjectExtract = emailStatus.EmailTracking != null ? emailStatus.EmailTracking.SubjectExtract : string.Empty,
                BodyExtract = emailStatus.EmailTracking != null ? emailStatus.EmailTracking.BodyExtract : string.Empty,
                CreatedDate = emailStatus.CreatedDateTime,
                LastModifiedDate = emailStatus.LastModifiedDate,
                LastModifiedByUid = emailStatus.LastModifiedByUid,
                LastModifiedByName = "To Implement: " + emailStatus.LastModifiedByUid.ToString()


            };

            return dto;
        }

        /// <summary>
        /// Orders rows newest first by CreatedDate, except that within one EmailTrackingUid a
        /// "Sent" row comes before any other row, whatever the dates.
        /// </summary>
        public class EmailStatusDtoComparer : IComparer<EmailStatusDto>
        {
            public int Compare(EmailStatusDto x, EmailStatusDto y)
            {
                int sortOrder = 0; 

                // Example: within one tracking record, x is "Sent" at 09:00 and y has another
                // status at 10:00. This gives sortOrder 1, returned as -1, so x sorts first
                // although it is older.
                if (x.EmailTrackingUid == y.EmailTrackingUid)
                {
                    // When both rows are "Sent", they are ordered by CreatedDate like the others.
                    // The values below are negated on return, so the "Sent" row goes ahead.
                    if(x.Status == "Sent" && y.Status != "Sent")
                    {
                        sortOrder = 1;
                     }
                    else if(y.Status == "Sent" && x.Status != "Sent")
                    {
                        sortOrder = -1;
                    }
                    else
                    {
                        sortOrder = x.CreatedDate.CompareTo(y.CreatedDate);
                    }
                }
                else
                {
                    // Rows of different tracking records compare only by date: x at 09:00 against
                    // y at 10:00 gives -1, returned as 1, so y comes first.
                    sortOrder = x.CreatedDate.CompareTo(y.CreatedDate);
                } 

                // Negating turns ascending CompareTo results into descending order.
                return 0 - sortOrder;
            }
        }
    }
}
