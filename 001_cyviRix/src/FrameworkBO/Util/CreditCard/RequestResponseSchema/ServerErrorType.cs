/*
 * Error part of a server reply: numeric code, message and an authentication-failure flag.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ServerErrorType
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsAuthenticationError { get; set; }
    }
}
