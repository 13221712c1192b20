/*
 * Declares superbill status operations in an object context. It looks up a status by Guid and
 * applies a status change with a follow-up flag and workflow log. It also registers a handler for
 * update warnings.
 */
using System;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework;
using cyviRix.Framework.Reporting;

namespace cyviRix.FrameworkBO.Financials.Writeoff.Interfaces
{
	public interface ISuperbillModel
	{
        ListSuperbillStatus GetListSuperbillStatus(ObjectContext objectContext, Guid superbillStatusGuid);

        bool ApplySuperbillStatusChange(ObjectContext objectContext, 
            Guid superbillUid,
            ListSuperbillStatus superbillStatus,
            bool markAsFollowUp, 
            WorkflowLog workflowLog);

        void SetUpdateSuperbillsStatusWarningEventHandler(EventHandler<UpdateSuperbillsWarningEventArgs> eventHandler);
	}
}
