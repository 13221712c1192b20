using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// The order actions of the DPN groups of a visit's procedures, run at save, close, every change or order time.
    /// The data model's group order actions (RelDpnGroupOrderAction) hold no action definition yet, so a known visit
    /// has none to run.
    /// </summary>
    public class FndDpnService : IFndDpnService
    {
        public CommandResult<bool> CreateOrderAction(ObjectContext objectContext, Guid visitUid, RelDpnGroupOrderActionBase.OrderActionTimes orderActionTime,
            CurrentUserDto currentUserDto, IChartAccessUtility cau)
        {
            if (objectContext.GetObject<Visit>(visitUid) == null)
            {
                return CommandResult.Failure<bool>("invalid VisitUid");
            }
            return CommandResult.Success(true);
        }
    }
}
