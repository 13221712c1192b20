/*
 * Declares per-superbill operations for write-off updates, each run against a supplied
 * ObjectContext. A superbill is loaded or reloaded by Guid, given a status change or note with a
 * WorkflowLog, and its recomputed financials are returned as a string. Three events share the
 * UpdateSuperbillsWarningEventArgs type, and a read-only Reason string is exposed.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Reporting;
using Neo.Core;

namespace cyviRix.FrameworkBO.Financials.Writeoff.Interfaces
{
    public interface IUpdateSuperbillsSuperbillProxy
    {
        event EventHandler<UpdateSuperbillsWarningEventArgs> UpdateSuperbillStatusWarning;
        event EventHandler<UpdateSuperbillsWarningEventArgs> UpdateFinancialAttributesWarning;
        event EventHandler<UpdateSuperbillsWarningEventArgs> UpdateSuperbillsError;

        string Reason { get; }

        void LoadSuperbill(ObjectContext objectContext, Guid superbillUid);
        bool ApplySuperbillStatusChange(ObjectContext objectContext, ListSuperbillStatus superbillStatus, bool markAsFollowup, WorkflowLog workflowlog);
        bool AddSuperbillNote(ObjectContext objectContext, string note, bool isFollowUpAction, WorkflowLog workflowLog);
        string GetRecomputeFinacialResults(ObjectContext objectContext);
        /// <summary>
        /// Takes the non-generic IList of selected items and returns a List of Guid, a type that
        /// also satisfies the IList of Guid taken by
        /// FetchSelectedSuperbillAggregateForEachSuperbill.
        /// </summary>
        List<Guid> RemoveDuplicateSuperbillsUids(System.Collections.IList selectedItems);
        Superbill ReloadSuperbill(ObjectContext objectContext, Guid superbillUid);
        ListSuperbillStatus GetListSuperbillStatus(ObjectContext objectContext, Guid superbillStatusGuid);
        void FetchSelectedSuperbillAggregateForEachSuperbill(ObjectContext objectContext, IList<Guid> superbillUids);
    }
}
