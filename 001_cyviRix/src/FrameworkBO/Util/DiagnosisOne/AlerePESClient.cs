/*
 * Sends requests to the D1_PESClient SOAP service and fetches an access token over plain HTTP.
 * EvaluatePatient zips an XML request in memory, optionally hands the zip bytes to an IFileSaver,
 * sends them through a client built by WebServiceSetup, and unzips the reply into one XmlDocument
 * per zip entry. The reply comes back in the same ref array that carried the request. The catalog
 * methods instead build a client with CreateClient and then pick the security mode from the
 * endpoint scheme. The timeout in minutes is fixed at construction, raised to at least one, and
 * applies only to clients built by WebServiceSetup.
 */
using FrameworkBO.D1_PESService;
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml;
using Ionic.Zip;
using Neo.Core;

namespace FrameworkBO.Util.DiagnosisOne
{
    internal class AlerePesClient
    {
        private readonly IFileSaver fileSaver;
        private int messageTimeout;
        public static readonly string MessageTimeoutName = "DiagnosisOne.RequestTiemoutMinutes";

        public AlerePesClient()
        {
            // At this point messageTimeout still holds the field default 0, so this always sets it
            // to 1 minute; every other constructor chains here and may then overwrite it.
            messageTimeout = messageTimeout < 1 ? 1 : messageTimeout;
        }

        public AlerePesClient(IFileSaver fileSaver) : this() => this.fileSaver = fileSaver;

        /// <summary>
        /// Values below 1 are raised to 1: 0 or -5 give a 1-minute timeout, while 10 stays 10.
        /// </summary>
        public AlerePesClient(int timeoutMinutes) : this() => messageTimeout = timeoutMinutes < 1 ? 1 : timeoutMinutes;

        /// <summary>
        /// Runs this() and then the fileSaver constructor before this body, so the timeout set here
        /// is the final value.
        /// </summary>
        public AlerePesClient(IFileSaver fileSaver, int timeoutMinutes) : this(fileSaver) => messageTimeout = timeoutMinutes < 1 ? 1 : timeoutMinutes;

        public List<XmlDocument> EvaluatePatient(Credentials credentials, string catalogName, XmlDocument request)
        {
            byte[] zippedRequest = ZipRequest(request);

            D1_PESClient client = WebServiceSetup(credentials);

            // The array is passed by ref: on return it holds the zipped response, not the request.
            client.evaluatePatient_hl7_v3_cda_r2_batch_mtom(catalogName, ref zippedRequest);

            return UnZipResponse(zippedRequest);
        }

        public string GenerateSecurityToken(string OAuthPath, string username, string password, string EntId)
        {
            string jsonStr = string.Empty;
            StringBuilder TokenUrl = new StringBuilder();

            // Each value is URL-escaped and a null becomes an empty string, so a null username
            // yields "userName=" rather than an exception.
            TokenUrl.Append(OAuthPath + "/generateToken?userName=" + Uri.EscapeDataString(username ?? string.Empty) +
                "&password=" + Uri.EscapeDataString(password ?? string.Empty) +
                "&clientid=" + Uri.EscapeDataString(EntId ?? string.Empty));
            HttpWebRequest tokenWebRequest = (HttpWebRequest)WebRequest.Create(TokenUrl.ToString());
            tokenWebRequest.Accept = "application/json";
            // The POST carries no body; all inputs travel in the query string.
            tokenWebRequest.Method = "POST";

            // GetResponse throws WebException for error status codes, so the check below only
            // separates 200 from other non-error codes.
            HttpWebResponse tokenWebResponse = (HttpWebResponse)tokenWebRequest.GetResponse();

            // Any status other than 200 that does not throw returns an empty string.
            if (tokenWebResponse.StatusCode == HttpStatusCode.OK)
            {
                using (StreamReader reader =
                       new StreamReader(tokenWebResponse.GetResponseStream()))
                {
                    jsonStr = reader.ReadToEnd();
                }
            }

            return jsonStr;
        }

        public PESResponse PublishSimpleCatalog(Credentials credentials, PublishSimpleCatalogRequest scr)
        {
            D1_PESClient client = CreateClient(credentials);

            PESResponse response = new PESResponse();

            Binding binding = client.Endpoint.Binding;
            ((BasicHttpBinding)binding).Security.Mode = GetSecurityMode(client.Endpoint.Address);

            d1_ack ack = client.publishPublicSimpleCatalog(scr.PublishPublicSimpleCatalog.d1_public_simple_catalog);

            response.PESRespAck = ack;

            return response;
        }

        public PESResponse RetrieveCatalog(Credentials credentials, string catalogCode)
        {
            PESResponse response = new PESResponse();

            D1_PESClient client = CreateClient(credentials);

            Binding binding = client.Endpoint.Binding;
            ((BasicHttpBinding)binding).Security.Mode = GetSecurityMode(client.Endpoint.Address);

            var result = client.retrievePublicCatalog(catalogCode);

            // A null result returns a response with neither PESRespAck nor PESRespData set.
            if (result == null)
            {
                return response;
            }

            response.PESRespAck = result.D1Ack;
            // Rule data is copied only for a RESULT acknowledgement; other ack types return the
            // ack alone.
            if (result.D1Ack.TYPE == ACKTYPE.RESULT)
            {
                response.PESRespData = result.d1PublicCatalog.d1_public_rule;
            }

            return response;
        }

