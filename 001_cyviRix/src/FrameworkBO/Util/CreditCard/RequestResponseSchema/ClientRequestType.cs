/*
 * ProcessClientRequest deserializes this envelope and reads only ActionName from it to choose the
 * handler.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ClientRequestType
    {
        public string ActionName { get; set; }
        public InputArgumentsType InputArguments { get; set; }
        public string RemoteSessionId { get; set; }
        public string UserPRMUid { get; set; }
    }
}
