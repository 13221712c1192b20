/*
 * Declares a class that adds nothing to MacroActionBase except an InstanceType attribute and a
 * parameterless constructor.
 */
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.CustomAttributes;

namespace cyviRix.FrameworkBO.FND.Macros.Actions
{
    /// <summary>
    /// The attribute pairs the class name with its fully qualified type name, used as the instance
    /// id.
    /// </summary>
    [InstanceType(ClassName = "SameMacroAction", InstanceId = "cyviRix.FrameworkBO.FND.Macros.Actions.SameMacroAction")]
    public class SameMacroAction: MacroActionBase
    {
        public SameMacroAction() : base() {
        }

    }
}
