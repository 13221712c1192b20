/*
 * Find-control service that adds nothing to FindControlBaseService; the factory uses it when a
 * behavior names no service type and is not dynamic.
 */
using Neo.Framework;
using Neo.Core;
using Neo.Core.Qualifiers;
using Ardalis.GuardClauses;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using cyviRix.Prm.BusinessObject;
namespace cyviRix.FrameworkBO.FindControl
{
    public class FindControlEntityObjectService : FindControlBaseService
    {
        public FindControlEntityObjectService(ListFindControlBehavior findControlBehavior,
            IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper)
            : base (findControlBehavior, uiBehaviorMapper) { }
    }
}
