/*
 * Holds the settings used to send SMS through Twilio: an authorization value, base URL, content
 * type, and from and to numbers. LoadSMSServiceParametersFromDatabase makes one
 * ListProductParameter lookup per property through the given object context.
 * LoadTestSMSServiceParameters fills the same properties with fixed values and needs no context.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
    /// <summary>
    /// Supports the loading of SMS service Twilio parameters
    /// </summary>
    internal class TwilioSMSServiceParameters
    {
        public string Authorization { get; set; }

        public string BaseUrl { get; set; }

        public string ContentType { get; set; }

        public string From { get; set; }

        public string To { get; set; }

        /// <summary>
        /// Stores whatever each of the five lookups returns, without checking for empty values.
        /// </summary>
        public static TwilioSMSServiceParameters LoadSMSServiceParametersFromDatabase(ObjectContext objectContext)
        {
            TwilioSMSServiceParameters smsServiceParameters = new TwilioSMSServiceParameters
            {
                Authorization = ListProductParameter.GetParameterValueString(objectContext, "SendGrid.Authorization"),
                From = ListProductParameter.GetParameterValueString(objectContext, "SendGrid.DefaultFromAddress"),
                To = ListProductParameter.GetParameterValueString(objectContext, "SendGrid.DefaultFromName"),
                BaseUrl = ListProductParameter.GetParameterValueString(objectContext, "SendGrid.BaseUrl"),
                ContentType = ListProductParameter.GetParameterValueString(objectContext, "SendGrid.ContentType")
            };
            return smsServiceParameters;
        }

        /// <summary>
        /// Never touches the database. Authorization already carries the "Basic " prefix, and
        /// ContentType matches the form encoding that SMSService.BuildRequestDto uses.
        /// </summary>
        public static TwilioSMSServiceParameters LoadTestSMSServiceParameters()
        {
            TwilioSMSServiceParameters smsServiceParameters = new TwilioSMSServiceParameters();
            smsServiceParameters.Authorization = "Basic <TWILIO_AUTHORIZATION>";
            smsServiceParameters.From = "+15550100001";
            smsServiceParameters.To = "+15550100002";
            smsServiceParameters.BaseUrl = "https://api.twilio.com/2010-04-01/Accounts/<TWILIO_ACCOUNT_SID>/Messages.json";
            smsServiceParameters.ContentType = "application/x-www-form-urlencoded";

            return smsServiceParameters;
        }
    }
}
