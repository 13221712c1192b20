/*
 * Deletes a homepage layout, a ListGroupUIConfiguration row found by its id, and saves the context
 * at once. Every other member of the homepage configuration interface throws NotSupportedException
 * whenever it is called. Callers therefore get a failed result only from the delete's not-found
 * case, and an exception from everything else.
 */
using AppService.Core.Models.Configuration;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Configuration;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Configuration
{
    /// <summary>
    /// Homepage layouts (ListGroupUIConfiguration rows). Only the delete, which the homepage layouts' find control hands
    /// on, is called; the other members have no caller and no stored model here.
    /// </summary>
    public class HomepageUIConfigurationService : IHomepageUIConfigurationService
    {
        public CommandResult Delete(ObjectContext objectContext, Guid groupUiConfigId)
        {
            // A missing row comes back as null and is reported as a failed result rather than as
            // an exception.
            ListGroupUIConfiguration configuration = objectContext.GetObject<ListGroupUIConfiguration>(groupUiConfigId);
            if (configuration == null)
            {
                return CommandResult.Failure("Homepage configuration not found.");
            }
            configuration.Delete();
            // The delete is saved here, not by the caller. If the save throws, no result is
            // returned.
            objectContext.SaveChanges();
            return CommandResult.Success();
        }

        /// <summary>
        /// Always throws, whatever the id or user, as do Save, UpdateUserConfig, IsValidName and
        /// AddTilesToUiConfigurationDto below.
        /// </summary>
        public CommandResult<HomepageUIConfigurationDto> Get(ObjectContext objectContext, Guid configId, Guid? userId = null)
        {
            throw new NotSupportedException("HomepageUIConfigurationService.Get: no homepage configuration model is stored.");
        }

        public CommandResult<HomepageUIConfigurationDto> Save(ObjectContext objectContext, HomepageUIConfigurationDto hpUiConfig, Guid userId)
        {
            throw new NotSupportedException("HomepageUIConfigurationService.Save: no homepage configuration model is stored.");
        }

        public CommandResult<Guid> UpdateUserConfig(ObjectContext objectContext, Guid groupUiConfigId, Guid userId)
        {
            throw new NotSupportedException("HomepageUIConfigurationService.UpdateUserConfig: no per-user configuration is stored.");
        }

        public CommandResult<bool> IsValidName(ObjectContext oc, string configName)
        {
            throw new NotSupportedException("HomepageUIConfigurationService.IsValidName: no homepage configuration model is stored.");
        }

        public void AddTilesToUiConfigurationDto(ObjectContext oc, UIConfigurationDto uiConfig, Guid? userId, bool useLocalContext = true)
        {
            throw new NotSupportedException("HomepageUIConfigurationService.AddTilesToUiConfigurationDto: no tile configuration is stored.");
        }
    }
}
