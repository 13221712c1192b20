using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Util.Caching;
using cyviRix.FrameworkBO.Util.EncryptionProvider;
using cyviRix.FrameworkBO.Util.LoanerSearch;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using System.Net.Http;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
    /// <summary>
    /// Holds only the service parameters given at construction.
    /// </summary>
    internal class SendTwilioSMSDirect
    {
        private readonly TwilioSMSServiceParameters _SMSServiceParameters;
        internal SendTwilioSMSDirect(TwilioSMSServiceParameters SMSServiceParameters)
        {
            _SMSServiceParameters = SMSServiceParameters;
        }



    }

}
