/*
 * Stores one file attached to a patient survey, holding the raw bytes with their size, type and
 * name, the survey-patient link key and a WebSurvey flag.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SurveyAttachment : EntityObject
    {
        public string AttachmentGroupType { get { return GetValue<string>(); } set { SetValue(value); } }
        public byte[] FileContents { get { return GetValue<byte[]>(); } set { SetValue(value); } }
        /// <summary>
        /// FileSize is its own stored column, not computed from FileContents, so nothing here keeps
        /// the two in step.
        /// </summary>
        public int FileSize { get { return GetValue<int>(); } set { SetValue(value); } }
        public string FileType { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid RelSurveyPatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool WebSurvey { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class SurveyAttachmentFactory : ObjectFactory<SurveyAttachment>
    {
        public SurveyAttachmentFactory(ObjectContext context) : base(context) { }
    }
}
