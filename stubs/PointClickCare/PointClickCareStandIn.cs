// Stands in for PointClickCare's public API (the partner's PointClickCareURL points the product at it). This stand-in
// listens on 127.0.0.1: POST /auth/token gives a bearer token to a client whose Basic credentials a test registered
// (AddClient), else 401; every /api call needs such a token, else 401. Under /api/public/preview1/orgs/{org}: POST
// patients/match answers the patients a test stored for the organization (AddPatient) whose first name, last name and
// birth date equal the ones asked for (case-insensitive); GET facs/{fac} answers the facility with its document
// categories (AddDocumentCategory), 404 for an unknown facility; POST patients/{patient}/documents (multipart: "file"
// and the JSON "metadata") keeps the document for a known patient and answers 201 with its id. Errors come in the API's
// {"errors":[{"message":...}]} form.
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

namespace Stubs.PointClickCare
{
    /// <summary>
    /// Patients, categories, tokens and uploaded documents live under one lock, which the test's
    /// Add calls and the listener thread share. The constructor only picks a free port and fixes
    /// Url, so Start must run before the first request, and Dispose ends the loop. Handle splits
    /// the path into segments, so parts[4] is the organization and parts[6] the patient or
    /// facility. Names match case-insensitively, and a missing field counts as empty. Multipart
    /// bodies are read as Latin-1, so the file's bytes come back unchanged. A bearer token never
    /// expires despite expires_in, and any exception is answered as a 500.
    /// </summary>
    public class PccPatient
    {
        public string OrgUid { get; set; }
        public string PatientId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string BirthDate { get; set; }
    }

    public class PccDocument
    {
        public string DocumentId { get; set; }
        public string OrgUid { get; set; }
        public string PatientId { get; set; }
        public string FileName { get; set; }
        public byte[] Content { get; set; }
        public string Metadata { get; set; }
    }

    public class PointClickCareStandIn : IDisposable
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _clients = new Dictionary<string, string>();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly List<PccPatient> _patients = new List<PccPatient>();
        private readonly Dictionary<string, List<string>> _categories = new Dictionary<string, List<string>>();

        public List<PccDocument> Documents { get; } = new List<PccDocument>();

        /// <summary>The API's base address (no trailing slash).</summary>
        public string Url { get; }

