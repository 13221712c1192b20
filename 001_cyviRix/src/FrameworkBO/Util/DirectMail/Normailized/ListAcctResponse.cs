/*
 * Wraps a list of accounts with the action, resource, state and description of the listing call.
 */
using System.Collections.Generic;

namespace FrameworkBO.Util.DirectMail.Normailized
{
    public class ListAcctResponse
    {
        public List<ListAcctAccounts> accounts { get; set; }
        public string action { get; set; }
        public string description { get; set; }
        public string resource { get; set; }
        public string state { get; set; }
    }

}
