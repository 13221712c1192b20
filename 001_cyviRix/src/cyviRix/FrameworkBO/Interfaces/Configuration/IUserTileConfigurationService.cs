/*
 * Service contract for user tile configurations that repeats the repository operations but adds an
 * ObjectContext first and a user Guid to each. It also exposes helpers that fetch the
 * UserTileConfiguration business object and merge fields into, or strip fields from, tile
 * configuration JObjects.
 */
using AppService.Core.Models.Configuration;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    public interface IUserTileConfigurationService
    {
        /// <summary>
        /// Same argument order as the repository Save, with the ObjectContext placed first and the
        /// user Guid last.
        /// </summary>
        CommandResult<JObject> Save(ObjectContext objectContext, JObject uiConfigData, Guid tileConfigurationId, Guid userUid);
        CommandResult<UserTileConfigurationDto> GetUserTileConfiguration(ObjectContext objectContext, Guid tileConfigurationUid, Guid userUid);
        CommandResult<IEnumerable<UserTileConfigurationDto>> GetUserTileConfigurationListForUiConfiguration(ObjectContext objectContext, Guid uiConfigurationUid, Guid userUid);
        CommandResult<IEnumerable<UserTileConfigurationDto>> GetUserTileConfigurationListForGroupUiConfiguration(ObjectContext objectContext, Guid groupUiConfigurationUid, Guid userUid);
        CommandResult<bool> ResetUserTileConfigurationOverrides(ObjectContext objectContext, Guid userUid);
        /// <summary>
        /// userTileConfigurationUid defaults to null; this method and FetchUserTileConfiguration
        /// share one signature, so callers choose between them by name only.
        /// </summary>
        UserTileConfiguration FetchLocalUserTileConfiguration(ObjectContext oc, Guid tileConfigurationUid, Guid userUid, Guid? userTileConfigurationUid = null);
        UserTileConfiguration FetchUserTileConfiguration(ObjectContext oc, Guid tileConfigurationUid, Guid userUid, Guid? userTileConfigurationUid = null);
        /// <summary>
        /// Takes a JObject and a UserTileConfiguration and hands back a JObject, so callers get the
        /// result as untyped JSON.
        /// </summary>
        JObject MergeUserTileConfigurationFields(JObject tileConfigurationDto, UserTileConfiguration userTileConfiguration);
        JObject RemoveTileConfigurationDtoFields(JObject tileConfigurationDto);
    }
}
