/*
 * Creates and reads email tracking records, which hold the listener type and arguments, the
 * request content and the recipient. Creation validates its arguments before opening a context. It
 * then builds the entity under the caller's Guid, saves it and returns a DTO copy. Reads fetch one
 * record by Guid, the most recently modified record for an address, or every record. Each method
 * opens its own object context from the injected provider and disposes it before returning.
 */
using System.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Repositories.Models;
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using Neo.Framework;
using FrameworkBO.MobileNeo;

namespace cyviRix.FrameworkBO.Repositories.Email
{
    /// <summary>
    /// EmailTracking Repository
    /// </summary>
    public class EmailTrackingRepository : IEmailTrackingRepository
    {
        private readonly IDBContextProvider _dbContextProvider;

        public EmailTrackingRepository(IDBContextProvider dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        /// <summary>
        /// The subject and body extracts and emailName are saved as given; only the values tested
        /// in ValidateArgs must be non-empty.
        /// </summary>
        public EmailTrackingDto CreateEmailTracking(Guid emailTrackingUid,
                                            string listenerAqn,
                                            string listenerArgs,
                                            string subjectExtract,
                                            string bodyExtract,
                                            string requestContent,
                                            string emailName,
                                            string emailAddress)
        {
            //validate args
            ValidateArgs(emailTrackingUid, listenerAqn, listenerArgs, requestContent, emailName, emailAddress);


            // Validation has already passed here, so a rejected call never opens a context or
            // writes a row.
            using (var dataContext = _dbContextProvider.GetDefaultObjectContext(nameof(EmailTrackingRepository) + "." + nameof(CreateEmailTracking)))
            {
                var emailTrackingFactory = new EmailTrackingFactory(dataContext);
                var model = emailTrackingFactory.CreateObject(emailTrackingUid);

                model.ListenerAqn = listenerAqn;
                model.ListenerArgs = listenerArgs;
                model.SubjectExtract = subjectExtract;
                model.BodyExtract = bodyExtract;
                model.RequestContent = requestContent;
                model.EmailName = emailName;
                model.EmailAddress = emailAddress;

                // The DTO is mapped after the save, from the same entity.
                dataContext.SaveChanges(true, 30);

                return MapToDto(model);
            }
        }

        /// <summary>
        /// Throws DeveloperException when the Guid is empty or when listenerAqn, listenerArgs,
        /// requestContent or emailAddress is null or empty. emailName is received but not tested.
        /// The method is internal static, so other code in the assembly can run the same check
        /// without an instance.
        /// </summary>
        internal static void ValidateArgs(Guid emailTrackingUid, string listenerAqn, string listenerArgs, string requestContent, 
                                            string emailName, string emailAddress )
        {
            if (emailTrackingUid == Guid.Empty 
                || String.IsNullOrEmpty(listenerAqn)
                || String.IsNullOrEmpty(listenerArgs)
                || String.IsNullOrEmpty(requestContent)
                || String.IsNullOrEmpty(emailAddress))
            {
                throw new Framework.Exceptions.DeveloperException("Invalid Arguments");
            }

        }

        /// <summary>
        /// ReadEmailTracking
        /// </summary>
        /// <param name="emailTrackingUid"></param>
        /// <returns></returns>
        public EmailTrackingDto ReadEmailTracking(Guid emailTrackingUid)
        {
            using (var dataContext = _dbContextProvider.GetDefaultObjectContext(nameof(EmailTrackingRepository) + "." + nameof(ReadEmailTracking)))
            {
                var emailTrackingFactory = new EmailTrackingFactory(dataContext);

                var model = emailTrackingFactory.FindObject(emailTrackingUid);

                // An unknown Guid returns null.
                return model == null ? null : MapToDto(model);
            }
        }

        /// <summary>
        /// ReadEmailTrackingLastRecord
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        public EmailTrackingDto ReadEmailTrackingLastRecord(string emailAddress)
        {
            using (var dataContext = _dbContextProvider.GetDefaultObjectContext(nameof(EmailTrackingRepository) + "." + nameof(ReadEmailTrackingLastRecord)))
            {
                var emailTrackingFactory = new EmailTrackingFactory(dataContext);

                var fetchSpec = new FetchSpecification(typeof(EmailTracking));
                fetchSpec.Qualifier = Qualifier.Format("EmailAddress={0}", emailAddress);
                // Sorting by LastModifiedDate descending makes FindFirst return the most recently
                // modified record for the address, or null when there is none.
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("LastModifiedDate", SortDirection.Descending) };

                var model = emailTrackingFactory.FindFirst(fetchSpec);

                return model == null ? null : MapToDto(model);
            }
        }

        /// <summary>
        /// ReadEmailTrackingList
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public IEnumerable<EmailTrackingDto> ReadEmailTrackingList(string filter)
        {
            using (var dataContext = _dbContextProvider.GetDefaultObjectContext(nameof(EmailTrackingRepository) + "." + nameof(ReadEmailTrackingList)))
            {
                var emailTrackingFactory = new EmailTrackingFactory(dataContext);

                // Every record is loaded and mapped, with no qualifier and no limit on the count.
                var models = emailTrackingFactory.FindAllObjects();

                // ToList completes the mapping before the context is disposed; a lazy Select would
                // read the entities only after disposal.
                return models.Select(MapToDto).ToList();
            }
        }


        /// <summary>
        /// Copies every stored field, including LastModifiedDate, the value the last-record query
        /// sorts on.
        /// </summary>
        private static EmailTrackingDto MapToDto(EmailTracking emailTracking)
        {
            var dto = new EmailTrackingDto
            {
                EmailTrackingUid = emailTracking.EmailTrackingUid,
                ListenerAqn = emailTracking.ListenerAqn,
                ListenerArgs = emailTracking.ListenerArgs,
                SubjectExtract = emailTracking.SubjectExtract,
                BodyExtract = emailTracking.BodyExtract,
                RequestContent = emailTracking.RequestContent,

                EmailName = emailTracking.EmailName,
                EmailAddress = emailTracking.EmailAddress,

                LastModifiedDate = emailTracking.LastModifiedDate,
            };

            return dto;
        }
    }
}
