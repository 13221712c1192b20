using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListeRxMessageType : EntityObject
    {
        public Guid MapPatient { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid eRxMessageTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListeRxMessageTypeFactory : ObjectFactory<ListeRxMessageType>
    {
        public ListeRxMessageTypeFactory(ObjectContext context) : base(context) { }
    }
}
