/*
 * Declares the entry point that processes a macro action by writing into the caller's
 * MacroExecutionResultDto, and that fetches an action's value.
 */
using AppService.Core.Models.Macros;
using cyviRix.FrameworkBO.FND.Macros;
using Neo.Core;
using System.Diagnostics.CodeAnalysis;

namespace cyviRix.FrameworkBO.Interfaces.FND.Macros
{
    public interface IFndMacroActionActivator
    {
        void ProcessActionAQN(ObjectContext objectContext, ProcessMacroActionParameters processParameters, MacroExecutionResultDto results);

        MacroActionValueDto GetMacroActionValue(ObjectContext context, ActionValueParameters valueParameters);
    }
}
