// Stands in for IMO's problem list (IPL) service, an outside server that sorts a patient's problem list: listens on
// 127.0.0.1 (the product parameters "IMO.IPL.URL - Test" / "IMO.IPL.URL - Production" point the product at its
// categorize address; the clean call posts to the same address with "clean" in place of "categorize"). A call must
// carry Basic authorization for the client id and secret it was made with, else 401. IMO's clinical knowledge isn't
// rebuilt: each posted problem goes into the category a test stored for its IMO lexical id ("Other" when none is
// stored), categories in the order they were stored and problems in the order posted (alpha: rank by name and free
// text); problems posted with the same lexical id are answered as duplicates; lapsed and related stay empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Stubs.Imo
{
    public sealed class ImoIplStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<KeyValuePair<string, string>> _categories = new List<KeyValuePair<string, string>>();
        private readonly string _authorization;

        public ImoIplStandIn(string clientId, string clientSecret)
        {
            _authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(clientId + ":" + clientSecret));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "ImoIplStandIn" }.Start();
        }

        /// <summary>The service's root, with a trailing slash; it categorizes at {BaseUrl}api/categorize.</summary>
        public string BaseUrl { get; }

        /// <summary>The request bodies posted, in order.</summary>
        public List<string> Requests { get; } = new List<string>();

        /// <summary>The category that problems with this IMO lexical id fall in.</summary>
        public void SetCategory(string imoLexicalId, string category)
        {
            lock (_categories)
                _categories.Add(new KeyValuePair<string, string>(imoLexicalId, category));
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { context.Response.Abort(); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            if (context.Request.Headers["Authorization"] != _authorization)
            {
                Reply(context, 401, "{\"Message\":\"Unauthorized\"}");
                return;
            }
            if (context.Request.HttpMethod != "POST" || !(path.EndsWith("/categorize") || path.EndsWith("/clean")))
            {
                Reply(context, 404, "{\"Message\":\"No resource " + path + "\"}");
                return;
            }
            lock (Requests)
                Requests.Add(body);
            XElement request;
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(body), XmlDictionaryReaderQuotas.Max))
                request = XElement.Load(reader);
            var problems = (request.Element("Problems")?.Elements("item") ?? Enumerable.Empty<XElement>())
                .Select(p => new { Code = (string)p.Element("Code"), Text = (string)p.Element("FreeText") ?? "", LexicalId = (string)p.Element("ImoLexicalId") })
                .ToList();
            List<KeyValuePair<string, string>> stored;
            lock (_categories)
                stored = _categories.ToList();

            var categoryNames = stored.Select(c => c.Value).Distinct().Concat(new[] { "Other" }).ToList();
            var byCategory = problems
                .GroupBy(p => stored.Where(c => c.Key == p.LexicalId).Select(c => c.Value).DefaultIfEmpty("Other").First())
                .OrderBy(g => categoryNames.IndexOf(g.Key))
                .ToList();
            var categories = byCategory.Select(g => "{\"Name\":" + Quote(g.Key)
                + ",\"SortOrder\":" + SortOrder(byCategory.Select(c => c.Key).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList().IndexOf(g.Key), categoryNames.IndexOf(g.Key))
                + ",\"Problems\":" + ProblemList(g.Select(p => p.Code).ToList(), g.OrderBy(p => p.Text, StringComparer.OrdinalIgnoreCase).Select(p => p.Code).ToList()) + "}");
            var duplicates = problems.Where(p => !string.IsNullOrEmpty(p.LexicalId)).GroupBy(p => p.LexicalId).Where(g => g.Count() > 1)
                .Select(g => "{\"Problems\":" + ProblemList(g.Select(p => p.Code).ToList(), g.Select(p => p.Code).ToList()) + "}");
            Reply(context, 200, "{\"Categories\":[" + string.Join(",", categories) + "],\"Duplicates\":[" + string.Join(",", duplicates)
                + "],\"Lapsed\":[],\"Related\":[]}");
        }

        private static string ProblemList(List<string> imoOrder, List<string> alphaOrder)
        {
            return "[" + string.Join(",", imoOrder.Select((code, i) => "{\"Code\":" + Quote(code) + ",\"SortOrder\":" + SortOrder(alphaOrder.IndexOf(code), i) + "}")) + "]";
        }

        private static string SortOrder(int alpha, int imo)
        {
            return "{\"alpha\":" + (alpha + 1) + ",\"imo\":" + (imo + 1) + "}";
        }

        private static string Quote(string value)
        {
            return value == null ? "null" : "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }
    }
}
