/*
 * Writes and reads status records that follow a tracked email per recipient, returning
 * EmailStatusDto objects. Each public method opens its own named object context, works on
 * EmailStatus objects through EmailStatusFactory and maps them with MapToDto before the context is
 * disposed. The list query lets the database pick at most 50 records, newest first. It then
 * re-sorts them in memory with the nested EmailStatusDtoComparer, so that within one tracking uid
 * a "Sent" entry comes ahead of the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Server.Repositories.Email
{
    public class EmailStatusRepository : IEmailStatusRepository
    {
        private readonly IAppServerDbContext appServerDbContext;

        public EmailStatusRepository(IAppServerDbContext appServerDbContext)
        {
            this.appServerDbContext = appServerDbContext;
        }

        public EmailStatusDto CreateEmailStatus(
            Guid emailStatusUid, 
            Guid emailTrackingUid,
            string emailAddress, 
            string status,
            string statusExtension, 
            string note,
            Guid modifiedByUid,
            DateTime? dateTimeOverride = null)
        {
            using (var objectContext = appServerDbContext.GetDefaultObjectContext($"{nameof(EmailStatusRepository)}.{nameof(CreateEmailStatus)}"))
            {
                var factory = new EmailStatusFactory(objectContext);
                var result = factory.CreateObject(emailStatusUid);
                result.EmailStatusUid = emailStatusUid;
                result.EmailTrackingUid = emailTrackingUid;
                result.EmailAddress = emailAddress;
                result.Status = status;
                result.StatusExtension = statusExtension;
                result.Note = note;
                result.LastModifiedByUid = modifiedByUid;

                // CreatedDateTime is replaced only when dateTimeOverride has a value; otherwise
                // the factory's value stays.
                if (dateTimeOverride.HasValue)
                {
                    result.CreatedDateTime = dateTimeOverride.Value;
                }

                objectContext.SaveChanges();
                return MapToDto(result);
            }
        }

        public EmailStatusDto ReadEmailStatus(Guid emailStatusUid)
        {
            using (var objectContext = appServerDbContext.GetDefaultObjectContext($"{nameof(EmailStatusRepository)}.{nameof(ReadEmailStatus)}"))
            {
                var result = new EmailStatusFactory(objectContext).FindObject(emailStatusUid);
                if (result == null)
                {
                    return null;
                }
                return MapToDto(result);
            }
        }

        public IEnumerable<EmailStatusDto> ReadEmailStatusList(string emailAddressFilter)
        {
            using var objectContext = appServerDbContext.GetDefaultObjectContext($"{nameof(EmailStatusRepository)}.{nameof(ReadEmailStatusList)}");
            
            var factory = new EmailStatusFactory(objectContext);
            // The database returns only the 50 most recent rows by CreatedDateTime, so older rows
            // are never fetched, whatever the in-memory sort does afterwards.
            var fs = new FetchSpecification(typeof(EmailStatus))
            {
                SortOrderings = new[] { new PropertyComparer("CreatedDateTime", SortDirection.Descending) },
                FetchLimit = 50
            };

            // A null or empty filter adds no qualifier, so the 50 newest statuses for all
            // addresses come back. Otherwise the filter text goes unchanged into LIKE, and any
            // pattern characters must come from the caller.
            if (!string.IsNullOrEmpty(emailAddressFilter))
            {
                fs.Qualifier = Qualifier.Format("EmailAddress LIKE {0}", emailAddressFilter);
            }
            
            var result = factory.Find(fs)
                .Select(MapToDto)
                .ToList();
            
            // Example: for one tracking uid, Sent at 10:00 and Opened at 10:05 compare as 1 before
            // negation. Sent is therefore listed first even though it is older. Rows with
            // different tracking uids fall back to newest first.
            result.Sort(new EmailStatusDtoComparer());

            return result;
        }

        private EmailStatusDto MapToDto(EmailStatus emailStatus)
        {
            // Subject and body extracts come from the linked EmailTracking, and are empty strings
            // when no tracking is linked.
            return new()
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
                LastModifiedByName = $"To Implement: {emailStatus.LastModifiedByUid.ToString()}"
            };
        }

        /// <summary>
        /// Negates an ascending comparison to get newest first. Within one tracking uid, "Sent" is
        /// treated as greater so it leads after negation. Two "Sent" entries for the same email
        /// are ordered by CreatedDate like the others.
        /// </summary>
        public class EmailStatusDtoComparer : IComparer<EmailStatusDto>
        {
            public int Compare(EmailStatusDto x, EmailStatusDto y)
            {
                var result = 0;
                // Status only matters when both rows share a tracking uid; across uids only the
                // creation time counts. The "Sent" check is an exact, case-sensitive string match.
                if(x.EmailTrackingUid == y.EmailTrackingUid)
                {
                    if (x.Status == "Sent" && y.Status != "Sent")
                    {
                        result = 1;
                    }
                    else if (y.Status == "Sent" && x.Status != "Sent")
                    {
                        result = -1;
                    }
                    else
                    {
                        result = x.CreatedDate.CompareTo(y.CreatedDate);
                    }
                }
                else
                {
                    result = x.CreatedDate.CompareTo(y.CreatedDate);
                }

                // Subtracting from zero turns the ascending result into a descending one, and
                // equal inputs still return 0.
                return 0 - result;
            }
        }
    }
}
