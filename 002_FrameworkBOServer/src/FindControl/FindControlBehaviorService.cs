/*
 * Loads and saves the configuration of a find control behavior stored as a ListFindControlBehavior
 * row, together with the users and user groups allowed to use it. GetConfiguration fetches the row
 * by key, maps it to a DTO and attaches permissions and user groups from the security service.
 * UpdateConfiguration validates the incoming DTO and copies its fields onto the stored row. It
 * then replaces the security users and groups under the "listeditorobjects" security entry. Both
 * methods key the security data on the find table uid when there is one, and otherwise on the
 * behavior uid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using AppService.Frameworks.Core.Mappers;
using FrameworkBO.Server.Interfaces.FindControl;
using FrameworkBO.Server.Interfaces.Security;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlBehaviorService : IFindControlBehaviorService
    {
        private const string FcbErrorNotLoadFindControlBehavior = "Could not load find control.";
        private const string FcbErrorInvalidId = "Id is invalid.";
        private const string FcbErrorInvalidName = "Name is invalid.";
        private const string FcbErrorInvalidLicenseCode = "License code is invalid.";
        private const string FcbErrorInvalidFindTableName = "Find table name is invalid.";
        private const string FcbErrorInvalidMaxRowsToReturn = "Max rows to return is invalid.";
        private const string SecurityErrorUserOrUserGroupIsRequired = "User or User Group is required.";

        /// <summary>
        /// Maps the ListFindControlBehavior entity to the behavior DTO returned by
        /// GetConfiguration.
        /// </summary>
        private readonly IAutoTypeMapper<ListFindControlBehavior, FindControlBehaviorDto> _findConfigBehaviorMapper;
        private readonly ISecurityUserGroupService _securityUserGroupService;

        public FindControlBehaviorService(
            IAutoTypeMapper<ListFindControlBehavior, FindControlBehaviorDto> findConfigBehaviorMapper,
            ISecurityUserGroupService securityGroupService)
        {
            _findConfigBehaviorMapper = findConfigBehaviorMapper;
            _securityUserGroupService = securityGroupService;
        }

        public FindControlBehaviorConfigDto GetConfiguration(ObjectContext oc, Guid pk, out string errorMessage)
        {
            // Set on every path so the out parameter is empty on success; only the missing-row
            // case fills it.
            errorMessage = string.Empty;

            var findControlBehavior = GetFindControlBehavior(oc, pk);

            if (findControlBehavior == null)
            {
                errorMessage = BehaviorError(pk.ToString());
                // Callers must check for null before using the result; errorMessage then names the
                // key that was not found.
                return null;
            }

            var findControlBehaviorConfigDto = new FindControlBehaviorConfigDto
            {
                FindControlBehavior = _findConfigBehaviorMapper.Map(findControlBehavior),
                FindControlBehaviorSecurity = new FindControlBehaviorSecurityDto()
            };

            //FindTableUid is the name of the find control such as Action Item List, US States, etc. The corresponding FindTableUid
            //will be found in the ListFindControlBehavior table. The FindControlBehaviorUid represents the specific find control's corresponding row.
            //If we don't have a FindTableUid, we'll use the FindControlBehaviorUid.
            var uidForSecurity = findControlBehaviorConfigDto.FindControlBehavior.FindTableUid ??
                                 findControlBehaviorConfigDto.FindControlBehavior.FindControlBehaviorUid;

            findControlBehaviorConfigDto.FindControlBehaviorSecurity.SecurityPermissions = _securityUserGroupService.GetSecurityPermissions(oc, uidForSecurity);
            findControlBehaviorConfigDto.FindControlBehaviorSecurity.SecurityUserGroups = _securityUserGroupService.GetSecurityUsersAndUserGroups(oc, uidForSecurity);

            return findControlBehaviorConfigDto;
        }

        public FindControlBehaviorConfigResultDto UpdateConfiguration(ObjectContext oc, FindControlBehaviorConfigDto findControlBehaviorConfigDto, Guid pk)
        {
            // Read before validation, but ValidateConfiguration rejects a null security DTO, so it
            // is known to be non-null when it is dereferenced below.
            var securityDto = findControlBehaviorConfigDto.FindControlBehaviorSecurity;

            var result = new FindControlBehaviorConfigResultDto
            {
                FindControlBehaviorUid = findControlBehaviorConfigDto.FindControlBehavior.FindControlBehaviorUid,
                Name = findControlBehaviorConfigDto.FindControlBehavior.Name,
                ValidationErrors = ValidateConfiguration(findControlBehaviorConfigDto, pk)
            };

            // Any validation error stops here, before anything in oc is changed.
            if(result.ValidationErrors.Any())
            {
                result.IsSuccessful = false;
                return result;
            }

            //FindTableUid is the name of the find control such as Action Item List, US States, etc. The corresponding FindTableUid
            //will be found in the ListFindControlBehavior table. The FindControlBehaviorUid represents the specific find control's corresponding row.
            //If we don't have a FindTableUid, we'll use the FindControlBehaviorUid.
            var uidForSecurity = findControlBehaviorConfigDto.FindControlBehavior.FindTableUid ??
                                 findControlBehaviorConfigDto.FindControlBehavior.FindControlBehaviorUid;

            // The behavior row is changed in oc before the security update, so if that update
            // fails below, the field changes stay in the context; this method does not revert
            // them.
            UpdateFindControlBehavior(oc, findControlBehaviorConfigDto.FindControlBehavior);

            //"ListEditorObjects" is used as the securityDescription for Find Controls
            //listEditorObjectsID is the UID to the corresponding row in the ListSecurity table
            const string securityDescription = "listeditorobjects";
            var listEditorObjectsID = GetListSecurityUid(oc, securityDescription);

            // A null group list is sent as an empty list. On failure, the entries of errorList are
            // added to the validation errors.
            if (!_securityUserGroupService.UpdateSecurityUsersAndUserGroups(oc, listEditorObjectsID, null, securityDescription, uidForSecurity,
                    securityDto.SecurityUserGroups?.ToList() ?? new List<SecurityUserGroupDto>(), out var errorList))
            {
                result.ValidationErrors.AddRange(errorList);
                result.IsSuccessful = false;
                return result;
            }

            result.IsSuccessful = true;
            return result;
        }

        private ListFindControlBehavior GetFindControlBehavior(ObjectContext objectContext, Guid pk)
        {
            // GetConfiguration and UpdateFindControlBehavior both treat a null result as meaning
            // no row has that key.
            return new ListFindControlBehaviorFactory(objectContext).FindFirst("FindControlBehaviorUid = {0}", pk);

        }

        private Guid GetListSecurityUid(ObjectContext objectContext, string listSecurityId)
        {
            // Looks up the ListSecurity row whose Id matches the given description and returns its
            // SecurityUid.
            return new ListSecurityFactory(objectContext).FindUnique("Id = {0}", listSecurityId).SecurityUid;
        }

        private void UpdateFindControlBehavior(ObjectContext objectContext, FindControlBehaviorDto findControlBehaviorDto)
        {
            var findControlBehaviorUid = findControlBehaviorDto.FindControlBehaviorUid;

            var existingFindControlBehavior = GetFindControlBehavior(objectContext, findControlBehaviorUid);

            // When no row matches, nothing is updated and no error is reported, and
            // UpdateConfiguration still goes on to the security update.
            if (existingFindControlBehavior != null)
            {
                existingFindControlBehavior.ExternalId = findControlBehaviorDto.ExternalId;
                existingFindControlBehavior.Name = findControlBehaviorDto.Name;
                // Nullable uids in the DTO are stored as Guid.Empty when null, here and for
                // FindTableUid and AddInUid.
                existingFindControlBehavior.SecurityGroupUid = findControlBehaviorDto.SecurityGroupUid ?? Guid.Empty;
                existingFindControlBehavior.Id = findControlBehaviorDto.Id;
                existingFindControlBehavior.MaxRows = findControlBehaviorDto.MaxRows;
                existingFindControlBehavior.FindTableUid = findControlBehaviorDto.FindTableUid ?? Guid.Empty;
                existingFindControlBehavior.Prepopulate = findControlBehaviorDto.Prepopulate;
                existingFindControlBehavior.Notes = findControlBehaviorDto.Notes;
                existingFindControlBehavior.AddInUid = findControlBehaviorDto.AddInUid ?? Guid.Empty;
                existingFindControlBehavior.LicenseCode = findControlBehaviorDto.LicenseCode;
                existingFindControlBehavior.Inactive = findControlBehaviorDto.Inactive;
            }

        }

        private List<string> ValidateConfiguration(FindControlBehaviorConfigDto findControlBehaviorConfigDto, Guid pk)
        {
            var validationErrors = new List<string>();
            var findControlBehavior = findControlBehaviorConfigDto.FindControlBehavior;

            //Verify we can get a valid find control
            if (pk == Guid.Empty || findControlBehavior.FindControlBehaviorUid != pk)
            {
                validationErrors.Add(FcbErrorNotLoadFindControlBehavior);
                return validationErrors;
            }

            // The remaining checks all run, so several errors can be returned together. ExternalId
            // is optional but limited to 25 characters: a 26-character value fails, while null or
            // empty passes.
            if (!string.IsNullOrEmpty(findControlBehavior.ExternalId) && findControlBehavior.ExternalId.Length > 25)
            {
                validationErrors.Add(FcbErrorInvalidId);
            }

            // Name is required and must be 1 to 50 characters.
            if (string.IsNullOrEmpty(findControlBehavior.Name) || findControlBehavior.Name.Length > 50)
            {
                validationErrors.Add(FcbErrorInvalidName);
            }

            if (!string.IsNullOrEmpty(findControlBehavior.LicenseCode) && findControlBehavior.LicenseCode.Length > 50)
            {
                validationErrors.Add(FcbErrorInvalidLicenseCode);
            }

            // Id is required and must be 1 to 50 characters; it reports the find table name error.
            if (string.IsNullOrEmpty(findControlBehavior.Id) || findControlBehavior.Id.Length > 50)
            {
                validationErrors.Add(FcbErrorInvalidFindTableName);
            }

            const int maxRowsLimit = 10000;
            const int unlimitedRows = -1;
            // Accepts -1 through 10000: -1, 0 and 10000 pass, while -2 and 10001 fail.
            if (findControlBehavior.MaxRows > maxRowsLimit || findControlBehavior.MaxRows < unlimitedRows)
            {
                validationErrors.Add(FcbErrorInvalidMaxRowsToReturn);
            }

            // Only the presence of the security DTO is checked; an empty or null group list inside
            // it passes.
            if (findControlBehaviorConfigDto.FindControlBehaviorSecurity == null)
            {
                validationErrors.Add(SecurityErrorUserOrUserGroupIsRequired);
            }

            return validationErrors;
        }

        private string BehaviorError(string pk)
        {
            return $"Unable to find Pk \"{pk}\" in ListFindControlBehavior table.";
        }
    }
}
