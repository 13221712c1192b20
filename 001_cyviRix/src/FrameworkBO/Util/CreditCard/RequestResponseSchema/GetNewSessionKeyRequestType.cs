/*
 * Request naming the person for whom a new session key is wanted.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetNewSessionKeyRequestType
    {
        public string PersonUid { get; set; }
    }
}
