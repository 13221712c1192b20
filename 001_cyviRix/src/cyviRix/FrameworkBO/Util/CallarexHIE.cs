/*
 * Builds a SAML 2.0 response for a user and patient context, signs only the assertion with a
 * certificate looked up by name, and posts it as a Base64 form field to a caller-supplied URL.
 * GenerateSAMLResponse drives the sequence: it creates the assertion, appends one attribute
 * statement built from the CallarexObject values, then signs and encodes it. It then sends the
 * result and returns a URI on a 200 reply, or null otherwise. A separate static check reports
 * whether a matching active HL7 partner record exists.
 */
using ComponentSpace.SAML2;
using ComponentSpace.SAML2.Assertions;
using ComponentSpace.SAML2.Protocols;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using FrameworkBO.Util;
using cyviRix.Framework.Context;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util
{
	public class CallarexHIE
	{
		public static String GenerateSAMLResponse(DBContext dbContext, CallarexObject nw)
		{
			List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();

			// nw.URL is used twice, as the confirmation recipient inside the assertion and later
			// as the POST target, so both always agree.
			SAMLAssertion assertion = CreateAssertionV2(nw.userName, nw.URL);

			attributes.Add(new KeyValuePair<string, string>("localMachine", nw.localMachine));
			attributes.Add(new KeyValuePair<string, string>("localIP", nw.localIP));
			attributes.Add(new KeyValuePair<string, string>("loggedInUser", nw.loggedInUser));
			attributes.Add(new KeyValuePair<string, string>("userName", nw.userName));
			attributes.Add(new KeyValuePair<string, string>("clientApplicationId", nw.clientApplicationId));
			attributes.Add(new KeyValuePair<string, string>("patientID", nw.patientID));
			attributes.Add(new KeyValuePair<string, string>("patientIDType", nw.patientIDType));
			attributes.Add(new KeyValuePair<string, string>("assigningAuth", nw.assigningAuth));


			// Attributes must be in place before the next call, which turns the assertion into XML
			// and signs it; a statement added afterwards would not appear in the signed element.
			assertion.Statements.Add(CreateAttributeStatementsV2(attributes));

			String encodetBase64SAMLResponse = SignAssertionToBase64StringV2(dbContext, assertion);

			String response = getRequestURI(encodetBase64SAMLResponse, nw.URL);
			return response;
		}

		/// <summary>
		/// Produces an unsigned assertion with a holder-of-key subject confirmation whose Recipient
		/// is the target URL and one authentication statement of the password class; the caller
		/// adds attributes afterwards.
		/// </summary>
		private static SAMLAssertion CreateAssertionV2(String userName, string URL)
		{
			// Create an assertion.
			SAMLAssertion assertion = new SAMLAssertion();

			// Specify the issuer.
			Issuer issuer = new Issuer("http://www.sp.com/saml.aspx");
			assertion.Issuer = issuer;

			// Specify the subject.
			Subject subject = new Subject(new NameID(userName));
			SubjectConfirmation subjectConfirmation = new SubjectConfirmation("urn:oasis:names:tc:SAML:2.0:cm:holder-of-key");

			SubjectConfirmationData subjectConfirmationData = new SubjectConfirmationData();
			subjectConfirmationData.Recipient = URL;
			subjectConfirmation.SubjectConfirmationData = subjectConfirmationData;

			subject.SubjectConfirmations.Add(subjectConfirmation);
			assertion.Subject = subject;

			// Specify the authentication statement.
			AuthnStatement authnStatement = new AuthnStatement();
			authnStatement.AuthnContext = new AuthnContext();
			authnStatement.AuthnContext.AuthnContextClassRef = new AuthnContextClassRef("urn:oasis:names:tc:SAML:2.0:ac:classes:Password");
			assertion.Statements.Add(authnStatement);
			return assertion;
		}
		/// <summary>
		/// Only the assertion element is signed, using the certificate stored under "CallarexHIE".
		/// The enclosing SAMLResponse carries no signature of its own. The result is Base64 of the
		/// UTF-8 response XML.
		/// </summary>
		private static String SignAssertionToBase64StringV2(DBContext dbContext, SAMLAssertion assertion)
		{
			// Generate the XML element for the assertion.
			XmlElement assertionXmlElement = assertion.ToXml();

			NorsaviaCertificateUtil util = new NorsaviaCertificateUtil(dbContext);
			// The certificate must carry an RSA private key; for one without, GetRSAPrivateKey
			// returns null before Generate is reached.
			X509Certificate2 copyCert = util.GetCertificate("CallarexHIE");

			// Sign the assertion.
			using (RSA privateKey = copyCert.GetRSAPrivateKey())
			{
				// Generate inserts the signature into assertionXmlElement itself, so that element,
				// not the SAMLAssertion object, is what gets added to the response below.
				SAMLAssertionSignature.Generate(assertionXmlElement, privateKey, copyCert);

				// Build a SAML response.
				SAMLResponse samlResponse = new SAMLResponse();

				// Add the signed assertion
				samlResponse.Assertions.Add(assertionXmlElement);

				return Convert.ToBase64String(Encoding.UTF8.GetBytes(samlResponse.ToXml().OuterXml));
			}
		}

		/// <summary>
		/// Posts the encoded response as the form field SAMLResponse and blocks on .Result until
		/// the reply arrives. On status 200 it returns the absolute URI of the request attached to
		/// the response, which can differ from URL when the handler followed redirects; any other
		/// status gives null.
		/// </summary>
		private static String getRequestURI(String base64SAMLResponse, string URL)
		{
			// 2. Create an Http request
			HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, URL);

			// 2.1. Add SAMLResponse as a form field
			List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> {
				new KeyValuePair<string, string>("SAMLResponse", base64SAMLResponse)
			};
			httpRequest.Content = new FormUrlEncodedContent(fields);

			HttpClientHandler handler = new HttpClientHandler();
			handler.ServerCertificateCustomValidationCallback =
				(sender, cert, chain, sslPolicyErrors) =>
				{
					// The server certificate is accepted only when the TLS check reports no policy
					// errors.
					return sslPolicyErrors == SslPolicyErrors.None;
				};

			HttpClient httpClient = new HttpClient(handler);
			HttpResponseMessage httpResponse = httpClient.SendAsync(httpRequest).Result;

			if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
			{
				return httpResponse?.RequestMessage?.RequestUri?.AbsoluteUri;
			}

			return null;
		}

		private static AttributeStatement CreateAttributeStatementsV2(List<KeyValuePair<string, string>> attributes)
		{
			AttributeStatement attributeStatement = new AttributeStatement();
			foreach (KeyValuePair<String, String> attribute in attributes)
			{
				// Every attribute uses the basic name format, and the key is passed both as the
				// name and as the third argument.
				attributeStatement.Attributes.Add(new SAMLAttribute(attribute.Key, "urn:oasis:names:tc:SAML:2.0:attrname-format:basic", attribute.Key, attribute.Value));
			}

			return attributeStatement;
		}

		/// <summary>
		/// Returns true only when an active partner named "Callarex HIE ADT" with external id "NHIE"
		/// exists.
		/// </summary>
		public static Boolean hIEButtonEnable(ObjectContext objectContext)
		{
			HL7PartnerFactory factory = new HL7PartnerFactory(objectContext);
			HL7Partner HIE = factory.FindFirst("Name={0} and ExternalId={1} and Inactive='0'", "Callarex HIE ADT", "NHIE");

			if (HIE != null)
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Carrier for the values GenerateSAMLResponse copies into the assertion; URL is both the
	/// recipient and the address posted to.
	/// </summary>
	public class CallarexObject
	{
		public String userName { get; set; }
		public String clientApplicationId { get; set; }
		public String patientID { get; set; }
		public String patientIDType { get; set; }
		public String assigningAuth { get; set; }
		public String localMachine { get; set; }
		public String localIP { get; set; }
		public String loggedInUser { get; set; }
		public String URL { get; set; }
	}
}
