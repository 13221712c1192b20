/*
 * Stores and reads email unsubscribe groups, each matched by integer value to a
 * NotificationSendGroup and carrying a reference id. Creation checks its arguments, converts the
 * send group to the entity's Types enum, saves a new row and returns a DTO. Reads find a group by
 * Guid, by type or by reference id, or load all groups into a dictionary keyed by send group.
 * Every method opens its own object context from the injected provider and disposes it before
 * returning.
 */
using System.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Repositories.Models;
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using FrameworkBO.MobileNeo;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Repositories.Email
{
    public class EmailUnsubscribeGroupRepository : IEmailUnsubscribeGroupRepository
    {
        #region Properties

        /// <summary>
        /// This is the only state; each call asks it for a new context, so an instance keeps no
        /// context between calls.
        /// </summary>
        private readonly IDBContextProvider _dbContextProvider;
        #endregion

        #region Constructor
        public EmailUnsubscribeGroupRepository(IDBContextProvider dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        } 
        #endregion

        #region Interface Methods
        public EmailUnsubscribeGroupDto Create(Guid emailUnsubscribeGroupUid, string name, string description, NotificationSendGroup notificationSendGroup, string referenceId)
        {
            // Validation runs before the type conversion and before any context opens, so bad
            // input throws DeveloperException and writes nothing.
            ValidateArgs(emailUnsubscribeGroupUid, name, description, notificationSendGroup, referenceId);
            var type = MapToEmailUnsubscribeGroup(notificationSendGroup);

            using (var dataContext = _dbContextProvider.GetDefaultObjectContext(nameof(EmailUnsubscribeGroupRepository) + "." + nameof(Create)))
            {
                var factory = new EmailUnsubscribeGroupFactory(dataContext);
                var model = factory.CreateObject(emailUnsubscribeGroupUid);
                model.Name = name;
                model.Description = description;
                model.Type = type;
                model.ReferenceId = referenceId;          

                dataContext.SaveChanges(true, 30);

                return MapToDto(model);
            }
        }

        /// <summary>
        /// Rejects an empty Guid, NotificationSendGroup.Undefined, and a null or empty name,
        /// description or referenceId.
        /// </summary>
        internal static void ValidateArgs(Guid emailUnsubscribeGroupUid, string name, string description, NotificationSendGroup notificationSendGroup, string referenceId)
        {
            if (emailUnsubscribeGroupUid == Guid.Empty
                || String.IsNullOrEmpty(name) 
                || notificationSendGroup == NotificationSendGroup.Undefined
                || String.IsNullOrEmpty(description)
                || String.IsNullOrEmpty(referenceId))
            {
                throw new DeveloperException("Invalid Arguments");
            }
        }

        public EmailUnsubscribeGroupDto Read(Guid emailUnsubscribeGroupUid)
        {
            using (var db = _dbContextProvider.GetDefaultObjectContext(nameof(EmailUnsubscribeGroupRepository) + "." + nameof(Read)))
            {
                var factory = new EmailUnsubscribeGroupFactory(db);
                var model = factory.FindObject(emailUnsubscribeGroupUid);
                return model == null ? null : MapToDto(model);
            }
        }
        
        private static EmailUnsubscribeGroupBase.Types MapToEmailUnsubscribeGroup(NotificationSendGroup notificationSendGroup)
        {
            // Converts by underlying integer value: a send group whose value is 2 becomes the
            // Types member whose value is 2. A value with no matching member is still cast without
            // error.
            return (EmailUnsubscribeGroupBase.Types)Convert.ToInt32(notificationSendGroup);
        }

        /// <summary>
        /// The same integer conversion in the other direction, used when building DTOs.
        /// </summary>
        private static NotificationSendGroup MapToNotificationSendGroup(EmailUnsubscribeGroupBase.Types type)
        {
            // Every value converts from one type to another
            return (NotificationSendGroup)Convert.ToInt32(type);
        }

        public EmailUnsubscribeGroupDto ReadByNotificationSendGroup(NotificationSendGroup notificationSendGroup)
        {
            var type = MapToEmailUnsubscribeGroup(notificationSendGroup);

            using (var db = _dbContextProvider.GetDefaultObjectContext(nameof(EmailUnsubscribeGroupRepository) + "." + nameof(ReadByReferenceId)))
            {
                var factory = new EmailUnsubscribeGroupFactory(db);
                // Returns the first group whose Type matches, or null if none does.
                var model = factory.FindFirst("Type = {0}", type);

                return model == null ? null : MapToDto(model);
            }
        }

        public EmailUnsubscribeGroupDto ReadByReferenceId(string referenceId)
        {
            using (var db = _dbContextProvider.GetDefaultObjectContext(nameof(EmailUnsubscribeGroupRepository) + "." + nameof(ReadByReferenceId)))
            {
                var factory = new EmailUnsubscribeGroupFactory(db);
                // Matches ReferenceId exactly and returns the first match, or null.
                var model = factory.FindFirst("ReferenceId = {0}", referenceId);

                return model == null ? null : MapToDto(model);
            }
        }

        /// <summary>
        /// The dictionary is built inside the context and returned after disposal; an empty table
        /// gives an empty dictionary.
        /// </summary>
        public Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto> ReadList()
        {
            Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto> lst = new Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto>();

            using (var db = _dbContextProvider.GetDefaultObjectContext(nameof(EmailUnsubscribeGroupRepository) + "." + nameof(ReadList)))
            {
                var factory = new EmailUnsubscribeGroupFactory(db);
                var groupList = factory.FindAllObjects();
                foreach (var emailUnsubscribeGroup in groupList)
                {
                    EmailUnsubscribeGroupDto dto = MapToDto(emailUnsubscribeGroup);
                    // Dictionary.Add throws ArgumentException if two stored groups map to the same
                    // send group, so this succeeds only while the table holds one group per type.
                    lst.Add(dto.NotificationSendGroup, dto);
                }

            }

            return lst;
        }

        /// <summary>
        /// Unlike Create, the new referenceId is not validated, so it may be null or empty. An
        /// unknown Guid leaves everything unchanged and reports nothing.
        /// </summary>
        public void SetReferenceId(Guid emailUnsubscribeGroupUid, string referenceId)
        {
            using (var dataContext = _dbContextProvider.GetDefaultObjectContext(nameof(EmailUnsubscribeGroupRepository) + "." + nameof(SetReferenceId)))
            {
                var factory = new EmailUnsubscribeGroupFactory(dataContext);
                var unsubscribeGroup = factory.FindObject(emailUnsubscribeGroupUid);

                if (unsubscribeGroup == null)
                    return;

                unsubscribeGroup.ReferenceId = referenceId;
                dataContext.SaveChanges(true, 30);
            }
        }

        #endregion
        #region Privates
        /// <summary>
        /// Internal static, so other code in the assembly can map an entity without an instance;
        /// Type is converted back to NotificationSendGroup here.
        /// </summary>
        internal static EmailUnsubscribeGroupDto MapToDto(EmailUnsubscribeGroup emailUnsubscribeGroup)
        {
            return new EmailUnsubscribeGroupDto
            {
                EmailUnsubscribeGroupUid = emailUnsubscribeGroup.EmailUnsubscribeGroupUid,
                Name = emailUnsubscribeGroup.Name,
                Description = emailUnsubscribeGroup.Description,
                NotificationSendGroup = MapToNotificationSendGroup(emailUnsubscribeGroup.Type),
                ReferenceId = emailUnsubscribeGroup.ReferenceId
            };
        }
        #endregion
    }
}
