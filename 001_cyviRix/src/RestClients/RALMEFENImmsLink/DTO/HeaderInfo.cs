/*
 * A single key and value pair, kept in lists by NorsaviaResource.Headers.
 */
using System.Web;

namespace RestClients.RALMEFENImmsLink.DTO
{
    public class HeaderInfo
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
