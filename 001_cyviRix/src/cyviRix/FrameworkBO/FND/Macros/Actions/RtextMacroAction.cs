/*
 * Declares an empty macro action that inherits all its behavior from MacroActionBase and registers
 * itself through the InstanceType attribute.
 */
using cyviRix.FrameworkBO.FND.Macros;
using cyviRix.Framework.CustomAttributes;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FND.Macros.Actions
{
    [InstanceType(ClassName = "RtextMacroAction", InstanceId = "cyviRix.FrameworkBO.FND.Macros.Actions.RtextMacroAction")]
    public class RtextMacroAction : MacroActionBase
    {
    }
}
