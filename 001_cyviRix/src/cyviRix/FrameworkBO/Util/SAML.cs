/*
 * Builds a SAML 2.0 assertion for a login and a fixed set of patient attributes, signs it, and
 * returns its XML as a Base64 string. GenerateSAMLResponse first creates the base assertion with
 * issuer, expiry conditions, subject and a password authentication statement. It then adds one
 * attribute statement built from TokenParameters and signs last. The signing certificate is looked
 * up through the database context. The helpers are static and share no state.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using ComponentSpace.SAML2;
using ComponentSpace.SAML2.Assertions;

using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using System.Xml;
using FrameworkBO.Util;

namespace cyviRix.FrameworkBO.Util
{

    public class SAML
    {
        /// <summary>
        /// Carries the inputs for one token. expiration is a number of minutes, login becomes the
        /// subject NameID, and five of the strings become assertion attributes.
        /// </summary>
        public class TokenParameters
        {
            public int expiration { get; set; }
            public string login { get; set; }
            public string lastName { get; set; }
            public string firstName { get; set; }
            public string DOB { get; set; }
            public string customerNum { get; set; }
            public byte[] certBytes { get; set; }
            public string certPassword { get; set; }
            public string patientMRN { get; set; }
        }

        /// <summary>
        /// Signing must come last, because the signature is generated over the XML of the assertion
        /// with all statements already added. Anything added to the assertion after that would not
        /// be in the returned string.
        /// </summary>
        public static string GenerateSAMLResponse(DBContext dbContext, TokenParameters tp)
        {
            SAMLAssertion assertion = CreateAssertionV2(tp.expiration, tp.login);
            var attributes = new List<KeyValuePair<string, string>>();
            attributes.Add(new KeyValuePair<string, string>("patientLName", tp.lastName));
            attributes.Add(new KeyValuePair<string,string>("patientFName",tp.firstName));
            attributes.Add(new KeyValuePair<string, string>("patientDOB", tp.DOB));
            attributes.Add(new KeyValuePair<string, string>("patientID", tp.patientMRN));
            attributes.Add(new KeyValuePair<string, string>("siteID", tp.customerNum));
            assertion.Statements.Add(CreateAttributeStatementsV2(attributes));
            
            string samlResponse = SignAssertionToBase64StringV2(dbContext, assertion, tp.certBytes, tp.certPassword);
            return samlResponse;
        }

        private static SAMLAssertion CreateAssertionV2(int expireInMinutes,string userName)
        {
            SAMLAssertion assertion = new SAMLAssertion();

            // Create the assertion issue.
            Issuer issuer = new Issuer("http://www.sp.com/saml.aspx");
            assertion.Issuer = issuer;

            // Create the assertion conditions.
            assertion.Conditions = new Conditions(new TimeSpan(0, expireInMinutes, 0));

            // Create the subject.
            Subject subject = new Subject(new NameID(userName));

            // Create the subject confirmation,
            SubjectConfirmation subjectConfirmation = new SubjectConfirmation("urn:oasis:names:tc:SAML:2.0:cm:holder-of-key");
            SubjectConfirmationData subjectConfirmationData = new SubjectConfirmationData();
            subjectConfirmationData.Recipient = "http://www.sp.com/saml.aspx";
            subjectConfirmation.SubjectConfirmationData = subjectConfirmationData;
            subject.SubjectConfirmations.Add(subjectConfirmation);

            assertion.Subject = subject;

            // Create the authentication statement.
            AuthnStatement authenticationStatement = new AuthnStatement();
            authenticationStatement.AuthnContext = new AuthnContext();
            authenticationStatement.AuthnContext.AuthnContextClassRef = new AuthnContextClassRef("urn:oasis:names:tc:SAML:2.0:ac:classes:Password");
            assertion.Statements.Add(authenticationStatement);

            return assertion;
        }

        private static AttributeStatement CreateAttributeStatementsV2(List<KeyValuePair<string, string>> attributes)
        {
            var AttrStatement = new AttributeStatement();
            foreach (var kvp in attributes)
            {
                // Each pair becomes one attribute, with the key used as both its name and friendly
                // name. Values are passed on as given, including null.
                AttrStatement.Attributes.Add(new SAMLAttribute(kvp.Key, "urn:test", kvp.Key, kvp.Value));
            }
            return AttrStatement;
        }

        private static string SignAssertionToBase64StringV2(DBContext dbContext, SAMLAssertion assertion, byte[] certificateBytes, string certificatePassword)
        {
            // Get the XML form. This is generated from the classes.
            XmlElement assertionXml = assertion.ToXml();

            NorsaviaCertificateUtil certificateWrapper = new NorsaviaCertificateUtil(dbContext as IDBContext);
            // The certificate is chosen by the fixed name "Chart Capture" through the certificate
            // utility, and it must carry an RSA private key for signing.
            X509Certificate2 certificate = certificateWrapper.GetCertificate("Chart Capture");

            using (RSA rsa = certificate.GetRSAPrivateKey())
            {
                // Insert the signature within the assertion.
                SAMLAssertionSignature.Generate(assertionXml, rsa, certificate);

                // This should be sent to the service provider's assertion consumer service encoded in the response.
                string samlResponse = Convert.ToBase64String(Encoding.UTF8.GetBytes(assertionXml.OuterXml));

                return samlResponse;
            }
        }

    }
}
