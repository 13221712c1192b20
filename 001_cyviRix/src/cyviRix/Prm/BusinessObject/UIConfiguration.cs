using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class UIConfiguration : EntityObject
    {
        public Guid UIConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
