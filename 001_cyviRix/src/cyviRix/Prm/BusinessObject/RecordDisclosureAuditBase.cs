using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RecordDisclosureAuditBase : EntityObject
    {
        public string RecipientTypes.ServiceSite { get { return GetValue<string>(); } set { SetValue(value); } }
        public RecipientTypes RecipientTypes.None { get { return GetRelatedObject<RecipientTypes>("RecipientTypes.NoneUid"); } set { SetRelatedObject("RecipientTypes.NoneUid", value); } }
    }
}
