/*
 * Links a charge ticket entry to a procedure and a procedure panel from ListProcedure, with an
 * optional color.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelChargeTicketSO : EntityObject
    {
        public int? ColorNull { get { return GetValue<int?>("Color"); } set { SetValue(value, "Color"); } }
        /// <summary>
        /// Panel and ProcedurePanel both use ProcedurePanelUid, so they are two names for one link,
        /// and setting either changes both.
        /// </summary>
        public ListProcedure Panel { get { return GetRelatedObject<ListProcedure>("ProcedurePanelUid"); } set { SetRelatedObject("ProcedurePanelUid", value); } }
        public ListProcedure ProcedurePanel { get { return GetRelatedObject<ListProcedure>("ProcedurePanelUid"); } set { SetRelatedObject("ProcedurePanelUid", value); } }
        public Guid ProcedurePanelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// ProcedureUid is the key column behind the Procedure navigation below.
        /// </summary>
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
    }
}
