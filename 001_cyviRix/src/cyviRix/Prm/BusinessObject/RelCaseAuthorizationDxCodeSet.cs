/*
 * Points a code set row at a RelCaseAuthorizationDx, both as a Guid key and as a navigation over
 * that same RelCaseAuthorizationDxUid column.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCaseAuthorizationDxCodeSet : EntityObject
    {
        public RelCaseAuthorizationDx RelCaseAuthorizationDx { get { return GetRelatedObject<RelCaseAuthorizationDx>("RelCaseAuthorizationDxUid"); } set { SetRelatedObject("RelCaseAuthorizationDxUid", value); } }
        public Guid RelCaseAuthorizationDxUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
