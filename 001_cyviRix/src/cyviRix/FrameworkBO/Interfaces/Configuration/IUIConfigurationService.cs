/*
 * Service contract for reading and saving UI configurations: lookups by id, by data type and
 * per-user lists, plus Save, SaveAs and a user-list update that takes a CurrentUserDto. Every
 * method takes an ObjectContext, and all but GetUIConfigurationList wrap their result in a
 * CommandResult.
 */
using AppService.Core.Models.Configuration;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    public interface IUIConfigurationService
    {
        /// <summary>
        /// userId defaults to null, so callers may omit it; the signature leaves the no-user case
        /// to the implementation.
        /// </summary>
        CommandResult<UIConfigurationDto> GetConfig(ObjectContext objectContext, Guid configId, Guid? userId = null);

        CommandResult<System.Collections.Generic.IList<UIConfigurationDto>> GetAllConfigs(ObjectContext objectContext, Guid dataTypeId);
        CommandResult<System.Collections.Generic.IList<UIConfigurationDto>> GetUserList(CurrentUserDto user, ObjectContext objectContext);
        CommandResult<System.Collections.Generic.IList<UIConfigurationDto>> GetHomepageUserList(CurrentUserDto user, ObjectContext objectContext);

        CommandResult<RelPersonUIConfigurationUpdateDto> UpdateUserList(CurrentUserDto user, ObjectContext objectContext, RelPersonUIConfigurationUpdateDto dto);
        CommandResult<UIConfigurationDto> Save(ObjectContext objectContext, UIConfigurationDto uiConfig);
        CommandResult<UIConfigurationDto> SaveAs(ObjectContext objectContext, UIConfigurationDto uiConfig);

        /// <summary>
        /// Unlike the other list methods, this returns the IList directly with no CommandResult
        /// wrapper, and configname defaults to null so callers may leave it out.
        /// </summary>
        System.Collections.Generic.IList<UIConfigurationDto> GetUIConfigurationList(ObjectContext objectContext, Guid dataTypeId, string configname = null);
    }
}
