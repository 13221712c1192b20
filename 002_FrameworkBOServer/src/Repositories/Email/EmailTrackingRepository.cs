/*
 * Creates and reads email tracking records, each holding the listener type and arguments, subject
 * and body extracts, the request content and the recipient. CreateEmailTracking checks its
 * arguments with ValidateArgs before any object context is opened, then creates, fills and saves
 * one EmailTracking and returns it as an EmailTrackingDto. The read methods look up a record by
 * uid, find the most recently modified record for an address, or return every record. Each uses
 * its own named context and the shared static MapToDto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;


namespace FrameworkBO.Server.Repositories.Email
{
    public class EmailTrackingRepository : IEmailTrackingRepository
    {
        private readonly IAppServerDbContext appServerDbContext;

        public EmailTrackingRepository(IAppServerDbContext appServerDbContext)
        {
            this.appServerDbContext = appServerDbContext;
        }
        
        public EmailTrackingDto CreateEmailTracking(
            Guid emailTrackingUid, 
            string listenerAqn,
            string listenerArgs, 
            string subjectExtract, 
            string bodyExtract,
            string requestContent,
            string emailName,
            string emailAddress)
        {
            // Validation runs first, so an invalid call throws before a context is opened and
            // nothing is written.
            ValidateArgs(emailTrackingUid, listenerAqn, listenerArgs, requestContent, emailName, emailAddress);

            using (var objectContext = appServerDbContext.GetDefaultObjectContext($"{nameof(EmailTrackingRepository)}.{nameof(CreateEmailTracking)}"))
            {
                var factory = new EmailTrackingFactory(objectContext);
                // The caller supplies the uid. subjectExtract and bodyExtract are not validated
                // and are stored as given, including null.
                var et = factory.CreateObject(emailTrackingUid);
                et.ListenerAqn = listenerAqn;
                et.ListenerArgs = listenerArgs;
                et.SubjectExtract = subjectExtract;
                et.BodyExtract = bodyExtract;
                et.RequestContent = requestContent;
                et.EmailName = emailName;
                et.EmailAddress = emailAddress;

                objectContext.SaveChanges();
                return MapToDto(et);
            }
        }

        /// <summary>
        /// Internal and static, so other code in the assembly can run the same check without a
        /// repository instance. It throws DeveloperException for an empty uid, or for a null or
        /// empty listenerAqn, listenerArgs, requestContent or emailAddress. emailName is accepted
        /// but not checked.
        /// </summary>
        internal static void ValidateArgs(Guid emailTrackingUid, string listenerAqn, string listenerArgs, string requestContent, string emailName,
            string emailAddress)
        {
            if (emailTrackingUid == Guid.Empty
                || string.IsNullOrEmpty(listenerAqn)
                || string.IsNullOrEmpty(listenerArgs)
                || string.IsNullOrEmpty(requestContent)
                || string.IsNullOrEmpty(emailAddress))
            {
                throw new DeveloperException("Invalid Arguments");
            }
        }

        public EmailTrackingDto ReadEmailTracking(Guid emailTrackingUid)
        {
            using (var objectContext = appServerDbContext.GetDefaultObjectContext($"{nameof(EmailTrackingRepository)}.{nameof(ReadEmailTracking)}"))
            {
                var emailTracking = new EmailTrackingFactory(objectContext).FindObject(emailTrackingUid);

                // An unknown uid gives null.
                return emailTracking == null ? null : MapToDto(emailTracking);
            }
        }

        public EmailTrackingDto ReadEmailTrackingLastRecord(string emailAddress)
        {
            using var objectContext = appServerDbContext.GetDefaultObjectContext($"{nameof(EmailTrackingRepository)}.{nameof(ReadEmailTrackingLastRecord)}");
            
            var factory = new EmailTrackingFactory(objectContext);
            var fs = new FetchSpecification(typeof(EmailTracking));
            
            // The address must match exactly. Sorting by LastModifiedDate descending makes
            // FindFirst return the most recently modified record, or null when the address has
            // none.
            fs.Qualifier = Qualifier.Format("EmailAddress={0}", emailAddress);
            fs.SortOrderings = new[] { new PropertyComparer("LastModifiedDate", SortDirection.Descending) };

            var emailTracking = factory.FindFirst(fs);

            return emailTracking == null ? null : MapToDto(emailTracking);
        }    

        public IEnumerable<EmailTrackingDto> ReadEmailTrackingList(string filter)
        {
            using (var objectContext = appServerDbContext.GetDefaultObjectContext($"{nameof(EmailTrackingRepository)}.{nameof(ReadEmailTrackingList)}"))
            {
                // Every tracking record is loaded and mapped. ToList runs inside the using block
                // so the Select finishes before the context is disposed, instead of running lazily
                // afterwards.
                var emailTrackingList = new EmailTrackingFactory(objectContext).FindAllObjects();

                return emailTrackingList.Select(MapToDto).ToList();
            }
        }

        /// <summary>
        /// Static because it reads only the EmailTracking passed in. It copies the fields set in
        /// CreateEmailTracking plus LastModifiedDate.
        /// </summary>
        private static EmailTrackingDto MapToDto(EmailTracking emailTracking)
        {
            return new()
            {
                EmailTrackingUid = emailTracking.EmailTrackingUid,
                ListenerAqn = emailTracking.ListenerAqn,
                ListenerArgs = emailTracking.ListenerArgs,
                SubjectExtract = emailTracking.SubjectExtract,
                BodyExtract = emailTracking.BodyExtract,
                RequestContent = emailTracking.RequestContent,
                EmailName = emailTracking.EmailName,
                EmailAddress = emailTracking.EmailAddress,
                LastModifiedDate = emailTracking.LastModifiedDate
            };
        }
    }
}