        private void SaveZipToFile(byte[] zipped)
        {
            // The file saver is optional; without one the zip is simply not saved.
            if (fileSaver == null)
            {
                return;
            }
            fileSaver.SaveZipContentsToFile(zipped);
        }

        private byte[] ZipRequest(XmlDocument request)
        {
            using (MemoryStream zippedStream = new MemoryStream())
            {
                // The zip stream must be disposed before ToArray so its trailing directory is
                // written into zippedStream; reading earlier would give an incomplete archive.
                using (ZipOutputStream zipStream = new ZipOutputStream(zippedStream))
                {
                    zipStream.PutNextEntry("Request.xml");

                    // ASCII encoding turns every non-ASCII character into '?'; the response is
                    // decoded with the same encoding.
                    byte[] bytes = System.Text.Encoding.ASCII.GetBytes(request.InnerXml);
                    zipStream.Write(bytes, 0, bytes.Length);
                }

                byte[] retVal = zippedStream.ToArray();

                SaveZipToFile(retVal);

                return retVal;
            }
        }

        private List<XmlDocument> UnZipResponse(byte[] zipped)
        {
            List<XmlDocument> retVal = new List<XmlDocument>();

            using (ZipFile zipFile = ZipFile.Read(new MemoryStream(zipped)))
            {
                // Documents are returned in archive order; an entry that is not well-formed XML
                // makes LoadXml throw, so no list is returned.
                foreach (ZipEntry entry in zipFile)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        entry.Extract(ms);

                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(System.Text.Encoding.ASCII.GetString(ms.ToArray()));

                        retVal.Add(doc);
                    }
                }
            }

            return retVal;
        }

        private D1_PESClient CreateClient(Credentials credentials)
        {
            // The initializer fills the credential and endpoint objects the client already owns
            // rather than replacing them, so the binding stays whatever the parameterless
            // constructor chose.
            D1_PESClient client = new D1_PESClient
            {
                ClientCredentials =
                {
                    UserName =
                    {
                        Password = credentials.Password,
                        UserName = credentials.Username
                    }
                },
                Endpoint =
                {
                    Address = new System.ServiceModel.EndpointAddress(credentials.Url)
                }
            };

            ServicePoint srvPoint =
                ServicePointManager.FindServicePoint(client.Endpoint.Address.Uri);
            // ServicePointManager shares this setting for every request in the process to the same
            // host, turning off the Expect: 100-continue handshake.
            srvPoint.Expect100Continue = false;

            return client;
        }

        private BasicHttpSecurityMode GetSecurityMode(EndpointAddress endPointAddress)
        {
            var securityMode =
                endPointAddress.ToString().StartsWith("https") ?
                    BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly;

            return securityMode;
        }

        private D1_PESClient WebServiceSetup(Credentials credentials)
        {
            // All four timeouts come from messageTimeout; size limits are set to int.MaxValue
            // (2147483647) so large zipped batches are not rejected, and MTOM sends the byte array
            // as a binary attachment.
            BasicHttpBinding binding = new BasicHttpBinding
            {
                Name = "D1_PES",
                AllowCookies = false,
                BypassProxyOnLocal = false,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                MaxBufferSize = int.MaxValue,
                MaxBufferPoolSize = 524288,
                MessageEncoding = WSMessageEncoding.Mtom,
                TextEncoding = Encoding.UTF8,
                TransferMode = TransferMode.Buffered,
                UseDefaultWebProxy = true,
                MaxReceivedMessageSize = 2147483647,
                ReaderQuotas =
                {
                    MaxDepth = int.MaxValue,
                    MaxStringContentLength = int.MaxValue,
                    MaxArrayLength = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue,
                    MaxNameTableCharCount = int.MaxValue
                },
                SendTimeout = TimeSpan.FromMinutes(messageTimeout),
                OpenTimeout = TimeSpan.FromMinutes(messageTimeout),
                CloseTimeout = TimeSpan.FromMinutes(messageTimeout),
                ReceiveTimeout = TimeSpan.FromMinutes(messageTimeout)
            };

            // The transport uses Basic HTTP authentication; the username and password assigned
            // below supply it.
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            binding.Security.Transport.Realm = "";

            binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
            // Applies the same scheme rule as GetSecurityMode, but to the raw URL string.
            binding.Security.Mode = credentials.Url.StartsWith("https") ?
                BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly;

            EndpointAddress address = new EndpointAddress(credentials.Url);

            D1_PESClient client = new D1_PESClient(binding, address);

            ServicePoint srvPoint =
                ServicePointManager.FindServicePoint(address.Uri);
            srvPoint.Expect100Continue = false;

            client.ChannelFactory.Credentials.UserName.UserName = credentials.Username;
            client.ChannelFactory.Credentials.UserName.Password = credentials.Password;

            return client;
        }
    }
}
