/*
 * Top-level server reply pairing an Error with the Results envelope; either reference may be null.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ServerResponseType
    {
        public ServerErrorType Error { get; set; }
        public ResultsType Results { get; set; }
    }
}
