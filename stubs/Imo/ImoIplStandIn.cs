// Stands in for IMO's problem list (IPL) service, an outside server that sorts a patient's problem list: listens on
// 127.0.0.1 (the product parameters "IMO.IPL.URL - Test" / "IMO.IPL.URL - Production" point the product at its
// categorize address; the clean call posts to the same address with "clean" in place of "categorize"). A call must
// carry Basic authorization for the client id and secret it was made with, else 401. IMO's clinical knowledge isn't
// rebuilt: each posted problem goes into the category a test stored for its IMO lexical id ("Other" when none is
// stored), categories in the order they were stored and problems in the order posted (alpha: rank by name and free
// text); problems posted with the same lexical id are answered as duplicates; lapsed and related stay empty.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Stubs.PlatformServices;

namespace Stubs.Imo
{
    public sealed class ImoIplStandIn : LoopbackHttpServer
    {
        private readonly List<KeyValuePair<string, string>> _categories = new List<KeyValuePair<string, string>>();
        private readonly string _authorization;

        /// <summary>The service categorizes at {BaseUrl}api/categorize.</summary>
        public ImoIplStandIn(string clientId, string clientSecret) : base("ImoIplStandIn")
        {
            _authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(clientId + ":" + clientSecret));
        }

        /// <summary>The request bodies posted, in order.</summary>
        public List<string> Requests { get; } = new List<string>();

        /// <summary>The category that problems with this IMO lexical id fall in.</summary>
        public void SetCategory(string imoLexicalId, string category)
        {
            lock (_categories)
                _categories.Add(new KeyValuePair<string, string>(imoLexicalId, category));
        }

        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
            if (context.Request.Headers["Authorization"] != _authorization)
            {
                Reply(context, 401, "{\"Message\":\"Unauthorized\"}");
                return;
            }
            if (context.Request.HttpMethod != "POST" || !new[] { "categorize", "clean" }.Contains(path.Split('/').Last()))
            {
                Reply(context, 404, "{\"Message\":\"No resource " + path + "\"}");
                return;
            }
            lock (Requests)
                Requests.Add(Encoding.UTF8.GetString(body));
            XElement request;
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(body, XmlDictionaryReaderQuotas.Max))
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
    }
}
