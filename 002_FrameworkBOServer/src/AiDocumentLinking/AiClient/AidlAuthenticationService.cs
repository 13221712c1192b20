/*
 * Obtains an access token for the document linking client from the identity service. It wraps the
 * token in a command result that callers check for failure, stamping the request and reply times
 * in UTC.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.Interfaces.Identity;
using Neo.Core;
using System;

namespace FrameworkBO.Server.AiDocumentLinking.AiClient
{
    public class AidlAuthenticationService : IAidlAuthenticationService
    {
        private readonly IIdentityService _identityService;

        public AidlAuthenticationService(IIdentityService identityService)
        {
            _identityService = identityService;
        }

        public CommandResult<AidlAccessTokenDto> GetAccessToken(ObjectContext objectContext)
        {
            var accessToken = new AidlAccessTokenDto
            {
                SentDateTime = DateTime.UtcNow,
            };

            var accessTokenResult = _identityService.GetDralanoIdentityAccessToken(objectContext).Result;
            // On failure, the identity result is converted into a failed result of the token type
            // and returned, so RepliedDateTime is set only when a token came back.
            if (accessTokenResult.ConvertIfFailure<AidlAccessTokenDto>(out var failure))
            {
                return failure;
            }

            accessToken.AccessToken = accessTokenResult.Result;
            accessToken.RepliedDateTime = DateTime.UtcNow;

            return accessToken;
        }

        public void Clear()
        {
        }

        public void Reset()
        {
        }
    }
}
