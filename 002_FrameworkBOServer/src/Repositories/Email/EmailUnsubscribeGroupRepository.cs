/*
 * Stores and reads email unsubscribe groups in the app server database, giving callers
 * EmailUnsubscribeGroupDto copies rather than the business objects themselves. Each public method
 * opens its own named object context inside a using block and disposes it before returning, so
 * calls share nothing but the injected context provider. Create checks its arguments with
 * ValidateArgs before anything is written, and both writing methods persist through SaveChanges.
 * Read methods return null when nothing matches. NotificationSendGroup and the stored group Types
 * are converted by integer value in both directions, so the two enums must keep matching numeric
 * values.
 */
using System;
using System.Collections.Generic;
using Neo.Core;
using Neo.Framework;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Repositories.Email;

public class EmailUnsubscribeGroupRepository : IEmailUnsubscribeGroupRepository
{
    private readonly IAppServerDbContext appServerDbContext;

    public EmailUnsubscribeGroupRepository(IAppServerDbContext appServerDbContext)
    {
        this.appServerDbContext = appServerDbContext;
    }

    /// <summary>
    /// Builds a new group under the caller-supplied uid, fills every field and saves it in one
    /// context, then returns the saved values as a DTO.
    /// </summary>
    public EmailUnsubscribeGroupDto Create(
        Guid emailUnsubscribeGroupUid, 
        string name,
        string description,
        NotificationSendGroup notificationSendGroup,
        string referenceId)
    {
        ValidateArgs(
            emailUnsubscribeGroupUid, 
            name,
            description, 
            notificationSendGroup,
            referenceId);

        // The send group is mapped before the context opens, so a conversion exception leaves no
        // context open.
        var emailUnsubscribeGroupType = MapToEmailUnsubscribeGroup(notificationSendGroup);

        using (var objectContext = appServerDbContext.GetDefaultObjectContext("EmailUnsubscribeGroupRepository.Create"))
        {
            var emailUnsubscribeGroup = new EmailUnsubscribeGroupFactory(objectContext)
                .CreateObject(emailUnsubscribeGroupUid);

            emailUnsubscribeGroup.Name = name;
            emailUnsubscribeGroup.Description = description;
            emailUnsubscribeGroup.Type = emailUnsubscribeGroupType;
            emailUnsubscribeGroup.ReferenceId = referenceId;
            objectContext.SaveChanges(true);

            // Mapping happens inside the using block, while the object's context is still alive.
            return MapToDto(emailUnsubscribeGroup);
        }
    }

    /// <summary>
    /// Rejects an empty Guid, the Unknown send group, and a name, description or reference id that
    /// is null or empty by throwing DeveloperException. Strings made only of whitespace pass this
    /// check.
    /// </summary>
    internal static void ValidateArgs(
        Guid emailUnsubscribeGroupUid, 
        string name,
        string description,
        NotificationSendGroup notificationSendGroup,
        string referenceId)
    {
        if (emailUnsubscribeGroupUid == Guid.Empty ||
            string.IsNullOrEmpty(name) ||
            notificationSendGroup == NotificationSendGroup.Unknown ||
            string.IsNullOrEmpty(description) ||
            string.IsNullOrEmpty(referenceId))
        {
            throw new DeveloperException("Invalid Arguments");
        }
    }

    public EmailUnsubscribeGroupDto? Read(Guid emailUnsubscribeGroupUid)
    {
        using (var objectContext = appServerDbContext.GetDefaultObjectContext("EmailUnsubscribeGroupRepository.Read"))
        {
            var emailUnsubscribeGroup = new EmailUnsubscribeGroupFactory(objectContext)
                .FindObject(emailUnsubscribeGroupUid);

            if(emailUnsubscribeGroup is null)
            {
                return null;
            }

            return MapToDto(emailUnsubscribeGroup);
        }
    }

