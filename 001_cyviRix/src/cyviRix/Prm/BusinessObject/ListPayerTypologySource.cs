using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A source of payment typology code (the payer's type, as insurance plans name it).</summary>
    public class ListPayerTypologySource : EntityObject
    {
        public Guid PayerTypologySourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListPayerTypologySourceFactory : ObjectFactory<ListPayerTypologySource>
    {
        public ListPayerTypologySourceFactory(ObjectContext context) : base(context) { }
    }
}
