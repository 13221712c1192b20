using cyviRix.FrameworkBO.Util.SMSServices;
namespace FrameworkBO.Server.SMSMessaging.SMSServices
{
    /// <summary>
    /// Twilio SMS implementation for SendingDirect
    /// </summary>
    internal class SendTwilioSMSDirect
    {
        /// <summary>
        /// Holds the Twilio parameters passed in at construction; this class keeps no other state.
        /// </summary>
        private readonly TwilioSMSServiceParameters _SMSServiceParameters;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="SMSServiceParameters"></param>
        internal SendTwilioSMSDirect(TwilioSMSServiceParameters SMSServiceParameters)
        {
            _SMSServiceParameters = SMSServiceParameters;

        }
    }
}
