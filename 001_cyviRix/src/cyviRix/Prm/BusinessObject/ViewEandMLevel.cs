/*
 * Entity object exposing a single ProviderUid Guid through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewEandMLevel : EntityObject
    {
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
