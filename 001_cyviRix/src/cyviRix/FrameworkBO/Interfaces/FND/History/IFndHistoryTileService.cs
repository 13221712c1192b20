using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FND.History
{
    /// <summary>
    /// Tracks per visit whether each history group has been marked reviewed.
    /// </summary>
    public interface IFndHistoryTileService
    {
        /// <summary>
        /// Sets the value of reviewed to true/false for 1 history group for a particular visit.
        /// </summary>
        CommandResult<bool> ChangeHistoryReviewed(ObjectContext objectContext, Guid visitId, Guid historyGroupId, bool reviewed);

        /// <summary>
        /// Sets the value of reviewed to true on a particular visit for a group of history tiles.
        /// </summary>
        CommandResult<bool> HistoryReviewed(ObjectContext objectContext, Guid visitId, Guid[] historyGroupIds, bool reviewed);

        /// <summary>
        /// Gets the value of reviewed for a particular visit and particular history group.
        /// </summary>
        CommandResult<bool> GetHistoryReviewedValue(ObjectContext objectContext, Guid visitId, Guid historyGroupId);
    }
}
