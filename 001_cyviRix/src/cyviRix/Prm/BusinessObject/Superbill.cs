using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Superbill : EntityObject
    {
        public Guid ARBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AccountUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Association { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ClaimingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int? CurrentCarrier { get { return GetValue<int?>(); } set { SetValue(value); } }
        public Guid DefaultBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultClaimingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultFinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultRenderingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool EPSDT { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool Emergency { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid FinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime FirstFiledDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool IsCombined { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastFiledDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string LedgerSyncHelper { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RenderingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime ServiceDateEnd { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime ServiceDateStart { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SuperbillStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<AR_ViewSuperbillAggregate> AR_ViewSuperbillAggregateSuperbill { get { return GetRelatedObjects<AR_ViewSuperbillAggregate>("SuperbillUid"); } }
        public Account Account { get { return GetRelatedObject<Account>("AccountUid"); } set { SetRelatedObject("AccountUid", value); } }
        public Provider ClaimingProvider { get { return GetRelatedObject<Provider>("ClaimingProviderUid"); } set { SetRelatedObject("ClaimingProviderUid", value); } }
        public FinancialCenter FinancialCenter { get { return GetRelatedObject<FinancialCenter>("FinancialCenterUid"); } set { SetRelatedObject("FinancialCenterUid", value); } }
        public enum LiabilityOwnerDeterminationEnum { None = 0 }
        public Patient Patient { get { return GetRelatedObject<Patient>("PatientUid"); } set { SetRelatedObject("PatientUid", value); } }
        public IEntityObjectList<RelSuperbillCombinedServices> RelSuperbillCombinedServicesTargetSuperbill { get { return GetRelatedObjects<RelSuperbillCombinedServices>("TargetSuperbillUid"); } }
        public Superbill SuperbillAggregateSuperbill { get { return GetRelatedObject<Superbill>("SuperbillAggregateSuperbillUid"); } set { SetRelatedObject("SuperbillAggregateSuperbillUid", value); } }
        public IEntityObjectList<SuperbillDiagnosis> SuperbillDiagnosisSuperbill { get { return GetRelatedObjects<SuperbillDiagnosis>("SuperbillUid"); } }
        public IEntityObjectList<SuperbillProcedure> SuperbillProcedureSuperbill { get { return GetRelatedObjects<SuperbillProcedure>("SuperbillUid"); } }
        public ListSuperbillStatus SuperbillStatus { get { return GetRelatedObject<ListSuperbillStatus>("SuperbillStatusUid"); } set { SetRelatedObject("SuperbillStatusUid", value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
    }

    public class SuperbillFactory : ObjectFactory<Superbill>
    {
        public SuperbillFactory(ObjectContext context) : base(context) { }
    }

    /// <summary>Copies of entity rows (the Clone methods of the entities).</summary>
    internal static class EntityCopy
    {
        /// <summary>A new T in <paramref name="context"/> with the source's column values (but its key), then the values given.</summary>
        internal static T Clone<T>(T source, ObjectContext context, System.Collections.Generic.IDictionary<string, object> values) where T : EntityObject
        {
            T copy = context.CreateObject<T>();
            foreach (string column in source.EntityMap.Columns)
            {
                if (column != source.EntityMap.PrimaryKeyColumn)
                    copy.Row[column] = source.Row[column];
            }
            if (values != null)
            {
                foreach (var value in values)
                    copy.SetProperty(value.Key, value.Value);
            }
            return copy;
        }
    }
}
