using AppService.Core.Models.Macros;
using AppService.Frameworks.Validation;
using System;
using System.Collections.Generic;
using ListMacro = cyviRix.Prm.BusinessObject.ListMacro;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Service to manage the macro definitions, macro groups.
    /// </summary>
    public interface IMacroService
    {
        /// <summary>
        /// To retrieve all the macro groups with macro information which are active.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="currentUserId">The current user Id.</param>
        /// <returns>List containing the macro group with macro information.</returns>
        CommandResult<List<MacroDefinitionDto>> GetList(Neo.Core.ObjectContext objectContext, Guid currentUserId);

        /// <summary>
        /// To save or update the macro information.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="macroDefinition">The macro definition object.</param>
        /// <returns>The savec macro with updated informations.</returns>
        ListMacro SaveMacro(Neo.Core.ObjectContext objectContext, MacroDefinitionDto macroDefinition);

        /// <summary>
        /// To get the macro information based on the macro id.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="macroId">The macro Id that is to be fetched.</param>
        /// <returns>The macro information</returns>
        CommandResult<MacroDefinitionDto> GetMacro(Neo.Core.ObjectContext objectContext, Guid macroId);

        /// <summary>
        /// To delete a macro.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="macroId">The macro Id that is to be deleted.</param>
        /// <returns>Macro id of the deleted record.</returns>
        CommandResult<MacroDeleteResultDto> DeleteMacro(Neo.Core.ObjectContext objectContext, Guid macroId);
    }
}
