/*
 * Exposes only the Guid key of a user-defined control group, and declares no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListUserDefinedControlGroup : EntityObject
    {
        public Guid ListUserDefinedControlGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
