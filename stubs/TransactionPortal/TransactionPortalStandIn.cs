// Stand-in for the clearinghouse's transaction portal (an outside SOAP 1.1 web service, WCF contract
// TransactionPortal.TransactionPortalPortType): listens on 127.0.0.1 at the address of the client endpoint the product
// reads by that configuration name (the tests' App.config). It keeps the files a test put in a practice's mailbox
// (DSN, user and password) by response type, and answers the directory list, file request and file archive calls:
// a list names the mailbox's unarchived files of the asked type, a request hands a file's content, an archive takes
// the file out of the list; a wrong user or password gets the portal's error text. Calls and replies are in the
// contract's XmlSerializer form ("<op>Response" with a "return" part whose fields are in the portal's data-object
// namespace). It also keeps the claim responses a test put in a mailbox: a response request lists the unarchived ones
// (optionally those of one original trace number), an archive takes one out. Other operations get a SOAP fault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Stubs.TransactionPortal
{
    /// <summary>A file waiting in a mailbox of the portal.</summary>
    public class PortalFile
    {
        public string FileID { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string FileDate { get; set; }
        public byte[] Content { get; set; }
        public bool Archived { get; set; }
    }

    /// <summary>A claim response waiting in a mailbox of the portal.</summary>
    public class PortalResponse
    {
        public long ResponseId { get; set; }
        public string OrigTraceNbr { get; set; }
        public string ResponseType { get; set; }
        public string ResponseStatus { get; set; }
        public string ResponseMsg { get; set; }
        public string ResponseDate { get; set; }
        public bool Archived { get; set; }
    }

    public sealed class TransactionPortalStandIn : IDisposable
    {
        private const string Contract = "https://TransactionPortal/TransactionPortalService";
        private const string Data = "java:com.hpTransactionPortal.dataobjects";
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, (string User, string Pass)> _mailboxes = new Dictionary<string, (string, string)>();
        private readonly List<(string Dsn, PortalFile File)> _files = new List<(string, PortalFile)>();
        private readonly List<(string Dsn, PortalResponse Response)> _responses = new List<(string, PortalResponse)>();

        /// <summary>Listens at the endpoint address (http://127.0.0.1:port/path) the client configuration names.</summary>
        public TransactionPortalStandIn(string address)
        {
            _listener.Prefixes.Add(address.TrimEnd('/') + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "TransactionPortal" }.Start();
        }

        public void OpenMailbox(string dsn, string user, string pass)
        {
            lock (_files) _mailboxes[dsn] = (user, pass);
        }

        public PortalFile AddFile(string dsn, string responseType, string fileName, string content)
        {
            var file = new PortalFile
            {
                FileID = Guid.NewGuid().ToString("N"), FileName = fileName, FileType = responseType,
                FileDate = DateTime.Now.ToString("s"), Content = Encoding.UTF8.GetBytes(content)
            };
            lock (_files) _files.Add((dsn, file));
            return file;
        }

        /// <summary>Puts the portal's response to the claim of that trace number (the claim's ExternalID) in the mailbox.</summary>
        public PortalResponse AddResponse(string dsn, string origTraceNbr, string status, string message)
        {
            lock (_files)
            {
                var response = new PortalResponse
                {
                    ResponseId = _responses.Count + 1, OrigTraceNbr = origTraceNbr, ResponseType = "CLAIM",
                    ResponseStatus = status, ResponseMsg = message, ResponseDate = DateTime.Now.ToString("s")
                };
                _responses.Add((dsn, response));
                return response;
            }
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
            XElement call;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                call = XDocument.Parse(reader.ReadToEnd()).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
            var operation = call.Name.LocalName;
            string dsn = Field(call, "Dsn"), error = null;
            lock (_files)
            {
                if (!_mailboxes.TryGetValue(dsn ?? string.Empty, out var mailbox) || mailbox.User != Field(call, "User") || mailbox.Pass != Field(call, "Pass"))
                    error = "Invalid user name or password";
                var file = _files.Where(f => f.Dsn == dsn && !f.File.Archived).Select(f => f.File).FirstOrDefault(f => f.FileID == Field(call, "FileID"));
                switch (operation)
                {
                    case "requestDirectoryList":
                        var listed = error != null ? new PortalFile[0]
                            : _files.Where(f => f.Dsn == dsn && !f.File.Archived && f.File.FileType == Field(call, "ResponseType")).Select(f => f.File).ToArray();
                        Reply(context, operation, Member("Error", error),
                            new XElement(XName.Get("Response", Data), listed.Select(f => new XElement(XName.Get("DirectoryListResponse", Data),
                                Member("FileDate", f.FileDate), Member("FileID", f.FileID), Member("FileName", f.FileName), Member("FileType", f.FileType)))));
                        return;
                    case "requestFile":
                        error = error ?? (file == null ? "File not found" : null);
                        Reply(context, operation, Member("FileContent", error == null ? Convert.ToBase64String(file.Content) : null), Member("RespMessage", error));
                        return;
                    case "archiveFile":
                        error = error ?? (file == null ? "File not found" : null);
                        if (error == null)
                            file.Archived = true;
                        Reply(context, operation, Member("Message", error), Member("RetVal", null), Member("Status", error == null ? "Archived" : "Error"));
                        return;
                    case "requestResponses":
                        var trace = Field(call, "OrigTraceNumber");
                        var responses = error != null ? new PortalResponse[0]
                            : _responses.Where(r => r.Dsn == dsn && !r.Response.Archived && (string.IsNullOrEmpty(trace) || r.Response.OrigTraceNbr == trace)).Select(r => r.Response).ToArray();
                        Reply(context, operation, responses.Select(r => new XElement(XName.Get("Responses", Data),
                            Member("ResponseId", r.ResponseId.ToString()), Member("OrigTraceNbr", r.OrigTraceNbr), Member("EmedixTraceNumber", null),
                            Member("ResponseType", r.ResponseType), Member("ResponseStatus", r.ResponseStatus), Member("ResponseMsg", r.ResponseMsg),
                            Member("ResponseDate", r.ResponseDate))).Concat(new[] { Member("Error", error) }).ToArray());
                        return;
                    case "archiveResponse":
                        var archived = _responses.Where(r => r.Dsn == dsn && !r.Response.Archived).Select(r => r.Response).FirstOrDefault(r => r.ResponseId.ToString() == Field(call, "ResponseId"));
                        error = error ?? (archived == null ? "Response not found" : null);
                        if (error == null)
                            archived.Archived = true;
                        Reply(context, operation, Member("Message", error), Member("RetVal", null), Member("Status", error == null ? "Archived" : "Error"));
                        return;
                }
            }
            Send(context, 500, "<s:Fault><faultcode>s:Client</faultcode><faultstring>Operation not served: " + operation + "</faultstring></s:Fault>");
        }

        /// <summary>The value of the call's field of that name.</summary>
        private static string Field(XElement call, string name)
        {
            return call.Descendants().FirstOrDefault(e => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))?.Value;
        }

        private static XElement Member(string name, string value)
        {
            var element = new XElement(XName.Get(name, Data));
            if (value == null)
                element.Add(new XAttribute(XName.Get("nil", "http://www.w3.org/2001/XMLSchema-instance"), "true"));
            else
                element.Value = value;
            return element;
        }

        private static void Reply(HttpListenerContext context, string operation, params XElement[] members)
        {
            var reply = new XElement(XName.Get(operation + "Response", Contract), new XElement(XName.Get("return", Contract), members));
            Send(context, 200, reply.ToString(SaveOptions.DisableFormatting));
        }

        private static void Send(HttpListenerContext context, int status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + body + "</s:Body></s:Envelope>");
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
