/*
 * Turns raw Twilio replies into objects: a reply body is either form-encoded or wrapped in a
 * <rest> XML document, and a send reply is JSON.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
    public class SMSResponseProcessor : FrameworkBO.Util.SMSServices.ISMSResponseProcessor
    {
        public FrameworkBO.Util.SMSServices.SMSReplyResponse ProcessReplyResponse(string requestBody)
        {
            FrameworkBO.Util.SMSServices.SMSReplyResponse smsrr;
            // Only a body starting exactly with "<rest>" takes the XML path; requestBody must not
            // be null.
            if (requestBody.StartsWith("<rest>"))
            {
                XmlDocument doc = new XmlDocument();
                // Without a resolver the parser does not fetch external DTDs or entities.
                doc.XmlResolver = null;
                doc.LoadXml(requestBody);
                XmlNode node = doc.FirstChild;
                // The Body element's text is the form-encoded payload that SMSReplyResponse maps
                // onto its properties.
                node = node.SelectSingleNode("Body");
                smsrr = new FrameworkBO.Util.SMSServices.SMSReplyResponse(node.InnerText);
            }
            else
            {
                smsrr = new FrameworkBO.Util.SMSServices.SMSReplyResponse(requestBody);
            }
            return smsrr;
        }

        public FrameworkBO.Util.Notifications.Twilio.SMSSendResponse ProcessSendResponse(string jsonBody)
        {
            try
            {
                var smsdr = Newtonsoft.Json.JsonConvert.DeserializeObject<FrameworkBO.Util.Notifications.Twilio.SMSSendResponse>(jsonBody);
                smsdr.ResponseRaw = jsonBody;
                return smsdr;
            }
            catch(Exception ex)
            {
                // A parse failure still returns a response, marked with error_code "-1" and the
                // exception message, and keeps the raw body.
                var smsdr = new FrameworkBO.Util.Notifications.Twilio.SMSSendResponse();
                smsdr.error_code = "-1";
                smsdr.ResponseRaw = jsonBody;
                smsdr.error_message = ex.Message;
                return smsdr;
            }
        }
    }
}
