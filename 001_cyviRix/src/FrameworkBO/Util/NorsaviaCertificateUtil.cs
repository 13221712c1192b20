/*
 * Fetches a certificate by name through a Norsavia message and rebuilds it as an X509Certificate2.
 * GetCertificate builds a CERT request and sends it through the client utility when the
 * server-context constructor was used, or through NorsaviaUtil with the DB context otherwise. It
 * then checks the status and collects the response's key/value components. Finally it decodes the
 * base64 certificate and decrypts the hash into the password used to open it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using System.Xml.XPath;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util;

namespace FrameworkBO.Util
{
    public class NorsaviaCertificateUtil
    {
        private readonly IDBContext _dbContext;
        private readonly PRMServerContext _serverContext;
        private readonly NorsaviaClientUtil _norsaviaClientUtil;
        private const string TransmissionType = "Certificate";
        private const string CertAction = "CERT";
        private const string Cert = "certificate";
        private const string Hash = "hash";
        private string HashPassword = "<hash-password>";

        public NorsaviaCertificateUtil(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        public NorsaviaCertificateUtil(PRMServerContext serverContext)
        {
            _serverContext = serverContext;
            _norsaviaClientUtil = new NorsaviaClientUtil();
        }

        public X509Certificate2 GetCertificate(string certName)
        {
            // This happens only when the chosen constructor was given null.
            if (_dbContext == null && _serverContext == null)
            {
                throw new DeveloperException("DBContext or Server context must be set.");
            }

            XDocument requestDoc = CreateNorsaviaRequestXDoc(certName);

            // Sent as transmission type "Certificate"; the call is synchronous and returns the raw
            // response XML.
            string response = SendNorsaviaMessage(TransmissionType, requestDoc.ToString());
            XDocument responseDoc = XDocument.Parse(response);

            string statusCode = XUtil.GetElementValue(responseDoc, "//status", string.Empty);
            // Only "fail" and "failure" count as errors; any other status continues, including a
            // missing one, which is read as an empty string.
            CheckForNorsaviaError(statusCode);
            
            var responseKvpPairs = new Dictionary<string, string>();
            var values = responseDoc.XPathSelectElements("//component").ToList();

            foreach (var value in values)
            {
                // Each component is parsed again as its own document, so "//key" and "//value"
                // search only inside that component; missing elements give empty strings.
                var mcMessageDoc = XDocument.Parse(value.ToString());
                var key = XUtil.GetElementValue(mcMessageDoc, "//key", string.Empty);
                var xvalue = XUtil.GetElementValue(mcMessageDoc, "//value", string.Empty);

                // A repeated key throws from Dictionary.Add, and a response lacking "certificate"
                // or "hash" throws KeyNotFoundException below.
                responseKvpPairs.Add(key, xvalue);
            }

            var b64Cert = responseKvpPairs[Cert];
            var encryptedHash = responseKvpPairs[Hash];

            byte[] encodedCert = Convert.FromBase64String(b64Cert);
            string secret = GetSecretFromHash(encryptedHash);

            // The decrypted hash is the password for the encoded certificate bytes; a wrong
            // password or corrupt data makes this constructor throw.
            X509Certificate2 certificate = new X509Certificate2(encodedCert, secret);

            return certificate;
        }

        private XDocument CreateNorsaviaRequestXDoc(string certName)
        {
            XDocument doc = XDocument.Parse("<request/>");
            // A new RequestId Guid is made for every request, and contents carries the certificate
            // name.
            doc.Root.Add(new XElement("action", CertAction), new XElement("RequestId", Guid.NewGuid().ToString()),
                new XElement("contents", certName));

            return doc;
        }

        private string GetSecretFromHash(string hash)
        {
            return StringCipher.Decrypt(hash, HashPassword);
        }

        private void CheckForNorsaviaError(string statusCode)
        {
            if(statusCode == "fail" || statusCode == "failure")
            {
                throw new Exception("Norsavia error: Error getting certificate.");
            }
        }

        private string SendNorsaviaMessage(string transmissionType, string request)
        {
            if (_serverContext != null)
            {
                return _norsaviaClientUtil.SendSyncNorsaviaMessage(_serverContext, transmissionType, request);
            }
            
            return NorsaviaUtil.CallNorsaviaSync(_dbContext, transmissionType, request);
        }
    }
}
