/*
 * Stores one claim format value string for a value type, provider and service site, each held as a
 * key column without navigation, plus a factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ClaimFormatValue : EntityObject
    {
        public Guid ClaimFormatValueTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The ProviderUid column name as a constant, matching the property above.
        /// </summary>
        public const string ProviderUidColumn = "ProviderUid";
        public string Value { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ClaimFormatValueFactory : ObjectFactory<ClaimFormatValue>
    {
        public ClaimFormatValueFactory(ObjectContext context) : base(context) { }
    }
}
