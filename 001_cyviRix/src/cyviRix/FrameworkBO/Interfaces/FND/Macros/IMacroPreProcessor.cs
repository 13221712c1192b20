/*
 * Declares one preprocessor with the same signature as IFndPreProcessorActivator.PreProcess: one
 * macro goes in and a list comes out.
 */
using System.Collections.Generic;
using AppService.Core.Models.Macros;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.FND.Macros
{
    public interface IMacroPreProcessor
    {
        List<MacroDefinitionDto> PreProcess(ObjectContext objectContext, MacroDefinitionDto macro, MacroGetDto macroGetDto);
    }
}
