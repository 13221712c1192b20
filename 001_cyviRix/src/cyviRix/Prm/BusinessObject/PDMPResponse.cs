/*
 * Stores one PDMPResponse entity: it ties a MessageUid and a VisitUid to a ReportID, a ServicedBy
 * text and a creation date. PDMPResponseFactory creates and finds these within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PDMPResponse : EntityObject
    {
        public Guid PDMPResponseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime CreatedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// MessageUid and VisitUid are bare keys with no related-object properties here.
        /// </summary>
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ReportID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ServicedBy { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PDMPResponseFactory : ObjectFactory<PDMPResponse>
    {
        public PDMPResponseFactory(ObjectContext context) : base(context) { }
    }
}
