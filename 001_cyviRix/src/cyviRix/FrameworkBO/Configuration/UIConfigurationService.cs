/*
 * Reads and publishes screen layout configurations. Every read goes through Map, which builds the
 * DTO from the configuration row's Data and asks the history utility for the current version to
 * get its data type id, so each DTO costs one history lookup. Save and SaveAs both go through
 * Publish, which parses the data type and the JSON data, writes a version with the history
 * utility, saves the context and maps the resulting configuration. The per-user list members
 * always throw NotSupportedException.
 */
using AppService.Core.Models.Configuration;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces.Configuration;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.History.UIConfiguration;
using Neo.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Configuration
{
    /// <summary>
    /// Screen layout configurations (UIConfiguration rows): a configuration's data is the version last published, its
    /// data type that of its latest version. Saving publishes the given data as a new version through the history
    /// utility; SaveAs does so into a new configuration.
    /// </summary>
    public class UIConfigurationService : IUIConfigurationService
    {
        /// <summary>
        /// Evaluates to the text "UIConfigurationUid", the column name handed to every history
        /// utility this class builds.
        /// </summary>
        private const string UIConfigurationColumnName = nameof(UIConfiguration.UIConfigurationUid);

        public CommandResult<UIConfigurationDto> GetConfig(ObjectContext objectContext, Guid configId, Guid? userId = null)
        {
            UIConfiguration configuration = objectContext.GetObject<UIConfiguration>(configId);
            // An unknown id gives a failed result. A found configuration is mapped even when it is
            // inactive, unlike in the list.
            return configuration == null
                ? CommandResult.Failure<UIConfigurationDto>("Configuration not found.")
                : CommandResult.Success(Map(objectContext, configuration));
        }

        public CommandResult<IList<UIConfigurationDto>> GetAllConfigs(ObjectContext objectContext, Guid dataTypeId)
        {
            return CommandResult.Success(GetUIConfigurationList(objectContext, dataTypeId));
        }

        /// <summary>The active configurations whose latest version has the data type (and the name, when given), by name.</summary>
        public IList<UIConfigurationDto> GetUIConfigurationList(ObjectContext objectContext, Guid dataTypeId, string configname = null)
        {
            // Every UIConfiguration row is fetched and filtered in memory. Inactive rows drop out,
            // and so do rows with another name (compared ignoring case) when a name is given. Each
            // survivor is then mapped and kept only if its latest version's data type, as a
            // string, equals dataTypeId.ToString(). Both sides use the same Guid formatting, so
            // the compare is exact, and a configuration with no version has a null data type and
            // never matches.
            return objectContext.GetObjects<UIConfiguration>(new FetchSpecification(typeof(UIConfiguration))).Cast<UIConfiguration>()
                .Where(c => !c.Inactive && (configname == null || string.Equals(c.Name, configname, StringComparison.OrdinalIgnoreCase)))
                .Select(c => new { Configuration = c, Dto = Map(objectContext, c) })
                .Where(c => c.Dto.DataTypeId == dataTypeId.ToString())
                .OrderBy(c => c.Configuration.Name, StringComparer.OrdinalIgnoreCase)
                .Select(c => c.Dto).ToList();
        }

        public CommandResult<UIConfigurationDto> Save(ObjectContext objectContext, UIConfigurationDto uiConfig)
        {
            return Publish(objectContext, uiConfig.Pk, uiConfig);
        }

        public CommandResult<UIConfigurationDto> SaveAs(ObjectContext objectContext, UIConfigurationDto uiConfig)
        {
            // An empty id makes Publish create a new configuration, but Publish still reads the
            // name, ExternalID and Notes from the configuration named by Pk, so SaveAs copies
            // those onto the new one.
            return Publish(objectContext, Guid.Empty, uiConfig);
        }

        /// <summary>The per-user configuration lists have no data model here (the update carries nothing).</summary>
        public CommandResult<IList<UIConfigurationDto>> GetUserList(CurrentUserDto user, ObjectContext objectContext)
        {
            throw new NotSupportedException("UIConfigurationService.GetUserList: no per-user configuration list is stored.");
        }

        public CommandResult<IList<UIConfigurationDto>> GetHomepageUserList(CurrentUserDto user, ObjectContext objectContext)
        {
            throw new NotSupportedException("UIConfigurationService.GetHomepageUserList: no per-user configuration list is stored.");
        }

        public CommandResult<RelPersonUIConfigurationUpdateDto> UpdateUserList(CurrentUserDto user, ObjectContext objectContext, RelPersonUIConfigurationUpdateDto dto)
        {
            throw new NotSupportedException("UIConfigurationService.UpdateUserList: no per-user configuration list is stored.");
        }

        /// <summary>Publishes the data as the configuration's new version (a new configuration for an empty id); the data type is required.</summary>
        private CommandResult<UIConfigurationDto> Publish(ObjectContext objectContext, Guid configId, UIConfigurationDto uiConfig)
        {
            // A missing or unparsable DataTypeId fails before anything is looked up or written.
            if (!Guid.TryParse(uiConfig.DataTypeId, out Guid dataTypeId))
            {
                return CommandResult.Failure<UIConfigurationDto>("Invalid DataTypeId passed.");
            }
            // The row named by Pk supplies the name, ExternalID and notes for the version; when no
            // row is found, all three are passed as null.
            UIConfiguration source = objectContext.GetObject<UIConfiguration>(uiConfig.Pk);
            var utility = new UIConfigurationHistoryUtility(configId, UIConfigurationColumnName, objectContext, false, null);
            // Empty or null data is passed as a null JObject. Any other text must parse as a JSON
            // object, or JObject.Parse throws before the save is reached.
            UIConfigurationHistory version = utility.UpdateUIConfiguration(configId, dataTypeId, source?.Name,
                string.IsNullOrEmpty(uiConfig.Data) ? null : JObject.Parse(uiConfig.Data), true, false, source?.ExternalID, source?.Notes);
            // The context is saved here rather than by the caller. The returned DTO is then mapped
            // from the configuration that the new version belongs to.
            objectContext.SaveChanges();
            return CommandResult.Success(Map(objectContext, version.UIConfiguration));
        }

        private static UIConfigurationDto Map(ObjectContext objectContext, UIConfiguration configuration)
        {
            // The current version supplies only the data type, while Data comes from the
            // configuration row itself. When there is no current version, DataTypeId stays null.
            UIConfigurationHistory latest = new UIConfigurationHistoryUtility(configuration.UIConfigurationUid, UIConfigurationColumnName, objectContext, false, null)
                .GetCurrentUiConfigurationHistory(configuration.UIConfigurationUid, false);
            return new UIConfigurationDto
            {
                Pk = configuration.UIConfigurationUid,
                Data = configuration.Data,
                DataTypeId = latest?.UIConfigurationDataTypeUid.ToString()
            };
        }
    }
}
