/*
 * Maps a provider's EPCS row: a digital signature kept as XML text and an inactive switch, read
 * from an ObjectContext by ProviderEPCSFactory. Nothing here parses or checks the XML.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ProviderEPCS : EntityObject
    {
        public Guid ProviderEPCSUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DigitalSignatureXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class ProviderEPCSFactory : ObjectFactory<ProviderEPCS>
    {
        public ProviderEPCSFactory(ObjectContext context) : base(context) { }
    }
}
