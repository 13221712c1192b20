using AppService.Core.Models.Macros;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    /// <summary>
    /// Macros of the charting screens: the macro list a user may run, their values for a visit,
    /// the patient's and visits' data macros read, persistent macro texts, and saving/deleting
    /// macro definitions.
    /// </summary>
    public interface IFndMacroService
    {
        CommandResult<MacroVisitDto> GetCurrentVisit(ObjectContext context, Guid? visitId);
        CommandResult<List<MacroDefinitionDto>> GetList(ObjectContext objectContext, Guid currentUserId, MacroGetDto macroGetDto);
        CommandResult<MacroPatientDto> GetPatient(ObjectContext context, Guid patientId);
        CommandResult<List<PersistentMacroTextDto>> GetPersistentMacroTexts(ObjectContext context, Guid currentUserId, Guid patientId);
        CommandResult<MacroVisitDto> GetPreviousVisit(ObjectContext context, Guid patientId, Guid? visitId);
        CommandResult<MacroActionValueDto> GetValue(ObjectContext context, Guid currentUserId, string macroName, Guid macroResultId, IEnumerable<Guid> macroSelectionIds, Guid? visitId, string editorName);
        ListMacro SaveMacro(ObjectContext objectContext, MacroDefinitionDto macroDefinition);
        CommandResult<MacroActionValueDto> SetPersistentMacroText(ObjectContext context, Guid currentUserId, Guid patientId, string editorName, string text);
        CommandResult<MacroDeleteResultDto> DeleteMacro(ObjectContext objectContext, Guid macroId);
    }
}
