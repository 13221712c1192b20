using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FinancialCenter : EntityObject
    {
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid FinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MerchantId { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public static class Properties { public static readonly System.Reflection.PropertyInfo FinancialCenterUid = typeof(FinancialCenter).GetProperty("FinancialCenterUid"); }
        public Guid StatementModelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class FinancialCenterFactory : ObjectFactory<FinancialCenter>
    {
        public FinancialCenterFactory(ObjectContext context) : base(context) { }
    }
}
