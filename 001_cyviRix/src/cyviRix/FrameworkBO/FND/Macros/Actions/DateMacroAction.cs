/*
 * A macro action whose value only sets the action to InsertSpecialText. It ignores the object
 * context and the parameters, and it fills no other field of MacroActionValueDto.
 */
using System;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.CustomAttributes;
using AppService.Core.Models.FND.Macros;
using AppService.Core.Models.Macros;

namespace cyviRix.FrameworkBO.FND.Macros.Actions
{
    [InstanceType(ClassName = "DateMacroAction", InstanceId = "cyviRix.FrameworkBO.FND.Macros.Actions.DateMacroAction")]
    public class DateMacroAction: MacroActionBase
    {
        public DateMacroAction()
        {
        }

        public override MacroActionValueDto GetMacroActionValue(ObjectContext objectContext, ActionValueParameters a)
        {
            MacroActionValueDto dto = new MacroActionValueDto()
            {
                Action = MacroActionValueDto.Actions.InsertSpecialText
            };

            return dto;
        }


    }
}
