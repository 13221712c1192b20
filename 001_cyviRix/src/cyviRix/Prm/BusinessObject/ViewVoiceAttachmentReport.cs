/*
 * Exposes a voice attachment report row that pairs a patient Uid with a visit Uid, with a factory
 * for context-bound lookups.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewVoiceAttachmentReport : EntityObject
    {
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ViewVoiceAttachmentReportFactory : ObjectFactory<ViewVoiceAttachmentReport>
    {
        public ViewVoiceAttachmentReportFactory(ObjectContext context) : base(context) { }
    }
}
