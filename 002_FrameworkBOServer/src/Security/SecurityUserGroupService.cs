/*
 * Reads and replaces per-object security settings: the permission mask of a security view, and the
 * list of users and user groups granted rights on an object. Every method works in an
 * ObjectContext the caller supplies, and no method here saves it, so deletions and new rows stay
 * pending until the caller saves. An update first validates the incoming entries, then marks all
 * existing entries for the object for deletion and creates one new entry per DTO. It chooses the
 * user-group or user column for each entry by looking the id up among user groups. Reading maps
 * each stored entry back into the DTO shape that the update takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Security;
using AppService.Frameworks.Core.Extensions;
using FrameworkBO.Server.Interfaces.Security;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.Security
{
    public class SecurityUserGroupService : ISecurityUserGroupService
    {
        /// <summary>
        /// Finds at most one security permission view row by Uid and returns null when there is
        /// none. Each flag of its PermissionMask is copied into the matching Is...Allowed property.
        /// </summary>
        public SecurityPermissionsDto GetSecurityPermissions(
            ObjectContext oc,
            Guid objectUid
        )
        {
            ViewSecurityPermission securityPermission = new ViewSecurityPermissionFactory(
                oc
            ).FindUnique("Uid={0}", objectUid);

            if (securityPermission == null)
            {
                return null;
            }

            return new SecurityPermissionsDto()
            {
                ObjectUid = securityPermission.Uid,
                PermissionName = securityPermission.Name,
                IsAllowed = securityPermission.PermissionMask.Allow,
                IsCreateAllowed = securityPermission.PermissionMask.New,
                IsDeleteAllowed = securityPermission.PermissionMask.Delete,
                IsModifyAllowed = securityPermission.PermissionMask.Modify,
                IsSelectAllowed = securityPermission.PermissionMask.Select,
                IsUserDefinedOnlyAllowed = securityPermission.PermissionMask.UserDefined,
                IsReadOnlyAllowed = securityPermission.PermissionMask.ReadOnly,
                IsCompleteAllowed = securityPermission.PermissionMask.Complete,
                IsOverrideAllowed = securityPermission.PermissionMask.Override,
                IsEveryoneFiltersAllowed = securityPermission.PermissionMask.EveryoneFilters,
                IsWarnAllowed = securityPermission
                    .PermissionMask
                    .Warn,
            };
        }

        /// <summary>
        /// Returns the object's entries sorted by Name ascending, each passed through the DTO
        /// mapper. An object with no entries gives an empty list, not null.
        /// </summary>
        public IEnumerable<SecurityUserGroupDto> GetSecurityUsersAndUserGroups(
            ObjectContext oc,
            Guid objectUid
        )
        {
            List<SecurityUserGroupDto> securityUserGroups = new List<SecurityUserGroupDto>();

            SecurityUserGroupFactory factory = new SecurityUserGroupFactory(
                oc
            );

            FetchSpecification fetchSpecification = new FetchSpecification(factory.EntityMap)
            {
                Qualifier = Qualifier.Format(
                    "ObjectUid = {0}",
                    objectUid
                ),
                SortOrderings = new PropertyComparer[]
                {
                    new PropertyComparer(
                        "Name",
                        SortDirection.Ascending
                    ),
                },
            };

            foreach (
                SecurityUserGroup securityUserGroup in factory
                .Find(
                    fetchSpecification
                )
            )
            {
                securityUserGroups.Add(
                    MapSecurityUserGroupToSecurityUserGroupDto(
                        securityUserGroup
                    )
                );
            }

            return securityUserGroups;
        }

        /// <summary>
        /// Replaces the object's entries as a whole: every existing entry for objectUid is deleted,
        /// whatever securityUserGroups holds. A null or empty list passes validation, so it removes
        /// every entry and adds none. If any entry has an empty id, it returns false with an error
        /// message and changes nothing. validationErrors is always assigned, and it is empty on
        /// success.
        /// </summary>
        public bool UpdateSecurityUsersAndUserGroups(
            ObjectContext oc,
            Guid securityUid,
            Guid? parentObjectUid,
            string
            objectName,
            Guid objectUid,
            List<SecurityUserGroupDto> securityUserGroups,
            out List<string> validationErrors
        )
        {
            validationErrors = new List<string>();

            if (
                !ValidateSecurityUserGroups(
                    securityUserGroups,
                    validationErrors
                )
            )
            {
                return false;
            }

            // Deletion runs before insertion, so the object ends up with only the entries passed
            // in and none left from before.
            DeleteExistingUserSecurityGroupRows(
                oc,
                objectUid
            );
            InsertUserSecurityGroupRows(
                oc,
                securityUid,
                parentObjectUid,
                objectName,
                objectUid,
                securityUserGroups
            );

            return true;
        }

        /// <summary>
        /// Uses the user id when UserPRMUid yields a value through AsNullable and falls back to
        /// UserGroupUid otherwise, so both kinds share UserOrUserGroupId. Ten mask flags map to
        /// Is...Selected properties; UserDefined is not read.
        /// </summary>
        private SecurityUserGroupDto
        MapSecurityUserGroupToSecurityUserGroupDto(
            SecurityUserGroup sug
        )
        {
            SecurityUserGroupDto securityUserGroupDto = new SecurityUserGroupDto()
            {
                SecurityUserGroupId = sug
                    .SecurityUserGroupUid,
            };

            securityUserGroupDto.UserOrUserGroupId = sug
                .UserPRMUid.AsNullable()
                .HasValue
                ? sug.UserPRMUid
                : sug.UserGroupUid;
            securityUserGroupDto.IsReadOnlySelected = sug
                .Permission
                .ReadOnly;
            securityUserGroupDto.IsNewSelected = sug.Permission.New;
            securityUserGroupDto.IsModifySelected = sug
                .Permission
                .Modify;
            securityUserGroupDto.IsDeleteSelected = sug
                .Permission
                .Delete;
            securityUserGroupDto.IsAllowSelected = sug
                .Permission
                .Allow;
            securityUserGroupDto.IsCompleteSelected = sug
                .Permission
                .Complete;
            securityUserGroupDto.IsOverrideSelected = sug
                .Permission
                .Override;
            securityUserGroupDto.IsEveryoneFiltersSelected = sug
                .Permission
                .EveryoneFilters;
            securityUserGroupDto.IsSelectSelected = sug
                .Permission
                .Select;
            securityUserGroupDto.IsWarnSelected = sug
                .Permission
                .Warn;

            return securityUserGroupDto;
        }

        /// <summary>
        /// Stops at the first entry with an empty UserOrUserGroupId, so a list with three such
        /// entries still yields one message. A null list counts as valid.
        /// </summary>
        private bool ValidateSecurityUserGroups(
            List<SecurityUserGroupDto> securityUserGroups,
            List<string> validationErrors
        )
        {
            if (securityUserGroups != null)
            {
                foreach (
                    SecurityUserGroupDto securityUserGroup in securityUserGroups
                )
                {
                    if (
                        securityUserGroup.UserOrUserGroupId == Guid.Empty
                    )
                    {
                        validationErrors.Add(
                            "User or User Group is required."
                        );
                        break;
                    }
                }
            }

            if (validationErrors.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads every SecurityUserGroup row with this ObjectUid and calls Delete on each one. If
        /// Find returns null, nothing is deleted.
        /// </summary>
        private void DeleteExistingUserSecurityGroupRows(
            ObjectContext oc,
            Guid objectUid
        )
        {
            SecurityUserGroupFactory factory = new SecurityUserGroupFactory(
                oc
            );

            FetchSpecification fs = new FetchSpecification(factory.EntityMap)
            {
                Qualifier = Qualifier.Format(
                    "ObjectUid = {0}",
                    objectUid
                ),
            };

            IEntityObjectList<SecurityUserGroup> geos = factory.Find(fs);

            if (geos != null)
            {
                foreach (SecurityUserGroup geo in geos)
                {
                    geo.Delete();
                }
            }
        }

        /// <summary>
        /// Each DTO gets a new object from a new factory on the same context, carrying the shared
        /// security uid, parent uid, object name and object uid. Which column takes the id depends
        /// on a separate user-group lookup per entry, so n entries cost n lookups.
        /// </summary>
        private void InsertUserSecurityGroupRows(
            ObjectContext oc,
            Guid securityUid,
            Guid? parentObjectUid,
            string objectName,
            Guid objectUid,
            List<SecurityUserGroupDto> securityUserGroups
        )
        {
            if (
                securityUserGroups == null
                || !securityUserGroups.Any()
            )
            {
                return;
            }

            foreach (SecurityUserGroupDto sug in securityUserGroups)
            {
                SecurityUserGroup geo = new SecurityUserGroupFactory(
                    oc
                ).CreateObject();

                geo.SecurityUid = securityUid;
                geo.ParentObjectUid = parentObjectUid
                    .AsNonNullable();
                geo.ObjectName = objectName;
                geo.ObjectUid = objectUid;

                // An id found among user groups goes to UserGroupUid. Any other id, including one
                // that matches no user either, goes to UserPRMUid.
                if (
                    IsUserGroupUid(
                        oc,
                        sug.UserOrUserGroupId
                    )
                )
                {
                    geo.UserGroupUid = sug.UserOrUserGroupId;
                }
                else
                {
                    geo.UserPRMUid = sug.UserOrUserGroupId;
                }

                geo.Permission = GetSelectedPermissions(
                    sug
                );
            }
        }

        /// <summary>
        /// Starts from a new mask and turns on only the flags whose Is...Selected value is true;
        /// unselected flags keep whatever a new SecurityMask holds. The same ten flags the reader
        /// maps are written, so reading, editing and saving keeps them. UserDefined is never set
        /// here.
        /// </summary>
        private SecurityMask GetSelectedPermissions(
            SecurityUserGroupDto sug
        )
        {
            SecurityMask sm = new SecurityMask();

            if (sug.IsReadOnlySelected)
            {
                sm.ReadOnly = true;
            }

            if (sug.IsNewSelected)
            {
                sm.New = true;
            }

            if (sug.IsModifySelected)
            {
                sm.Modify = true;
            }

            if (sug.IsDeleteSelected)
            {
                sm.Delete = true;
            }

            if (sug.IsAllowSelected)
            {
                sm.Allow = true;
            }

            if (sug.IsCompleteSelected)
            {
                sm.Complete = true;
            }

            if (sug.IsOverrideSelected)
            {
                sm.Override = true;
            }

            if (sug.IsEveryoneFiltersSelected)
            {
                sm.EveryoneFilters = true;
            }

            if (sug.IsSelectSelected)
            {
                sm.Select = true;
            }

            if (sug.IsWarnSelected)
            {
                sm.Warn = true;
            }

            return sm;
        }

        /// <summary>
        /// Tells a user group id from a user id only by whether a ListUserGroup object exists with
        /// that uid; no lookup is made among users.
        /// </summary>
        private bool IsUserGroupUid(
            ObjectContext oc,
            Guid uid
        )
        {
            var userGroup = new ListUserGroupFactory(oc)
                .FindObject(uid);
            if (userGroup is null)
            {
                return false;  // User PRM
            }
            else
            {
                return true;    // User Group
            }
        }
    }
}
