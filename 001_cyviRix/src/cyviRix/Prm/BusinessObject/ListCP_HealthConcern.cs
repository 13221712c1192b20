using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Maps a health concern list row with its Guid key, its name, an IsRisk flag and the Guid of
    /// the last modifier. This type has no factory.
    /// </summary>
    public class ListCP_HealthConcern : EntityObject
    {
        public Guid CP_HealthConcernUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsRisk { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
