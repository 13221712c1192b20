/*
 * Declares a step that expands one macro definition into a list of definitions, given the
 * MacroGetDto request.
 */
using AppService.Core.Models.Macros;
using Neo.Core;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND.Macros
{
    public interface IFndPreProcessorActivator
    {
        List<MacroDefinitionDto> PreProcess(ObjectContext objectContext, MacroDefinitionDto macro, MacroGetDto macroGetDto);
    }
}
