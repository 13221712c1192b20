/*
 * Serves find-control requests for macro groups: it reads one group with its security rows and
 * maps it to a DTO, and it creates or updates a group from a DTO after validation. Creation makes
 * the entity under a new Guid, stamps that id onto the DTO and onto each of its security rows,
 * saves security, and only then copies the scalar fields. Update copies the fields first and then
 * saves security. Each security row becomes a detail whose user-or-group id is sorted by looking
 * it up as a user group. Successful results are returned as search-result JSON built with the base
 * class's default column configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using Newtonsoft.Json.Linq;
using AppService.Core.Models.Common;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces;

namespace FrameworkBO.Server.FindControl
{
    public class FcMacroGroupService : FindControlTypedBase<FcMacroGroupDto>
    {
        /// <summary>
        /// Used only by GetItem to turn the fetched entity into the returned DTO.
        /// </summary>
        private readonly IAutoTypeMapper<ListMacroGroup, FcMacroGroupDto> _macroGroupMapper;
        private readonly IMacroGroupSecurityService _macroGroupSecurityService;

        public FcMacroGroupService(
            FindControlBaseServiceDependencies dependencies,
            IAutoTypeMapper<ListMacroGroup, FcMacroGroupDto> macroGroupMapper, IMacroGroupSecurityService macroGroupSecurityService) : base(dependencies)
        {
            _macroGroupMapper = macroGroupMapper;
            _macroGroupSecurityService = macroGroupSecurityService;
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            // The fetch is filtered on MacroGroupUid with a limit of one, and
            // RelMacroGroupSecurity is spanned so the security rows load with the group before the
            // mapper reads them.
            var fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListMacroGroup), true));
            fs.Qualifier = Qualifier.Format("MacroGroupUid={0}", itemPk.ToString());
            fs.FetchLimit = 1;
            fs.Spans = new[] { "RelMacroGroupSecurity" };

            // If no group matches, result is null and a failure is returned.
            var result = (ListMacroGroup)objectContext.GetObject(fs);

            if (result == null)
            {
                return CommandResult.Failure<JObject>(ValidationResults.CreateFromError("Unable to find MacroGroup."));
            }

            return JObject.FromObject(_macroGroupMapper.Map(result));
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcMacroGroupDto modifyItemDto)
        {
            var validationResults = ValidateItem(objectContext, modifyItemDto);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            // The key is generated here rather than taken from the DTO, so any incoming Id is
            // ignored on create.
            var factory = new ListMacroGroupFactory(objectContext);
            var macroGroup = factory.CreateObject(Guid.NewGuid());
            // This must run before CreateSecurities, because MapToDetails reads modifyItemDto.Id
            // and each row's MacroGroupUid.
            ApplyCreatedMacroGroupId(macroGroup.MacroGroupUid, modifyItemDto);
            var validationResultsSecurities = CreateSecurities(objectContext, macroGroup, modifyItemDto);

            if (!validationResultsSecurities.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResultsSecurities);
            }

            // Scalar fields are copied only after security has been handled; a failed security
            // result returns before this point.
            MapToEntityItem(macroGroup, modifyItemDto);
            
            return ConvertResultToJObject(macroGroup);
        }
        
        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcMacroGroupDto modifyItemDto)
        {
            // The item key is passed so the validation service can see that the DTO belongs to an
            // existing group; create passes the default Guid.
            var validationResults = ValidateItem(objectContext, modifyItemDto, itemPk);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var factory = new ListMacroGroupFactory(objectContext);
            var macroGroup = factory.FindObject(itemPk);

            if (macroGroup == null)
            {
                return CommandResult.Failure<JObject>(ValidationResults.CreateFromError("Unable to find MacroGroup to update."));
            }

            // Update copies fields before saving security, which is the reverse of the order in
            // CreateItem.
            MapToEntityItem(macroGroup, modifyItemDto);

            // The security save reads modifyItemDto.Id, not itemPk, so the DTO's Id must name the
            // same group.
            var validationResultsSecurities = UpdateSecurities(objectContext, modifyItemDto);
            if (!validationResultsSecurities.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResultsSecurities);
            }

            return ConvertResultToJObject(macroGroup);
        }

        /// <summary>
        /// Overwrites the DTO's Id and every security row's MacroGroupUid with the new group's id;
        /// the rows hold it as a string, which MapToDetails parses back.
        /// </summary>
        private void ApplyCreatedMacroGroupId(Guid createdId, FcMacroGroupDto modifyItemDto)
        {
            modifyItemDto.Id = createdId;
            var macroGroupUid = createdId.ToString();
            foreach (var detail in modifyItemDto.RelMacroGroupSecurityList)
            {
                detail.MacroGroupUid = macroGroupUid;
            }
        }

        /// <summary>
        /// Validation runs on the JSON form of the DTO with this service's find-control behavior;
        /// itemPk defaults to Guid.Empty for new items.
        /// </summary>
        private ValidationResults ValidateItem(ObjectContext objectContext, FcMacroGroupDto modifyItemDto, Guid itemPk = default(Guid))
        {
            var behavior = FindControlBehavior;
            var itemToValidateJson = JObject.FromObject(modifyItemDto);
            
            return _findControlValidationService.ValidateItemDto(objectContext, itemToValidateJson, behavior, itemPk, null, null);
        }

        /// <summary>
        /// With no security rows supplied, the security service adds its default security for the
        /// new group; otherwise the supplied rows take the same save path as an update.
        /// </summary>
        private ValidationResults CreateSecurities(ObjectContext objectContext, ListMacroGroup macroGroup, FcMacroGroupDto modifyItemDto)
        {
            if (!modifyItemDto.RelMacroGroupSecurityList.Any())
            {
                return _macroGroupSecurityService.AddDefaultSecurityForNewMacroGroup(objectContext, macroGroup);
            }

            return UpdateSecurities(objectContext, modifyItemDto);
        }

        /// <summary>
        /// Converts the DTO rows into a security DTO, hands it to the security service to save, and
        /// returns a new ValidationResults object.
        /// </summary>
        private ValidationResults UpdateSecurities(ObjectContext objectContext, FcMacroGroupDto modifyItemDto)
        {
            var macroGroupSecurityDto = MapToDetails(objectContext, modifyItemDto);
            _macroGroupSecurityService.SaveMacroGroupSecurity(objectContext, macroGroupSecurityDto);
            return new ValidationResults();
        }

        private MacroGroupSecurityDto MapToDetails(ObjectContext objectContext, FcMacroGroupDto modifyItemDto)
        {
            var macroGroupSecurityDto = new MacroGroupSecurityDto
            {
                MacroGroupUid = modifyItemDto.Id
            };

            var macroGroupSecurityDetails = new List<MacroGroupSecurityDetail>();
            foreach (var item in modifyItemDto.RelMacroGroupSecurityList)
            {
                // A string that fails to parse, such as a missing MacroGroupSecurityUid on a new
                // row, leaves Guid.Empty in the out variable.
                Guid.TryParse(item.MacroGroupSecurityUid, out var macroGroupSecurityUid);
                Guid.TryParse(item.MacroGroupUid, out var macroGroupUid);
                Guid.TryParse(item.UserOrUserGroupUid, out var userOrUserGroupUid);

                // Each row costs one user-group lookup: if the id is found as a user group it goes
                // to UserGroupUid and UserUid is Guid.Empty, otherwise it is stored as UserUid and
                // UserGroupUid is Guid.Empty.
                var isUserGroupUid = IsUserGroupUid(objectContext, userOrUserGroupUid);

                var macroGroupSecurityDetail = new MacroGroupSecurityDetail
                {
                    MacroGroupSecurityUid = macroGroupSecurityUid,
                    MacroGroupUid = macroGroupUid,
                    UserUid = isUserGroupUid ? Guid.Empty : userOrUserGroupUid,
                    UserGroupUid = isUserGroupUid ? userOrUserGroupUid : Guid.Empty,
                    NewAllowed = item.NewAllowed,
                    ModifyAllowed = item.ModifyAllowed,
                    DeleteAllowed = item.DeleteAllowed,
                    IsLockedBySystem = item.IsLockedBySystem,
                    UserDefined = item.UserDefined
                };
                
                macroGroupSecurityDetails.Add(macroGroupSecurityDetail);
            }
            
            macroGroupSecurityDto.RelMacroGroupSecurityList = macroGroupSecurityDetails;

            return macroGroupSecurityDto;
        }
        
        private void MapToEntityItem(ListMacroGroup entityObject, FcMacroGroupDto modifyItemDto)
        {
            entityObject.ExternalID = modifyItemDto.ExternalID;
            entityObject.Name = modifyItemDto.Name;
            entityObject.Notes = modifyItemDto.Notes;
            entityObject.Inactive = modifyItemDto.Inactive;
            // Only a zero value is replaced; any other UserDefined value already on the entity is
            // kept.
            if (entityObject.UserDefined == 0)
            {
                entityObject.UserDefined = 2; // Evita que cuando se cree esto desde el legacy quede en 0 y no se pueda modificar 17805 
            }
        }
        
        private CommandResult<JObject> ConvertResultToJObject(ListMacroGroup entityItem)
        {
            // The result is shaped by the default column configuration from the base class.
            var result = GetDefaultColumnsConfigDto();

            return ConvertToSearchResultJObject(entityItem, result);
        }
        private bool IsUserGroupUid(ObjectContext oc, Guid uid)
        {
            // A user group found under this id means the id belongs to a group; any other id,
            // including Guid.Empty, is read as a user.
            var result = new ListUserGroupFactory(oc).FindObject(uid);
            return result != null;
        }
    }
}
