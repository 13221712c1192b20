/*
 * Internal holder that receives Twilio SMS service parameters at construction and keeps them in a
 * read-only field.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using System.Net.Http;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
    internal class SendTwilioSMSDirect
    {
        private readonly TwilioSMSServiceParameters _SMSServiceParameters;
        /// <summary>
        /// The parameters are stored as given, with no null check.
        /// </summary>
        internal SendTwilioSMSDirect(TwilioSMSServiceParameters SMSServiceParameters)
        {
            _SMSServiceParameters = SMSServiceParameters;
        }



    }

}
