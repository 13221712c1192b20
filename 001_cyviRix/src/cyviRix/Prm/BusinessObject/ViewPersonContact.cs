using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewPersonContact : EntityObject
    {
        public Guid PersonContactUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
