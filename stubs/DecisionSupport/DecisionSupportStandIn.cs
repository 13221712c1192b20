// Stands in for the decision-support engine's patient evaluation service (PES: the D1_PES WCF contract of
// 001_cyviRix/src/FrameworkBO/D1_PESService, SOAP 1.1 over basic HTTP with MTOM and Basic authentication). The product
// reads its address, user name and password from the DiagnosisOne product parameters. It listens on 127.0.0.1 and
// keeps what it is sent: a published simple catalog is kept by its code and a retrieval hands back its rule ids; an
// evaluation's zipped batch is unzipped and kept, and is answered with a zipped MCCI_IN200101 batch that accepts each
// patient message without a report, since there is no rules engine here to evaluate them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace Stubs.DecisionSupport
{
    /// <summary>A rule catalog published to the engine.</summary>
    public class PublishedCatalog
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> RuleFirstVersionIds { get; } = new List<string>();
    }

    /// <summary>An evaluation batch the engine received: the catalog and the unzipped request documents.</summary>
    public class EvaluationBatch
    {
        public string CatalogName { get; set; }
        public List<XDocument> Documents { get; } = new List<XDocument>();
    }

    public class DecisionSupportStandIn : IDisposable
    {
        private static readonly XNamespace Hl7 = "urn:hl7-org:v3";
        private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _authorization;

        public Dictionary<string, PublishedCatalog> Catalogs { get; } = new Dictionary<string, PublishedCatalog>();
        public List<EvaluationBatch> Batches { get; } = new List<EvaluationBatch>();
        /// <summary>The address to put in the DiagnosisOne URL parameter.</summary>
        public string Url { get; }

        /// <summary>Calls are answered only with these Basic credentials.</summary>
        public DecisionSupportStandIn(string userName, string password)
        {
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/D1_PES/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); } catch { return; }
                try { Handle(context); }
                catch (Exception ex) { Reply(context, 500, "<s:Fault><faultcode>s:Server</faultcode><faultstring>" + SecurityElement.Escape(ex.Message) + "</faultstring></s:Fault>"); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            // Only this exact header string is accepted, so a client that writes the scheme as
            // "basic", or adds other whitespace, gets 401 here, although HTTP treats the scheme
            // name as case-insensitive.
            if (context.Request.Headers["Authorization"] != _authorization)
            {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"D1_PES\"");
                context.Response.Close();
                return;
            }
            XElement call = ReadBody(context.Request);
            string reply;
            lock (Catalogs)
            {
                switch (call.Name.LocalName)
                {
                    case "evaluatePatient_hl7_v3_cda_r2_batch_mtom":
                        reply = Element(call, "zippedBatch", Convert.ToBase64String(Evaluate(Arg(call, "catalogName"), Convert.FromBase64String(Arg(call, "zippedBatch")))));
                        break;
                    case "publishPublicSimpleCatalog":
                        reply = Element(call, "publishPublicSimpleCatalogResult", "<TYPE>S</TYPE>");
                        Publish(call.Elements().Single());
                        break;
                    case "retrievePublicCatalog":
                        reply = Element(call, "retrievePublicCatalogResult", Retrieve(Arg(call, "catalogCode")));
                        break;
                    default:
                        throw new NotSupportedException("The decision-support stand-in has no operation " + call.Name.LocalName);
                }
            }
            Reply(context, 200, reply);
        }

        private static string Arg(XElement call, string name)
        {
            return call.Elements().Single(e => e.Name.LocalName == name).Value;
        }

        private static string Element(XElement call, string name, string inner)
        {
            return "<" + call.Name.LocalName + "Response xmlns=\"" + call.Name.NamespaceName + "\"><" + name + ">" + inner + "</" + name + "></" + call.Name.LocalName + "Response>";
        }

        private void Publish(XElement catalog)
        {
            XElement row = catalog.Elements().Single(e => e.Name.LocalName == "d1_public_simple_rule_catalogRow");
            var published = new PublishedCatalog { Code = Arg(row, "CODE"), Name = Arg(row, "NAME"), Description = Arg(row, "DESCRIPTION") };
            published.RuleFirstVersionIds.AddRange(catalog.Descendants().Where(e => e.Name.LocalName == "string").Select(e => e.Value));
            Catalogs[published.Code] = published;
        }

        private string Retrieve(string code)
        {
            PublishedCatalog catalog;
            if (!Catalogs.TryGetValue(code, out catalog))
                return "<D1Ack><TYPE>S</TYPE></D1Ack>";
            return "<D1Ack><TYPE>RESULT</TYPE></D1Ack><d1PublicCatalog><d1_public_rule>" +
                string.Concat(catalog.RuleFirstVersionIds.Select(id => "<anyType xmlns:q=\"http://www.w3.org/2001/XMLSchema\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" i:type=\"q:string\">" + SecurityElement.Escape(id) + "</anyType>")) +
                "</d1_public_rule></d1PublicCatalog>";
        }

        /// <summary>Keeps the batch and answers each patient message as accepted, with no report.</summary>
        private byte[] Evaluate(string catalogName, byte[] zipped)
        {
            var batch = new EvaluationBatch { CatalogName = catalogName };
            using (var archive = new ZipArchive(new MemoryStream(zipped), ZipArchiveMode.Read))
                foreach (ZipArchiveEntry entry in archive.Entries)
                    using (Stream stream = entry.Open())
                        batch.Documents.Add(XDocument.Load(stream));
            Batches.Add(batch);
            int messages = batch.Documents.Sum(d => d.Descendants(Hl7 + "RCMR_IN000002UV01").Count());
            var response = new XElement(Hl7 + "MCCI_IN200101", new XAttribute(XNamespace.Xmlns + "urn", Hl7.NamespaceName),
                new XElement(Hl7 + "batchTotalNumber", new XAttribute("value", messages)),
                Enumerable.Range(0, messages).Select(i => new XElement(Hl7 + "message",
                    new XElement(Hl7 + "acknowledgement", new XElement(Hl7 + "typeCode", new XAttribute("code", "AA"))))));
            using (var output = new MemoryStream())
            {
                using (var archive = new ZipArchive(output, ZipArchiveMode.Create))
                using (Stream stream = archive.CreateEntry("Response.xml").Open())
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(response.ToString(SaveOptions.DisableFormatting));
                    stream.Write(bytes, 0, bytes.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>The call element of the SOAP body; an MTOM request's binary parts referenced by xop:Include are put back inline.</summary>
        private static XElement ReadBody(HttpListenerRequest request)
        {
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            string text = Encoding.GetEncoding(28591).GetString(body);
            var parts = new Dictionary<string, string>();
            string envelope = text;
            // Mono's client puts the multipart headers, boundary included, at the top of the body.
            Match boundary = Regex.Match((request.ContentType ?? string.Empty) + "\n" + text.Substring(0, Math.Min(text.Length, 1024)), "boundary=\"?([^\";\r\n]+)\"?");
            if (boundary.Success)
            {
                foreach (string part in text.Split(new[] { "--" + boundary.Groups[1].Value }, StringSplitOptions.None))
                {
                    int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (split < 0)
                        continue;
                    Match id = Regex.Match(part.Substring(0, split), "Content-ID:\\s*<([^>]+)>", RegexOptions.IgnoreCase);
                    string content = part.Substring(split + 4);
                    content = content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content;
                    if (content.TrimStart().StartsWith("<") && envelope == text)
                        envelope = content;
                    else if (id.Success)
                        parts[id.Groups[1].Value] = content;
                }
            }
            XDocument document = XDocument.Parse(Encoding.UTF8.GetString(Encoding.GetEncoding(28591).GetBytes(envelope)));
            foreach (XElement include in document.Descendants(XName.Get("Include", "http://www.w3.org/2004/08/xop/include")).ToList())
            {
                string cid = Uri.UnescapeDataString(include.Attribute("href").Value.Substring(4));
                include.Parent.Value = Convert.ToBase64String(Encoding.GetEncoding(28591).GetBytes(parts[cid]));
            }
            return document.Root.Elements().First(e => e.Name.LocalName == "Body").Elements().First();
        }

        /// <summary>Answers in MTOM, as the product's binding expects.</summary>
        private static void Reply(HttpListenerContext context, int status, string body)
        {
            string part = "--D1PES\r\nContent-ID: <body>\r\nContent-Transfer-Encoding: 8bit\r\nContent-Type: application/xop+xml;charset=utf-8;type=\"text/xml\"\r\n\r\n" +
                "<s:Envelope xmlns:s=\"" + Soap + "\"><s:Body>" + body + "</s:Body></s:Envelope>\r\n--D1PES--\r\n";
            byte[] bytes = Encoding.UTF8.GetBytes(part);
            context.Response.StatusCode = status;
            context.Response.ContentType = "multipart/related; type=\"application/xop+xml\"; boundary=\"D1PES\"; start=\"<body>\"; start-info=\"text/xml\"";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
