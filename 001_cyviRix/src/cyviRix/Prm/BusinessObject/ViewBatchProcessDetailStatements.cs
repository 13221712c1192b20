/*
 * Entity object exposing just an AttachmentUid Guid through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewBatchProcessDetailStatements : EntityObject
    {
        public Guid AttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
