/*
 * Link entity that pairs an external material source with a UserPRM row by their two Guid keys.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelExternalMaterialSourceUserPRM : EntityObject
    {
        public Guid ExternalMaterialSourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserPRMUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
