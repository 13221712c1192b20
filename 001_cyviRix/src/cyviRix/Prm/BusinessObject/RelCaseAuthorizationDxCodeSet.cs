using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCaseAuthorizationDxCodeSet : EntityObject
    {
        public string RelCaseAuthorizationDx { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