        public PointClickCareStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
        }

        public void AddClient(string clientId, string secret) { lock (_lock) { _clients[clientId] = secret; } }

        public void AddPatient(string orgUid, string patientId, string firstName, string lastName, string birthDate)
        {
            lock (_lock) { _patients.Add(new PccPatient { OrgUid = orgUid, PatientId = patientId, FirstName = firstName, LastName = lastName, BirthDate = birthDate }); }
        }

        /// <summary>A document category of the facility; its id is its place in the facility's list, from 1.</summary>
        public void AddDocumentCategory(string facId, string description)
        {
            lock (_lock)
            {
                if (!_categories.ContainsKey(facId)) _categories[facId] = new List<string>();
                _categories[facId].Add(description);
            }
        }

        public PointClickCareStandIn Start()
        {
            _listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "PointClickCareStandIn" }.Start();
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
                catch (Exception ex) { Write(context.Response, 500, Error(ex.Message)); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            byte[] body;
            using (var memory = new MemoryStream()) { request.InputStream.CopyTo(memory); body = memory.ToArray(); }
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string authorization = request.Headers["Authorization"] ?? "";
            lock (_lock)
            {
                if (path == "/auth/token" && request.HttpMethod == "POST")
                {
                    string[] credentials = authorization.StartsWith("Basic ")
                        ? Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
                    string secret;
                    if (credentials.Length != 2 || !_clients.TryGetValue(credentials[0], out secret) || secret != credentials[1])
                    {
                        Write(context.Response, 401, Error("invalid_client"));
                        return;
                    }
                    string token = Guid.NewGuid().ToString("N");
                    _tokens.Add(token);
                    Write(context.Response, 200, "{\"access_token\":\"" + token + "\",\"expires_in\":\"3600\"}");
                    return;
                }
                if (!authorization.StartsWith("Bearer ") || !_tokens.Contains(authorization.Substring(7)))
                {
                    Write(context.Response, 401, Error("Unauthorized"));
                    return;
                }
                string[] parts = path.Trim('/').Split('/');
                // api/public/preview1/orgs/{org}/...
                if (parts.Length < 6 || parts[0] != "api" || parts[3] != "orgs")
                {
                    Write(context.Response, 404, Error("Not found"));
                    return;
                }
                string org = parts[4];
                if (parts.Length == 7 && parts[5] == "patients" && parts[6] == "match" && request.HttpMethod == "POST")
                {
                    XElement asked = Parse(Encoding.UTF8.GetString(body));
                    var found = _patients.Where(p => p.OrgUid == org && Same(p.FirstName, asked, "firstName") && Same(p.LastName, asked, "lastName") && Same(p.BirthDate, asked, "birthDate"));
                    Write(context.Response, 200, "{\"data\":[" + string.Join(",", found.Select(p => "{\"patientId\":" + Quote(p.PatientId) + ",\"firstName\":" + Quote(p.FirstName)
                        + ",\"lastName\":" + Quote(p.LastName) + ",\"birthDate\":" + Quote(p.BirthDate) + "}")) + "]}");
                    return;
                }
                List<string> categories;
                if (parts.Length == 7 && parts[5] == "facs" && request.HttpMethod == "GET")
                {
                    if (!_categories.TryGetValue(parts[6], out categories))
                    {
                        Write(context.Response, 404, Error("Facility not found"));
                        return;
                    }
                    Write(context.Response, 200, "{\"facId\":" + parts[6] + ",\"pickList\":{\"documentCategories\":["
                        + string.Join(",", categories.Select((c, i) => "{\"id\":" + (i + 1) + ",\"description\":" + Quote(c) + ",\"isCustom\":false}")) + "]}}");
                    return;
                }
                if (parts.Length == 8 && parts[5] == "patients" && parts[7] == "documents" && request.HttpMethod == "POST")
                {
                    if (!_patients.Any(p => p.OrgUid == org && p.PatientId == parts[6]))
                    {
                        Write(context.Response, 404, Error("Patient not found"));
                        return;
                    }
                    var document = new PccDocument { DocumentId = Guid.NewGuid().ToString("N"), OrgUid = org, PatientId = parts[6] };
                    ReadParts(request.ContentType, body, document);
                    Documents.Add(document);
                    Write(context.Response, 201, "{\"documentId\":\"" + document.DocumentId + "\"}");
                    return;
                }
            }
            Write(context.Response, 404, Error("Not found"));
        }

        /// <summary>The "file" and "metadata" parts of a multipart/form-data body.</summary>
        private static void ReadParts(string contentType, byte[] body, PccDocument document)
        {
            string boundary = contentType.Split(';').Select(p => p.Trim()).First(p => p.StartsWith("boundary=")).Substring(9).Trim('"');
            string text = Latin1.GetString(body);
            foreach (string part in text.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0) continue;
                string headers = part.Substring(0, headerEnd);
                string content = part.Substring(headerEnd + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                if (headers.Contains("name=file") || headers.Contains("name=\"file\""))
                {
                    int at = headers.IndexOf("filename=", StringComparison.Ordinal);
                    document.FileName = headers.Substring(at + 9).Split(';', '\r')[0].Trim('"');
                    document.Content = Latin1.GetBytes(content);
                }
                else if (headers.Contains("name=metadata") || headers.Contains("name=\"metadata\""))
                {
                    document.Metadata = Encoding.UTF8.GetString(Latin1.GetBytes(content));
                }
            }
        }

        private static bool Same(string stored, XElement asked, string name)
        {
            return string.Equals(stored ?? "", asked.Element(name)?.Value ?? "", StringComparison.OrdinalIgnoreCase);
        }

        private static XElement Parse(string json)
        {
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
            {
                return XElement.Load(reader);
            }
        }

        private static string Error(string message)
        {
            return "{\"errors\":[{\"message\":" + Quote(message) + "}]}";
        }

        private static string Quote(string value)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in value ?? "")
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        private static void Write(HttpListenerResponse response, int status, string body)
        {
            response.StatusCode = status;
            response.ContentType = "application/json";
            var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
