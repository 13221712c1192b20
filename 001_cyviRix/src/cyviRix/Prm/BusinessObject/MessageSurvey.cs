/*
 * A survey message part stored as an entity row. Its MessageXml column holds a patient portal
 * message: GetMessageDto parses it through IcPatientPortalMessageDtoHelper, and UpdateMessageXml
 * writes one back the same way.
 */
using System;
using Neo.Core;
using Neo.Framework;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageSurvey : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.OfXml(MessageXml); }

        public Guid MessageSurveyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int CompleteRequest { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MessageXml { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>
        /// The portal message kept in MessageXml; when it does not parse, null, or the parse error
        /// when throwOnError is set.
        /// </summary>
        public IcPatientPortalMessageDto GetMessageDto(bool throwOnError)
        {
            try
            {
                // Any exception from parsing goes to the filter below. With throwOnError set, the
                // filter is false, so the exception propagates unchanged.
                return IcPatientPortalMessageDtoHelper.FromXml(MessageXml);
            }
            catch (Exception) when (!throwOnError)
            {
                // Callers passing false must handle a null result.
                return null;
            }
        }

        /// <summary>Stores the portal message as the survey's MessageXml.</summary>
        public void UpdateMessageXml(IcPatientPortalMessageDto patientPortalMessageDto)
        {
            // Replaces the whole column value rather than merging with the earlier XML.
            MessageXml = IcPatientPortalMessageDtoHelper.ToXml(patientPortalMessageDto);
        }
        /// <summary>
        /// Static, so it is a type marker and not a column of the row.
        /// </summary>
        public static readonly Guid MessageType = SystemGuid.SurveyMessageType;
    }

    public class MessageSurveyFactory : ObjectFactory<MessageSurvey>
    {
        public MessageSurveyFactory(ObjectContext context) : base(context) { }
    }
}
