using AppService.Core.Models.Macros;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Service used to manage the macro group securities.
    /// </summary>
    public interface IMacroGroupSecurityService
    {
        /// <summary>
        /// Save macro group securities.
        /// </summary>
        /// <param name="objectContext">The object contetxt.</param>
        /// <param name="macroGroupSecurityDto">The macro group security dto.</param>
        /// <returns>Validation results.</returns>
        ValidationResults SaveMacroGroupSecurity(ObjectContext objectContext, AppService.Core.Models.Common.MacroGroupSecurityDto macroGroupSecurityDto);

        /// <summary>
        /// Add default macro group security for the new macro groups.
        /// </summary>
        /// <param name="objectContext">The object contetxt.</param>
        /// <param name="macroGroup">The macro group.</param>
        /// <returns>Validation results.</returns>
        ValidationResults AddDefaultSecurityForNewMacroGroup(ObjectContext objectContext, ListMacroGroup macroGroup);

        /// <summary>
        /// Get the macro group securities by user.
        /// </summary>
        /// <param name="objectContext">The object contetxt.</param>
        /// <param name="currentUserId">The current user id.</param>
        /// <returns>Macro group security details.</returns>
        MacroGroupUserSecurityDetails GetMacroGroupSecuritiesByUser(ObjectContext objectContext, Guid currentUserId);
    }
}
