/*
 * Per-user settings addressed by a path and an attribute name, with values passed as strings.
 */
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndUserSettingService
    {
        CommandResult<string> GetUserSetting(ObjectContext objectContext, Guid userId, string path, string attribute);
        CommandResult<bool> SetUserSetting(ObjectContext objectContext, Guid userId, string path, string attribute, string value);
        /// <summary>
        /// Returns a dynamic result, so callers get no compile-time type checking on it.
        /// </summary>
        CommandResult<dynamic> GetPredefinedUserSetting(ObjectContext objectContext, Guid userId, string name, string additionalProperties);
    }
}