    private static EmailUnsubscribeGroupBase.Types MapToEmailUnsubscribeGroup(NotificationSendGroup notificationSendGroup)
    {
        // The cast goes through the enum's integer value, so a send group of value 3 becomes the
        // Types member with value 3. A value with no matching member is still cast, without an
        // error.
        return (EmailUnsubscribeGroupBase.Types)Convert.ToInt32(notificationSendGroup);
    }

    private static NotificationSendGroup MapToNotificationSendGroup(EmailUnsubscribeGroupBase.Types type)
    {
        return (NotificationSendGroup)Convert.ToInt32(type);
    }

    /// <summary>
    /// Looks the group up by its stored Type rather than by uid, returning null when no group has
    /// that type.
    /// </summary>
    public EmailUnsubscribeGroupDto? ReadByNotificationSendGroup(NotificationSendGroup notificationSendGroup)
    {
        var type = MapToEmailUnsubscribeGroup(notificationSendGroup);

        using (var objectContext = appServerDbContext.GetDefaultObjectContext("EmailUnsubscribeGroupRepository.ReadByReferenceId"))
        {
            var emailUnsubscribeGroupFactory = new EmailUnsubscribeGroupFactory(objectContext);
            // Only the first match is returned, even if several stored groups share the same Type.
            var emailUnsubscribeGroup = emailUnsubscribeGroupFactory.FindFirst("Type = {0}", type);

            if(emailUnsubscribeGroup is null)
            {
                return null;
            }

            return MapToDto(emailUnsubscribeGroup);
        }
    }
    
    public EmailUnsubscribeGroupDto? ReadByReferenceId(string referenceId)
    {
        using (var objectContext = appServerDbContext.GetDefaultObjectContext("EmailUnsubscribeGroupRepository.ReadByReferenceId"))
        {
            var emailUnsubscribeGroupFactory = new EmailUnsubscribeGroupFactory(objectContext);
            // The reference id is passed as a format argument, not joined into the query text.
            // Only the first match is returned.
            var emailUnsubscribeGroup = emailUnsubscribeGroupFactory.FindFirst("ReferenceId = {0}", referenceId);

            if(emailUnsubscribeGroup is null)
            {
                return null;
            }

            return MapToDto(emailUnsubscribeGroup);
        }
    }

    /// <summary>
    /// Loads every stored group and keys each one by its send group, so callers can look groups up
    /// by NotificationSendGroup.
    /// </summary>
    public Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto> ReadList()
    {
        var dictionary = new Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto>();
        using (var objectContext = appServerDbContext.GetDefaultObjectContext("EmailUnsubscribeGroupRepository.ReadList"))
        {
            var result = new EmailUnsubscribeGroupFactory(objectContext).FindAllObjects();

            foreach (var group in result)
            {
                var dto = MapToDto(group);
                // Dictionary.Add throws ArgumentException when two stored groups map to the same
                // send group, so ReadList fails instead of dropping one of them.
                dictionary.Add(dto.NotificationSendGroup, dto);
            }
        }

        return dictionary;    
    }

    /// <summary>
    /// Overwrites only the reference id and saves. The new value is not validated, so null or empty
    /// is written as given.
    /// </summary>
    public void SetReferenceId(Guid emailUnsubscribeGroupUid, string referenceId)
    {
        using (var objectContext = appServerDbContext.GetDefaultObjectContext("EmailUnsubscribeGroupRepository.SetReferenceId"))
        {
            var emailUnsubscribeGroup = new EmailUnsubscribeGroupFactory(objectContext)
                .FindObject(emailUnsubscribeGroupUid);

            if (emailUnsubscribeGroup is null)
            {
                // An unknown uid returns silently, so callers cannot tell a missing group from a
                // successful update.
                return;
            }

            emailUnsubscribeGroup.ReferenceId = referenceId;
            objectContext.SaveChanges(true);
        }
    }

    /// <summary>
    /// Copies the five fields into a new DTO and converts Type back to a send group with the same
    /// integer mapping.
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
}
