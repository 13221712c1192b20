// Stand-in for the platform's metrics API (an outside server): on 127.0.0.1 (the product parameter MetricsApi.BaseUrl
// points at it), api/metrics keeps the metrics posted with a bearer token the identity server's stand-in gave out;
// other calls are refused.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Stubs.PlatformServices
{
    public sealed class MetricsApiStandIn : LoopbackJsonServer
    {
        private readonly IdentityServerStandIn _identity;
        private readonly List<string> _posts = new List<string>();

        public MetricsApiStandIn(IdentityServerStandIn identity) : base("MetricsApi")
        {
            _identity = identity;
        }

        /// <summary>The JSON bodies posted to api/metrics.</summary>
        public IList<string> Posts { get { lock (_posts) return _posts.ToList(); } }

        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
            if (!_identity.IsValidToken(Bearer(context.Request)))
            {
                Reply(context, 401, "{\"message\":\"Unauthorized\"}");
                return;
            }
            if (path != "api/metrics" || context.Request.HttpMethod != "POST")
            {
                Reply(context, 404, "{\"message\":\"Not found\"}");
                return;
            }
            lock (_posts) _posts.Add(Encoding.UTF8.GetString(body));
            Reply(context, 200, "{}");
        }
    }
}
