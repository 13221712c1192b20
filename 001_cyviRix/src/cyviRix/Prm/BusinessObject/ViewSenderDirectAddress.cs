using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewSenderDirectAddress : EntityObject
    {
        public string AdditionalConfigurationXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DirectAddress { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FriendlyName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsDefault { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int IsOrganization { get { return GetValue<int>(); } set { SetValue(value); } }
        public int IsProvider { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ProviderLicense { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelSenderDirectAddressUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid TransmissionConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
