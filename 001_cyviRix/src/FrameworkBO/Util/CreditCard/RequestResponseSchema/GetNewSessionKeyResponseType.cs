/*
 * Response returning a session key and its expiry beside the person it belongs to. The expiry is
 * kept as a string, not a DateTime.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetNewSessionKeyResponseType
    {
        public string PersonUid { get; set; }
        public string WebWidgetSessionKey { get; set; }
        public string WebWidgetSessionKeyExpires { get; set; }
    }
}
