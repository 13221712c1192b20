/*
 * Declares two async operations: reading external material settings, and marking a material source
 * as viewed by a user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Ardalis.GuardClauses;
using AppService.Core.Models.ExternalMaterial;
using Neo.Core;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using System.Linq;
using AppService.Frameworks.Core.Mappers;
using FrameworkBO.Server.ExternalMaterial.Strategies;
using static FrameworkBO.Server.Interfaces.ExternalMaterial.ExternalMaterialServiceArguments;
using FrameworkBO.Server.ExternalMaterial;

namespace FrameworkBO.Server.Interfaces.ExternalMaterial
{
    public interface IExternalMaterialService
    {
        /// <summary>
        /// Returns the settings DTO directly, while the method below wraps its bool in a
        /// CommandResult. GetSettingArgs is reached through the static import of
        /// ExternalMaterialServiceArguments.
        /// </summary>
        Task<ExternalMaterialSettingsDto> GetExternalMaterialSettingsAsync(ObjectContext objectContext, GetSettingArgs args);
        Task<CommandResult<bool>> SetExternalMaterialIsViewedAsync(ObjectContext objectContext, Guid externalMaterialSourceUid, Guid userId);
    }
}
