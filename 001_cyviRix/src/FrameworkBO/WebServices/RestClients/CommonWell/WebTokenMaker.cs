/*
 * Builds a signed JSON Web Token that carries XSPA subject claims. Each public constructor stores
 * the subject, organization and purpose values, then creates a certificate helper from either a
 * database context or a server context. LoadCertificate must run before BuildJwtToken, which
 * throws if no certificate is held. BuildJwtToken signs the claims with the certificate's key,
 * using RSA-SHA256. The token names "self" as issuer and is valid for one hour after it is built.
 */
using cyviRix.Framework.Interfaces;
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using cyviRix.Framework.Context;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography.X509Certificates;
using cyviRix.Framework.Exceptions;
using FrameworkBO.Util;

namespace FrameworkBO.WebServices.RestClients.CommonWell
{
    public class WebTokenMaker
    {
        /// <summary>
        /// Only one of the two contexts is set, depending on which public constructor ran. The
        /// other stays null.
        /// </summary>
        IDBContext _dbContext;
        PRMServerContext _serverContext;
        private X509Certificate2 _certificate;
        private NorsaviaCertificateUtil _certificateUtil;

        string PurposeOfUse;
        string OrganizationIdentifier;
        string SubjectOrganization;
        string SubjectRole;
        string SubjectIdentifier;

        /// <summary>
        /// Shared setup that both public constructors chain to before they attach a context.
        /// </summary>
        private WebTokenMaker(string provider,
                             string organizationName,
                             string orgOid,
                             string purpose)
        {
            SubjectIdentifier = provider;
            // A fixed role code, set the same way whatever the arguments.
            SubjectRole = "112247003";
            SubjectOrganization = organizationName;
            // The OID gets a URN prefix. For example, "1.2.3" becomes "urn:oid:1.2.3".
            OrganizationIdentifier = "urn:oid:" + orgOid;
            PurposeOfUse = purpose;
        }

		/// <summary>
		/// Runs the shared setup, then builds the certificate helper from a database context.
		/// </summary>
		public WebTokenMaker(string provider, 
                             string organizationName, 
                             string orgOid, 
                             string purpose, 
                             IDBContext dbContext):
                             this(provider, organizationName, orgOid, purpose)
        {
            _dbContext = dbContext;
            _certificateUtil = new NorsaviaCertificateUtil(_dbContext);
        }

        /// <summary>
        /// Runs the shared setup, then builds the certificate helper from a server context.
        /// </summary>
        public WebTokenMaker(string provider,
                             string organizationName,
                             string orgOid,
                             string purpose,
                             PRMServerContext serverContext) :
                             this(provider, organizationName, orgOid, purpose)
        {
            _serverContext = serverContext;
            _certificateUtil = new NorsaviaCertificateUtil(_serverContext);
        }

        /// <summary>
        /// Loads certificate from Norsavia certificate manager if found based on the request environment (dev, prod)
        /// </summary>
        /// <exception cref="System.Exception">Base exception from a failed certificate load spreads throughout.</exception>
        public void LoadCertificate(string environment)
        { 
            try
            {
				// The lookup name depends on the environment. A null or empty environment gives
				// "CommonWell", and "prod" gives "CommonWell-prod".
				_certificate = _certificateUtil.GetCertificate("CommonWell" + (String.IsNullOrEmpty(environment) ? "" : "-" + environment));
			}
			catch (Exception e)
            {
                // Clearing the field means that after a failed load, BuildJwtToken throws, even if
                // an earlier load had succeeded. The new exception carries only the message text.
                _certificate = null;
                throw new System.Exception(e.Message);
            }
        }

        public string BuildJwtToken()
        {
			JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler();

            // Guards the required call order, since signing needs a loaded certificate.
            if (_certificate == null)
            {
                throw new DeveloperException("There is no certificate loaded, call LoadCertificate before BuildJwtToken " +
                    "or there is no cert in norsavia by that name");
            }

            // The algorithm URIs select an RSA signature with SHA-256 and a SHA-256 digest.
            var signingCred = new SigningCredentials(
                                    new X509SecurityKey(_certificate),
                                    "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256",
                                    "http://www.w3.org/2001/04/xmlenc#sha256");
            var tokenDescriptor = BuildJWTDescriptorUsingXspaProfile();
            tokenDescriptor.SigningCredentials = signingCred;

            var token = handler.CreateToken(tokenDescriptor);

            // WriteToken turns the token into its compact dot-separated string form.
            return handler.WriteToken(token);
        }

        private string SetTokenIssuerName()
        {
            // The issuer is always the literal "self".
            return "self";
		}

		private SecurityTokenDescriptor BuildJWTDescriptorUsingXspaProfile()
        {
            // Times are in UTC. A token built at 10:00 UTC expires at 11:00 UTC.
            var now = DateTime.Now.ToUniversalTime();
			var expires = now.AddHours(1);

			// The purpose of use is upper-cased, so "treatment" is sent as "TREATMENT". A null
			// purpose throws NullReferenceException at this point.
			return new SecurityTokenDescriptor()
            {
                Subject = new ClaimsIdentity(new Claim[]
                {
                    new Claim("urn:oasis:names:tc:xspa:1.0:subject:subject-id", SubjectIdentifier),
                    new Claim("urn:oasis:names:tc:xacml:2.0:subject:role", SubjectRole),
                    new Claim("urn:oasis:names:tc:xspa:1.0:subject:organization", SubjectOrganization),
                    new Claim("urn:oasis:names:tc:xspa:1.0:subject:organization-id", OrganizationIdentifier),
                    new Claim("urn:oasis:names:tc:xspa:1.0:subject:purposeofuse", PurposeOfUse.ToUpper())
                }),
                Issuer = SetTokenIssuerName(),
                Audience = "urn:commonwellalliance.org",
                IssuedAt = now,
                Expires = expires
			};
        }
    }
}
