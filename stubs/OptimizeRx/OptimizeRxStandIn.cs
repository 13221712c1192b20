// Stand-in for OptimizeRx's login content service (an ad service, not rebuilt): a plain server on 127.0.0.1 (product
// parameter OptimizeRX.LoginContentRequest.Url) that takes the product's XML request (its template is the product
// parameter OptimizeRX.LoginContentRequest.XMLRequestTemplate, filled with the practitioner's NPI and the key) and
// answers, for a request carrying the key it was made with, a StandardTag holding the content a test stored for the
// practitioner's NPI (empty when none); other requests are refused.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Stubs.PlatformServices;

namespace Stubs.OptimizeRx
{
    public sealed class OptimizeRxStandIn : LoopbackHttpServer
    {
        private readonly string _key;
        private readonly Dictionary<string, string> _content = new Dictionary<string, string>();

        public OptimizeRxStandIn(string key) : base("OptimizeRx")
        {
            _key = key;
        }

        /// <summary>Stores the login content shown to the practitioner of that NPI.</summary>
        public void SetContent(string npi, string content)
        {
            lock (_content) _content[npi] = content;
        }

        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
            XElement request;
            try { request = XDocument.Parse(Encoding.UTF8.GetString(body)).Root; }
            catch (System.Xml.XmlException) { request = null; }
            string Field(string name) => request?.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
            if (context.Request.HttpMethod != "POST" || Field("Key") != _key)
            {
                Reply(context, 401, "Unauthorized", "text/plain");
                return;
            }
            string content;
            lock (_content) _content.TryGetValue(Field("PractitionerId") ?? string.Empty, out content);
            Reply(context, 200, new XElement("LoginContentResponse", new XElement("StandardTag", content ?? string.Empty)).ToString(), "application/xml");
        }
    }
}
