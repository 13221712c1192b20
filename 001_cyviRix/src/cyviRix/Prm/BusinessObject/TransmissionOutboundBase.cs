using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class TransmissionOutboundBase : EntityObject
    {
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
