/*
 * Creates and validates short-lived signed JWTs that carry any object as JSON inside a UserData
 * claim. The audience and key are read once from configuration in the constructor, and the issuer
 * is fixed. GetToken signs with HMAC-SHA256 and sets expiry one minute after issue.
 * ValidateAndExtractToken checks signature, issuer, audience and lifetime with no clock skew, then
 * deserializes the claim back into T. Every failure is logged and returned as a CommandResult
 * failure rather than thrown.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using AppService.Core.Configuration;
using AppService.Core.Exceptions;
using AppService.Frameworks.Validation;
using FrameworkBO.MobileLogging;
using cyviRix.FrameworkBO.Interfaces;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Security
{
    public class GeneratedDocumentJsonWebTokenHandler : IGeneratedDocumentJsonWebTokenHandler
    {
        /// <summary>
        /// With ClockSkew set to zero during validation, a token issued at time t is rejected from
        /// t plus 60 seconds onward.
        /// </summary>
        private const int JwtTimeoutMinutes = 1;
        /// <summary>
        /// Written into every token and required as ValidIssuer during validation.
        /// </summary>
        private const string Issuername = "self";
        private readonly JwtSecurityTokenHandler _jwtSecurityTokenHandler;
        private readonly IServiceConfigurationRepository _serviceConfigurationRepository;
        private readonly string _audience;
        private readonly byte[] _symmetricKey;

        private readonly IMobileLog _mobileLog = MobileLogger.Current;

        public GeneratedDocumentJsonWebTokenHandler(IServiceConfigurationRepository configRepository)
        {
            _serviceConfigurationRepository = configRepository;
            _audience = configRepository.Configuration.JwtAudience;
            _jwtSecurityTokenHandler = new JwtSecurityTokenHandler();
            // The configured key string is turned into bytes with ASCII, and both signing and
            // validation use these same bytes. Because it is read once here, a changed key takes
            // effect only for a new handler instance, and tokens signed with the old key then
            // fail.
            _symmetricKey = Encoding.ASCII.GetBytes(configRepository.Configuration.JwtPrivateKey);
        }

        public string GetToken<T>(T data) where T : class
        {
            // The data is checked by Throw.IfNull before any token is built.
            Throw.IfNull(data, nameof(data));
            var issued = DateTime.UtcNow;
            var expires = issued.AddMinutes(JwtTimeoutMinutes);
            // The XML-signature identifier for HMAC-SHA256 over the symmetric key.
            const string algorithm = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256";

            var signingCredentials = new SigningCredentials(new SymmetricSecurityKey(_symmetricKey), algorithm);

            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(new[]
                {
                    new Claim(ClaimTypes.UserData, JsonConvert.SerializeObject(data))
                }),

                Issuer = Issuername,
                Audience = _audience,
                IssuedAt = issued,
                Expires = expires,
                SigningCredentials = signingCredentials
            };

            // CreateToken builds the token and WriteToken turns it into the compact string form,
            // held in the variable named handler.
            var jwtSecurityToken = _jwtSecurityTokenHandler.CreateToken(tokenDescriptor);
            var handler = _jwtSecurityTokenHandler.WriteToken(jwtSecurityToken);
            return handler;
        }

        public CommandResult<T> ValidateAndExtractToken<T>(string tokenString) where T : class
        {
            // Lifetime checking is on by default in this library. ClockSkew zero removes its
            // default five-minute tolerance, so expiry is enforced exactly.
            var validationParameters = new TokenValidationParameters
            {
                ClockSkew = TimeSpan.Zero,
                ValidAudience = _audience,
                IssuerSigningKey = new SymmetricSecurityKey(_symmetricKey),
                ValidIssuer = Issuername
            };

            ClaimsPrincipal principal;
            try
            {
                // The literal text "null" is rejected the same way as an empty or blank token.
                if (string.IsNullOrWhiteSpace(tokenString) || tokenString == "null")
                {
                    var errMessages = $"Token is null or empty";
                    _mobileLog.Warn(errMessages);

                    return CommandResult.Failure<T>(errMessages);
                }

                // This line will throw if invalid
                SecurityToken securityToken;
                // A bad signature, wrong issuer or audience, or an expired token throws here. The
                // catch below turns that into a generic failure.
                principal = _jwtSecurityTokenHandler.ValidateToken(tokenString, validationParameters, out securityToken);

                if (principal == null)
                {
                    string messages = $"Unable to get claims principal from jwt";
                    _mobileLog.Warn(messages);

                    return CommandResult.Failure<T>(messages);
                }

            }
            catch (System.Exception ex)
            {
                // Callers get the same message for every validation failure. The detail goes only
                // to the error log.
                var errMessages = $"Invalid json web token";
                _mobileLog.Warn(errMessages);
                _mobileLog.Error("Error extracting JSON web token", ex);

                return CommandResult.Failure<T>(errMessages);
            }

            try
            {
                // Relies on CommandResult<T> accepting a plain T. ExtractData returns null when
                // there is no UserData claim or its value is null, and that null goes through the
                // same conversion.
                T data = ExtractData<T>(principal);
                return data;
            }
            catch (Exception ex)
            {
                var messages = $"Unable to extract data from token";
                _mobileLog.Warn(messages);
                _mobileLog.Error("Error extracting data from JSON web token", ex);

                return CommandResult.Failure<T>(messages);
            }
        }

        /// <summary>
        /// Uses the first UserData claim found. JSON errors while deserializing propagate to the
        /// second catch in ValidateAndExtractToken.
        /// </summary>
        private T ExtractData<T>(ClaimsPrincipal principal) where T : class
        {
            var claims = principal.Claims;
            ClaimsIdentity identity = principal.Identities.First();
            Claim claim = claims.FirstOrDefault(x => x.Type == ClaimTypes.UserData);
            
            T data = null;
            if (claim != null && claim.Value != null)
            {
                data = JsonConvert.DeserializeObject<T>(claim.Value);
            }

            return data;
        }
    }
}
