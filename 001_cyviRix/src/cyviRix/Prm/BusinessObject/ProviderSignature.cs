using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ProviderSignature : EntityObject
    {
        public Guid ProviderSignatureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int GetSignatureImage { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool IsImage { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPermanentSignature { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        public string RelatedEntityObjects { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Signature { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
