// Stand-in for the registration server's e-mail service (EmailService.svc under the database's registration URL,
// product parameter RegistrationURL; WCF contract EmailService.EmailServiceInterface over basic HTTP, SOAP 1.1). It
// listens on 127.0.0.1 and answers SendEmail(customerName, customerNumber, customerUid, xml): a standard e-mail
// (<StandardEmail EmailTo EmailFrom Subject IsBodyHtml/> and its <Message>) or a support-monitor alert (<MonitorInfo
// SiteIdentity Source/> and its <Message>) is kept as sent for that customer; an e-mail without a recipient, any other
// document or any other operation gets a SOAP fault. No mail leaves the machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Stubs.EmailService
{
    /// <summary>An e-mail or alert the service took.</summary>
    public class ServiceEmail
    {
        public string CustomerName { get; set; }
        public string CustomerNumber { get; set; }
        public Guid CustomerUid { get; set; }
        /// <summary>StandardEmail or MonitorInfo.</summary>
        public string Kind { get; set; }
        public string To { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
        public bool IsBodyHtml { get; set; }
        /// <summary>The monitor alert's site and source.</summary>
        public string SiteIdentity { get; set; }
        public string Source { get; set; }
        public string Message { get; set; }
    }

    public sealed class EmailServiceStandIn : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Contract = "http://tempuri.org/";
        private readonly HttpListener _listener = new HttpListener();

        public List<ServiceEmail> Sent { get; } = new List<ServiceEmail>();

        /// <summary>The registration server's base URL (the product adds /DataService/EmailService.svc).</summary>
        public string Url { get; }

        public EmailServiceStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "EmailService" }.Start();
        }

        public void Dispose()
        {
            try { _listener.Close(); } catch (ObjectDisposedException) { }
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                XElement reply;
                int status = 200;
                try
                {
                    XDocument envelope;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) { envelope = XDocument.Parse(reader.ReadToEnd()); }
                    // A WCF service on basic HTTP picks the operation from the request's
                    // SOAPAction header, but this stub ignores that header: it accepts any request
                    // whose body holds a SendEmail element and whose path ends in
                    // /DataService/EmailService.svc, and sends every other request to the fault
                    // below.
                    XElement call = envelope.Root.Element(Soap + "Body")?.Element(Contract + "SendEmail");
                    if (call == null || !context.Request.Url.AbsolutePath.EndsWith("/DataService/EmailService.svc"))
                        throw new InvalidOperationException("Unknown operation");
                    Take(call);
                    reply = new XElement(Contract + "SendEmailResponse");
                }
                catch (Exception ex)
                {
                    status = 500;
                    reply = new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", ex.Message));
                }
                byte[] bytes = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", reply)).ToString(SaveOptions.DisableFormatting));
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private void Take(XElement call)
        {
            XElement document = XElement.Parse((string)call.Element(Contract + "xml") ?? "<Root/>");
            XElement info = document.Element("StandardEmail") ?? document.Element("MonitorInfo");
            if (info == null)
                throw new InvalidOperationException("Neither an e-mail nor a monitor alert");
            var email = new ServiceEmail
            {
                CustomerName = (string)call.Element(Contract + "customerName"),
                CustomerNumber = (string)call.Element(Contract + "customerNumber"),
                CustomerUid = (Guid?)call.Element(Contract + "customerUid") ?? Guid.Empty,
                Kind = info.Name.LocalName,
                To = (string)info.Attribute("EmailTo"),
                From = (string)info.Attribute("EmailFrom"),
                Subject = (string)info.Attribute("Subject"),
                IsBodyHtml = string.Equals((string)info.Attribute("IsBodyHtml"), "true", StringComparison.OrdinalIgnoreCase),
                SiteIdentity = (string)info.Attribute("SiteIdentity"),
                Source = (string)info.Attribute("Source"),
                Message = (string)document.Element("Message")
            };
            if (email.Kind == "StandardEmail" && string.IsNullOrWhiteSpace(email.To))
                throw new InvalidOperationException("No recipient");
            lock (Sent) Sent.Add(email);
        }
    }
}
