using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitProcedure : EntityObject
    {
        public string ABNEstimatedFee { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ABNStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AddToHistoryGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string AddendumNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime? BillEndTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string BillOdometerXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime? BillStartTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string BillTimeXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string DpnGroup { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid DpnGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool DpnOrderActionCloseFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool DpnOrderActionCompleteFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool DpnOrderActionSaveFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool DpnOrderActionSendFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string DpnXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsAddendum { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsEM { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPerformed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NegationReason { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid NegationReasonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string OrderInfo { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool OrderInfo_HasUnsentOrders { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string OrderInfo_LaboratoryName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string OrderInfo_LaboratoryOrderCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PQRIMeasureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureCategoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ProcedureModifier1 { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProcedureModifier1Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ProcedureModifier2 { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProcedureModifier2Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ProcedureModifier3 { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProcedureModifier3Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ProcedureModifier4 { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProcedureModifier4Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedurePanelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool ReimbursementRuleDiagnosis { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool ReimbursementRuleOverride { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid RelAttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int Unit { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? UnitNull { get { return GetValue<int?>("Unit"); } set { SetValue(value, "Unit"); } }
        public string UserDefinedProcedureNoteText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string UserDefinedProcedureNoteXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UserDefinedTemplateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "VisitProcedure";
        public IEntityObjectList<ImmunizationHistory> ImmunizationHistoryVisitProcedure { get { return GetRelatedObjects<ImmunizationHistory>("VisitProcedureUid"); } }
        public IEntityObjectList<ObservationOrder> ObservationOrderVisitProcedure { get { return GetRelatedObjects<ObservationOrder>("VisitProcedureUid"); } }
        public IEntityObjectList<PatientReferral> PatientReferralVisitProcedure { get { return GetRelatedObjects<PatientReferral>("VisitProcedureUid"); } }
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
        public IEntityObjectList<RelReimbursementRuleEnforced> RelReimbursementRuleEnforcedVisitProcedure { get { return GetRelatedObjects<RelReimbursementRuleEnforced>("VisitProcedureUid"); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        public IEntityObjectList<VisitProcedureDiagnosis> VisitProcedureDiagnosisVisitProcedure { get { return GetRelatedObjects<VisitProcedureDiagnosis>("VisitProcedureUid"); } }
    }

    public class VisitProcedureFactory : ObjectFactory<VisitProcedure>
    {
        public VisitProcedureFactory(ObjectContext context) : base(context) { }
    }
}
