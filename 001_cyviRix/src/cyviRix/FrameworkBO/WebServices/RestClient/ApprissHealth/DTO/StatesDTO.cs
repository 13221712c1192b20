/*
 * Wraps the list of states, so inside RequestDTO it serializes as "states": {"states": [...]}.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO
{
    public class StatesDTO
    {
        public List<string> states { get; set; }
    }
}
