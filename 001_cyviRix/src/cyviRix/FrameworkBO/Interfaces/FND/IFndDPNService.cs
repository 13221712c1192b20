/*
 * One operation that creates a DPN group order action for a visit at a given OrderActionTimes
 * value, taking the current user and an IChartAccessUtility.
 */
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndDpnService
    {
        CommandResult<bool> CreateOrderAction(ObjectContext objectContext, Guid visitUid, RelDpnGroupOrderActionBase.OrderActionTimes orderActionTime, 
            CurrentUserDto currentUserDto, IChartAccessUtility cau);
    }
}
