/*
 * Decides whether a homepage UI configuration item may be deleted, and deletes it when it may.
 * CanDeleteItem runs its checks in a fixed order: system permission, group assignment, user
 * setting assignment, per-person restriction, and finally whether the row still exists. Each
 * blocked case returns early with a status and a message. DeleteItem always reruns CanDeleteItem
 * first and goes on only on Success. It then hands the removal to the injected homepage UI
 * configuration service and writes an audit entry when that succeeds. Both methods read the
 * behavior record from the inherited FindControlBehavior.
 */
using System;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using cyviRix.FrameworkBO.Interfaces.Configuration;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlHomepageConfigurationService : FindControlBaseService
    {
        /// <summary>
        /// Does the actual removal in DeleteItem. CanDeleteItem never touches it, so the checks
        /// there have no side effects.
        /// </summary>
        private readonly IHomepageUIConfigurationService _homepageUiConfigurationService;

        public FindControlHomepageConfigurationService(
            FindControlBaseServiceDependencies dependencies,
            IHomepageUIConfigurationService homepageUiConfigurationService
        ) : base(dependencies)
        {
            _homepageUiConfigurationService = homepageUiConfigurationService;
        }

        public override CommandResult<FindControlDeleteItemResultDto> CanDeleteItem(ObjectContext objectContext,
            Guid userId,
            Guid itemId)
        {
            var find = FindControlBehavior;
            // The result starts as Success, and each blocking check below overwrites both the
            // message and the status before it returns.
            var canDeleteItemResultDto = new FindControlDeleteItemResultDto
            {
                ItemId = itemId,
                ResultMessage = string.Empty,
                DeleteItemStatus = FindControlDeleteItemStatus.Success
            };

            // The permission check runs before any reference lookups, so a denied item never
            // reaches them. The message supplied by the permission service is used when it is
            // non-empty; otherwise a generic "Unable to delete ..." text is used.
            if (!_findControlSystemPermissionsService.IsDeleteAllowed(objectContext, find, itemId, out var deleteNotAllowedMessage)) 
            {
                canDeleteItemResultDto.ResultMessage = !string.IsNullOrEmpty(deleteNotAllowedMessage)
                    ? deleteNotAllowedMessage
                    : $"Unable to delete {find.Name} item.";
                canDeleteItemResultDto.DeleteItemStatus = FindControlDeleteItemStatus.Failed;
                // Blocked outcomes are still wrapped in CommandResult.Success, so callers must
                // read DeleteItemStatus rather than the command outcome.
                return CommandResult.Success(canDeleteItemResultDto);
            }

            var itemToBeDeletedName = string.Empty;
            // The name is used only in messages. When the entity has no Name column, or the value
            // is empty, it falls back to the behavior name; for example, a behavior named
            // "Homepage" gives "Homepage item".
            var entityObjectToBeDeleted = GetEntityObject(objectContext, find, itemId);
            if (entityObjectToBeDeleted.EntityMap.Contains("Name"))
            {
                itemToBeDeletedName = entityObjectToBeDeleted.GetProperty("Name").ToString();
            }

            if (string.IsNullOrEmpty(itemToBeDeletedName))
            {
                itemToBeDeletedName = $"{find.Name} item";
            }

            // Any group row whose GroupUIConfigurationUid equals this item id blocks the delete
            // with InUse.
            if (new RelUserPRMGroupUIConfigurationFactory(objectContext)
                .FindFirst("GroupUIConfigurationUid = {0}", itemId) != null)
            {
                canDeleteItemResultDto.ResultMessage =
                    $"\"{itemToBeDeletedName}\" is in use and cannot be deleted.";
                canDeleteItemResultDto.DeleteItemStatus = FindControlDeleteItemStatus.InUse;
                return CommandResult.Success(canDeleteItemResultDto);
            }

            // The pattern match binds the first matching setting so that its Name can appear in
            // the message.
            if (new ListUserSettingFactory(objectContext)
                .FindFirst("HomepageConfigurationUid = {0}", itemId) is ListUserSetting assignedUserSetting)
            {
                canDeleteItemResultDto.ResultMessage =
                    $"\"{itemToBeDeletedName}\" is assigned to the User Setting \"{assignedUserSetting.Name}\" and cannot be deleted.";
                canDeleteItemResultDto.DeleteItemStatus = FindControlDeleteItemStatus.InUse;
                return CommandResult.Success(canDeleteItemResultDto);
            }

            var fclhObject = new ListGroupUIConfigurationFactory(objectContext).FindObject(itemId);
            if (fclhObject != null)
            {
                var canOnlyDeleteForPerson = fclhObject.RestrictedToPersonUid;
                // Guid.Empty means the item is not restricted. Otherwise only that person may
                // delete it; for example, if RestrictedToPersonUid is A and userId is B, the
                // result is InUse.
                if (canOnlyDeleteForPerson != Guid.Empty && canOnlyDeleteForPerson != userId)
                {
                    canDeleteItemResultDto.ResultMessage =
                        $"\"{itemToBeDeletedName}\" is restricted to another user and cannot be deleted.";
                    canDeleteItemResultDto.DeleteItemStatus = FindControlDeleteItemStatus.InUse;
                    return CommandResult.Success(canDeleteItemResultDto);
                }
            }
            else
            {
                // A missing row reports Failed rather than InUse, because there is nothing left to
                // delete.
                canDeleteItemResultDto.ResultMessage =
                    $"\"{itemToBeDeletedName}\" has already been deleted.";
                canDeleteItemResultDto.DeleteItemStatus = FindControlDeleteItemStatus.Failed;
                return CommandResult.Success(canDeleteItemResultDto);
            }

            canDeleteItemResultDto.ResultMessage = !string.IsNullOrEmpty(itemToBeDeletedName)
                ? $"\"{itemToBeDeletedName}\" can be deleted."
                : $"{find.Name} item can be deleted.";
            canDeleteItemResultDto.DeleteItemStatus = FindControlDeleteItemStatus.Success;
            return CommandResult.Success(canDeleteItemResultDto);
        }

        public override CommandResult<FindControlDeleteItemResultDto> DeleteItem(ObjectContext objectContext, Guid userId,
            Guid itemId)
        {
            // Rerunning every check means a direct delete request can't skip them. Any non-Success
            // result goes back unchanged.
            var deleteItemResult = CanDeleteItem(objectContext, userId, itemId);
            if (deleteItemResult.Result.DeleteItemStatus != FindControlDeleteItemStatus.Success)
            {
                return deleteItemResult;
            }

            var find = FindControlBehavior;

            var itemToBeDeletedName = string.Empty;
            // The name is read again without the fallback, so an empty name here selects the
            // generic success message below.
            var entityObjectToBeDeleted = GetEntityObject(objectContext, find, itemId);
            if (entityObjectToBeDeleted.EntityMap.Contains("Name"))
            {
                itemToBeDeletedName = entityObjectToBeDeleted.GetProperty("Name").ToString();
            }

            var deletionResult = _homepageUiConfigurationService.Delete(objectContext, itemId);
            if (deletionResult.IsSuccess)
            {
                deleteItemResult.Result.ResultMessage = !string.IsNullOrEmpty(itemToBeDeletedName)
                    ? $"\"{itemToBeDeletedName}\" was deleted successfully."
                    : $"{find.Name} item was deleted successfully.";
                deleteItemResult.Result.DeleteItemStatus = FindControlDeleteItemStatus.Deleted;
                // The audit entry is written only after the service reports success.
                WriteDeleteAuditEntry(itemToBeDeletedName, itemId);
            }
            else
            {
                deleteItemResult.Result.DeleteItemStatus = FindControlDeleteItemStatus.Failed;
                // On failure, the service's validation messages replace the text that
                // CanDeleteItem set.
                deleteItemResult.Result.ResultMessage = deletionResult.GetValidationResultErrorMessages();
            }

            return deleteItemResult;
        }
    }
}
