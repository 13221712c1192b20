/*
 * Issues and checks signed JSON web tokens for a CurrentUser. GetToken puts name, email and a
 * fixed role into standard claims, packs the rest of the user into a JSON dictionary held in one
 * UserData claim, and signs the token with HMAC-SHA256 using a key from configuration.
 * ValidateAndExtractToken validates signature, issuer, audience and, by the library's default,
 * lifetime, then rebuilds a CurrentUser from the claims and rejects a token dated before the last
 * revocation time from the repository. RevokeTokens records a new revocation for that check.
 * Failures are logged and returned as CommandResult failures rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using AppService.Core.Configuration;
using AppService.Core.Exceptions;
using AppService.Core.Models.Configuration;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users;
using AppService.Core.Security;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using FrameworkBO.MobileLogging;

namespace FrameworkBO.Security
{
    public class JsonWebTokenHandler : IJsonWebTokenHandler
    {
        /// <summary>
        /// Role claim value written into every token; validation does not check it.
        /// </summary>
        private const string Role = "User";
        /// <summary>
        /// Issuer written into tokens and required on validation, so a token signed with the same
        /// key but a different issuer is rejected.
        /// </summary>
        private const string Issuername = "self";

        private readonly JwtSecurityTokenHandler _jwtSecurityTokenHandler;
        private readonly IJwtRevocationRepository _jwtRevocationRepository;
        private readonly IServiceConfigurationRepository _serviceConfigurationRepository;
        private readonly string _audience;
        private readonly int _jwtTimeoutDays;
        /// <summary>
        /// HMAC key made from the ASCII bytes of the configured private key, in which any non-ASCII
        /// character becomes '?'. Signing and validation both use it, so changing the configured
        /// key makes every outstanding token fail validation.
        /// </summary>
        private readonly byte[] _symmetricKey;

        /// <summary>
        /// Keys of the JSON dictionary carried in the UserData claim; GetToken writes and
        /// ExtractCurrentUser reads these same constants, so renaming one breaks decoding of tokens
        /// already issued.
        /// </summary>
        private const string UserIdTokenKey = "userId";
        private const string ClientIdTokenKey = "clientId";
        private const string DeviceIdTokenKey = "deviceId";
        private const string DeviceInformationTokenKey = "deviceInformation";
        private const string CachePartitionTokenKey = "cachePartition";
        private const string DbServerTokenKey = "dbServer";
        private const string DbNameTokenKey = "dbName";
        private const string ClientFeaturesKey = "clientFeatures";
        private const string IsProviderKey = "isProvider";
        private const string DralanoUserTypeKey = "dralanoUserType";
        private const string IsReplicationDbKey = "isReplicationDb";

        private readonly IMobileLog _mobileLog = MobileLogger.Current;

        /// <summary>
        /// Audience, lifetime and key are read from configuration once here. The repository is kept
        /// so validation can look up client database settings at call time.
        /// </summary>
        public JsonWebTokenHandler(IServiceConfigurationRepository configRepository, IJwtRevocationRepository jwtRevocationRepository)
        {
            _jwtRevocationRepository = jwtRevocationRepository;
            _serviceConfigurationRepository = configRepository;
            _audience = configRepository.Configuration.JwtAudience;
            _jwtTimeoutDays = configRepository.Configuration.JwtTimeoutDays;
            _jwtSecurityTokenHandler = new JwtSecurityTokenHandler();
            _symmetricKey = Encoding.ASCII.GetBytes(configRepository.Configuration.JwtPrivateKey);
        }

        public string GetToken(CurrentUser user)
        {
            Throw.IfNull(user, "user");
            // The cache partition is required; the other user fields may be null and are written
            // as they are.
            Throw.IfNullOrWhiteSpace(user.CachePartition, "user.CachePartition", null);
            
            var tokenIssuedTime = DateTime.UtcNow;
            // Example: with JwtTimeoutDays set to 30, a token issued at noon UTC expires at noon
            // UTC thirty days later.
            var tokenExpirationTime = tokenIssuedTime.AddDays(_jwtTimeoutDays);

            var signingCredentials = new SigningCredentials(new SymmetricSecurityKey(_symmetricKey),
                "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256");

            // Everything except name and email travels as strings in this dictionary. Features
            // becomes one comma-joined string, so ["a","b"] gives "a,b" and a null list gives "".
            var userData = new Dictionary<string, string>
            {
                { UserIdTokenKey, user.UserId.ToString() },
                { ClientIdTokenKey, user.ClientId },
                { DeviceIdTokenKey, user.DeviceId },
                { DeviceInformationTokenKey, user.DeviceInformation },
                { CachePartitionTokenKey, user.CachePartition },
                { DbServerTokenKey, user.DatabaseServer },
                { DbNameTokenKey, user.DatabaseName },
                { ClientFeaturesKey, string.Join(",", user.Features ?? new List<string>()) },
                { DralanoUserTypeKey, user.UserType.ToString()},
                { IsReplicationDbKey, user.IsReplicationDatabase.ToString()}
            };

            // A null name or email becomes an empty string so the claim can still be created;
            // ExtractCurrentUser later reads Email with First, which needs this claim to be
            // present.
            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(new[]
                {
                    new Claim(ClaimTypes.Name, user.Username ?? string.Empty),
                    new Claim(ClaimTypes.Email, user.Email ?? string.Empty),
                    new Claim(ClaimTypes.Role, Role),
                    new Claim(ClaimTypes.UserData, JsonConvert.SerializeObject(userData)),
                }),
                Issuer = Issuername,
                Audience = _audience,
                IssuedAt = tokenIssuedTime,
                Expires = tokenExpirationTime,
                SigningCredentials = signingCredentials
            };
            // CreateToken builds the signed token, and WriteToken serializes it to the compact
            // dot-separated string returned to the client.
            var securityToken = _jwtSecurityTokenHandler.CreateToken(tokenDescriptor);
            var tokenString = _jwtSecurityTokenHandler.WriteToken(securityToken);

            return tokenString;
        }
        
        public CommandResult<AuthenticationResult> ValidateAndExtractToken(string tokenString)
        {
            // Only audience, signing key and issuer are set here; every other check keeps the
            // library's default.
            var tokenParams = new TokenValidationParameters
            {
                ValidAudience = _audience,
                IssuerSigningKey = new SymmetricSecurityKey(_symmetricKey),
                ValidIssuer = Issuername
            };

            ClaimsPrincipal principal;

            SecurityToken securityToken;
            try
            {
                // Besides blank input, the four-character text null is also rejected before any
                // parsing is tried.
                if (string.IsNullOrWhiteSpace(tokenString) || tokenString == "null")
                {
                    var message = string.Format("Token is null or empty");
                    _mobileLog.Warn(message);
                    return CommandResult.Failure<AuthenticationResult>(message);
                }
                // ValidateToken throws on a bad signature, issuer or audience, or an expired
                // token, and the catch below turns that into a failure. securityToken is assigned
                // here and used later for the revocation comparison.
                principal = _jwtSecurityTokenHandler.ValidateToken(tokenString, tokenParams, out securityToken);
                if (principal == null)
                {
                    var message = string.Format("Unable to get claims principal from jwt");
                    _mobileLog.Warn(message);
                    return CommandResult.Failure<AuthenticationResult>(message);
                }
            }
            catch (Exception ex)
            {
                var message = string.Format("Invalid json web token");
                _mobileLog.Warn(message);
                _mobileLog.Error("Error extracting JSON web token", ex);
                return CommandResult.Failure<AuthenticationResult>(message);
            }

            CurrentUser user;
            CurrentUser userJson;
            try
            {
                // Extraction runs twice, giving two separate objects. Only userJson gets default
                // database settings filled in below and is passed to the revocation lookup; user
                // is returned as extracted.
                user = ExtractCurrentUser(principal);
                userJson = ExtractCurrentUser(principal);
            }
            catch (Exception ex)
            {
                const string message = @"Unable to extract user from token";
                _mobileLog.Warn(message);
                _mobileLog.Error("Error extracting user from JSON web token", ex);
                return CommandResult.Failure<AuthenticationResult>(message);
            }

            // set database names if null
            var database = userJson.DatabaseName;
            var server = userJson.DatabaseServer;

            // When the token lacks either database value, both are replaced from the configured
            // ClientIds entry found with the client id lower-cased. A client id with no entry
            // leaves them unchanged.
            if (string.IsNullOrWhiteSpace(database) || string.IsNullOrWhiteSpace(server))
            {
                var id = userJson.ClientId.ToLowerInvariant();
                if (_serviceConfigurationRepository.Configuration.ClientIds.ContainsKey(id))
                {
                    var clientId = _serviceConfigurationRepository.Configuration.ClientIds[id];
                    userJson.DatabaseName = clientId.DatabaseName;
                    userJson.DatabaseServer = clientId.ServerName;
                }
            }

            // The repository time is converted to UTC so that it compares correctly with the
            // token's ValidFrom.
            var lastRevokedUtc = _jwtRevocationRepository.GetLastJwtRevocation(userJson).ToUniversalTime();

            // Example: with the last revocation at 10:00 UTC, a token whose ValidFrom is 09:00 is
            // rejected and one from 11:00 passes; a ValidFrom exactly equal to the revocation time
            // also passes.
            var isRevoked = securityToken.ValidFrom < lastRevokedUtc;
            if (isRevoked)
            {
                var message = string.Format("JWT has been revoked.");
                _mobileLog.Warn(message);
                return CommandResult.Failure<AuthenticationResult>(message);
            }

            var result = new AuthenticationResult
            {
                Principal = principal,
                User = user
            };

            return CommandResult.Success(result);
        }

        /// <summary>
        /// Asks the repository to record a revocation; later validations compare each token's
        /// ValidFrom against the time it then returns.
        /// </summary>
        public void RevokeTokens()
        {
            _jwtRevocationRepository.SetJwtRevocation();
        }

        /// <summary>
        /// Returns null when there is no UserData claim. Name and Email come from the first
        /// identity, and First throws if its Email claim is missing. Features of "" splits into one
        /// empty string, not an empty array. Enum.Parse throws for an unknown user type name, which
        /// the caller's catch turns into a failure.
        /// </summary>
        private CurrentUser ExtractCurrentUser(ClaimsPrincipal principal)
        {
            var claims = principal.Claims;
            var firstIdentity = principal.Identities.First();

            var userData = claims.FirstOrDefault(x => x.Type == ClaimTypes.UserData);
            CurrentUser result = null;
            if (userData != null && userData.Value != null)
            {
                var dict = JsonConvert.DeserializeObject<IDictionary<string, string>>(userData.Value);
                result = new CurrentUser
                {
                    Username = firstIdentity.Name,
                    Email = firstIdentity.Claims.First(e => e.Type == ClaimTypes.Email).Value,
                    UserId = GetGuidOrDefault(dict, UserIdTokenKey),
                    ClientId = GetValueOrDefault(dict, ClientIdTokenKey),
                    DeviceId = GetValueOrDefault(dict, DeviceIdTokenKey),
                    DeviceInformation = GetValueOrDefault(dict, DeviceInformationTokenKey),
                    CachePartition = GetValueOrDefault(dict, CachePartitionTokenKey),
                    DatabaseName = GetValueOrDefault(dict, DbNameTokenKey),
                    DatabaseServer = GetValueOrDefault(dict, DbServerTokenKey),
                    Features = GetValueOrDefault(dict, ClientFeaturesKey).Split(','),
                    UserType = (DralanoUserType)Enum.Parse(typeof(DralanoUserType), GetValueOrDefault(dict, DralanoUserTypeKey, DralanoUserType.Employee.ToString())),
                    IsReplicationDatabase = GetBoolOrDefault(dict, IsReplicationDbKey, false)
                };
            }
            return result;
        }

        /// <summary>
        /// Passes "" as the fallback unless a caller gives another, as the UserType lookup does
        /// with Employee.
        /// </summary>
        private static string GetValueOrDefault(IDictionary<string, string> dict, string key, string defaultValue = "")
        {
            return dict.TryGetValueOrDefault(key, defaultValue);
        }

        /// <summary>
        /// Falls back when the key is missing or the text is not a bool. bool.TryParse accepts the
        /// "True" and "False" written by GetToken, in any letter case.
        /// </summary>
        private static bool GetBoolOrDefault(IDictionary<string, string> dict, string key, bool defaultValue)
        {
            bool result;
            string value;
            if (!dict.TryGetValue(key, out value)) return defaultValue;

            if (!bool.TryParse(value, out result)) return defaultValue;

            return result;
        }

        /// <summary>
        /// A missing or malformed id becomes Guid.Empty instead of throwing.
        /// </summary>
        private static Guid GetGuidOrDefault(IDictionary<string, string> dict, string key)
        {
            Guid result;
            string value;
            if (!dict.TryGetValue(key, out value)) return Guid.Empty;

            if (!Guid.TryParse(value, out result)) return Guid.Empty;

            return result;
        }
    }
}
