// Stands in for the health information exchange's portal, which opens a patient's record for a user from a signed
// SAML response (the form field "SAMLResponse", Base64 of the response XML) posted to its address. This stand-in
// listens on 127.0.0.1: a response whose assertion carries a valid enveloped signature made with a certificate a test
// trusts opens a session (its assertion attributes are kept) and is redirected to the session's viewer page, which
// answers 200; anything else is refused with 403.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs.CallarexHIE
{
    public class CallarexHieStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<X509Certificate2> _trusted = new List<X509Certificate2>();
        private readonly object _lock = new object();

        /// <summary>The attributes of each accepted assertion, by session id.</summary>
        public Dictionary<string, Dictionary<string, string>> Sessions { get; } = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The address the SAML response is posted to.</summary>
        public string Url { get; }

        public CallarexHieStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            Url = "http://127.0.0.1:" + port + "/saml";
        }

        /// <summary>Assertions signed with this certificate's key are accepted.</summary>
        public void Trust(X509Certificate2 certificate)
        {
            lock (_lock) { _trusted.Add(certificate); }
        }

        public CallarexHieStandIn Start()
        {
            _listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "CallarexHieStandIn" }.Start();
            return this;
        }

        public void Dispose()
        {
            try { _listener.Close(); } catch (ObjectDisposedException) { }
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception) { context.Response.StatusCode = 403; context.Response.Close(); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            string path = context.Request.Url.AbsolutePath;
            if (path == "/viewer")
            {
                lock (_lock) { response.StatusCode = Sessions.ContainsKey(context.Request.QueryString["session"] ?? "") ? 200 : 403; }
                response.Close();
                return;
            }
            string form;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) { form = reader.ReadToEnd(); }
            string saml = form.Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p[0] == "SAMLResponse").Select(p => WebUtility.UrlDecode(p[1])).FirstOrDefault();
            Dictionary<string, string> attributes = context.Request.HttpMethod == "POST" && path == "/saml" && saml != null ? Verify(saml) : null;
            if (attributes == null)
            {
                response.StatusCode = 403;
                response.Close();
                return;
            }
            string session = Guid.NewGuid().ToString("N");
            lock (_lock) { Sessions[session] = attributes; }
            response.Redirect("http://127.0.0.1:" + context.Request.Url.Port + "/viewer?session=" + session);
            response.Close();
        }

        /// <summary>The assertion's attributes when its signature checks out with a trusted certificate, else null.</summary>
        private Dictionary<string, string> Verify(string base64)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
            ns.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            var assertion = (XmlElement)doc.SelectSingleNode("//saml:Assertion", ns);
            var signature = (XmlElement)assertion?.SelectSingleNode("ds:Signature", ns);
            if (signature == null) return null;
            var signed = new SignedXml(assertion);
            signed.LoadXml(signature);
            bool valid;
            lock (_lock) { valid = _trusted.Any(c => signed.CheckSignature(c, true)); }
            if (!valid) return null;
            return assertion.SelectNodes("saml:AttributeStatement/saml:Attribute", ns).Cast<XmlElement>()
                .ToDictionary(a => a.GetAttribute("Name"), a => a.SelectSingleNode("saml:AttributeValue", ns)?.InnerText);
        }
    }
}
