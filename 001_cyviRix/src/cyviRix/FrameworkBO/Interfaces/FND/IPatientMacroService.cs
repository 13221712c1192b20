/*
 * Patient macro operations: list, fetch, save and delete macro definitions, resolve a macro value,
 * read the current or previous visit and the patient for macros, and read or set persistent macro
 * text per user, patient and editor. All but SaveMacro return a CommandResult, and SaveMacro
 * returns a ListMacro business object.
 */
using System.Collections.Generic;
using AppService.Core.Models.Macros;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IPatientMacroService
    {
        CommandResult<List<MacroDefinitionDto>> GetList(ObjectContext context, Guid currentUserId, MacroGetDto macroGetDto);
        CommandResult<MacroDefinitionDto> GetMacro(ObjectContext objectContext, Guid macroId);
        /// <summary>
        /// visitId is nullable, so a value may be requested without a visit; the macro and the
        /// editor are named by strings.
        /// </summary>
        CommandResult<MacroActionValueDto> GetValue(ObjectContext context, Guid currentUserId, string macroName, Guid macroResultId,
            IEnumerable<Guid> macroSelectionIds, Guid? visitId, string editorName);

        /// <summary>
        /// Both visit reads accept a nullable visit Guid.
        /// </summary>
        CommandResult<MacroVisitDto> GetCurrentVisit(ObjectContext context, Guid? visitId);
        CommandResult<MacroVisitDto> GetPreviousVisit(ObjectContext context, Guid patientId, Guid? visitId);
        CommandResult<MacroPatientDto> GetPatient(ObjectContext context, Guid patientId);
        CommandResult<List<PersistentMacroTextDto>> GetPersistentMacroTexts(ObjectContext context, Guid currentUserId, Guid patientId);
        CommandResult<MacroActionValueDto> SetPersistentMacroText(ObjectContext context, Guid currentUserId, Guid patientId, string editorName, string text);
        ListMacro SaveMacro(ObjectContext objectContext, MacroDefinitionDto macroDefinition);
        CommandResult<MacroDeleteResultDto> DeleteMacro(ObjectContext objectContext, Guid macroId);
    }
}
