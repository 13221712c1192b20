/*
 * Declares one macro action, which yields a value from ActionValueParameters and processes itself
 * by adding to the results DTO passed in.
 */
using AppService.Core.Models.Macros;
using cyviRix.FrameworkBO.FND.Macros;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.FND.Macros
{
    public interface IMacroAction
    {
        MacroActionValueDto GetMacroActionValue(ObjectContext objectContext, ActionValueParameters valueParameters);

        void ProcessMacroAction(ObjectContext objectContext, ProcessMacroActionParameters processParameters, MacroExecutionResultDto results);
    }
}
