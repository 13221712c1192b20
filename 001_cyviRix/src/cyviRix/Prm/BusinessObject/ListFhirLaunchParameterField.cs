using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListFhirLaunchParameterField : EntityObject
    {
        public Guid ListFhirLaunchParameterFieldUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool GetListFhirLaunchParameterFields { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}
