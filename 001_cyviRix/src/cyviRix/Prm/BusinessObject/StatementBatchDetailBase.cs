/*
 * Gives statement batch detail entities their columns: access code, links to the responsible
 * party, attachment, financial center and batch, completion and on-demand state, statement date,
 * and the stored statement XML with its date. AccountResponsibleParty and FinancialCenter resolve
 * the matching uid columns to related objects, and assigning them sets those columns through
 * SetRelatedObject.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class StatementBatchDetailBase : EntityObject
    {
        public string AccessCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid AccountResponsiblePartyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public CompletionStatuss CompletionStatus { get { return GetValue<CompletionStatuss>(); } set { SetValue(value); } }
        public Guid FinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public OnDemands OnDemand { get { return GetValue<OnDemands>(); } set { SetValue(value); } }
        public Guid StatementBatchDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid StatementBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// StatementDate is nullable while StatementXmlDate is not, so only the first can hold "no
        /// date".
        /// </summary>
        public DateTime? StatementDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string StatementXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime StatementXmlDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public AccountResponsibleParty AccountResponsibleParty { get { return GetRelatedObject<AccountResponsibleParty>("AccountResponsiblePartyUid"); } set { SetRelatedObject("AccountResponsiblePartyUid", value); } }
        public enum CompletionStatuss { Current = 0, Printed = 1, Success = 2, ReadyToSend = 3 }
        public FinancialCenter FinancialCenter { get { return GetRelatedObject<FinancialCenter>("FinancialCenterUid"); } set { SetRelatedObject("FinancialCenterUid", value); } }
        /// <summary>
        /// None (0) and No (1) are separate values, so a test for one won't match the other;
        /// StatementBatch passes None.
        /// </summary>
        public enum OnDemands { None = 0, No = 1, Superbill = 2, MainAccount = 3, All = 4 }
    }
}
