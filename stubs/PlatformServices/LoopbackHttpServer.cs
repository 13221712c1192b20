// The plumbing the platform-service stand-ins share: an HTTP listener on 127.0.0.1 at a free port, one request at a
// time, answered with JSON (or the content type given).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.PlatformServices
{
    /// <summary>
    /// The constructor finds a free port by briefly opening a TcpListener on port 0, then listens
    /// there and starts a background thread. That thread reads each request's whole body before
    /// handing it to Answer. An exception in Answer aborts only that response, and Dispose closes
    /// the listener, which ends the thread's GetContext loop.
    /// </summary>
    public abstract class LoopbackHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        protected LoopbackHttpServer(string name)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = name }.Start();
        }

        /// <summary>The server's address, ending in "/".</summary>
        public string BaseUrl { get; }

        /// <summary>Answers one request: path without its slashes, the request's body.</summary>
        protected abstract void Answer(HttpListenerContext context, string path, byte[] body);

        /// <summary>The bearer token of the request, or null.</summary>
        protected static string Bearer(HttpListenerRequest request)
        {
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            return authorization.StartsWith("Bearer ") ? authorization.Substring(7).Trim() : null;
        }

        /// <summary>The fields of a form-urlencoded body.</summary>
        protected internal static Dictionary<string, string> Form(byte[] body)
        {
            var fields = new Dictionary<string, string>();
            foreach (var pair in Encoding.UTF8.GetString(body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                fields[Unescape(parts[0])] = parts.Length > 1 ? Unescape(parts[1]) : string.Empty;
            }
            return fields;
        }

        protected static string Quote(string value)
        {
            return value == null ? "null" : "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        protected static void Reply(HttpListenerContext context, int status, string json, string contentType = "application/json")
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        private static string Unescape(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    byte[] body;
                    using (var buffer = new MemoryStream())
                    {
                        context.Request.InputStream.CopyTo(buffer);
                        body = buffer.ToArray();
                    }
                    Answer(context, context.Request.Url.AbsolutePath.Trim('/'), body);
                }
                catch (Exception) { context.Response.Abort(); }
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
