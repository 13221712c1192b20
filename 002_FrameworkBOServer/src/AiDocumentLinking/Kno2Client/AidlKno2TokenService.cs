/*
 * Attaches a Kno2 Bearer token to an outgoing request and serves as the authentication delegate
 * that the message service hands to the rate limiter client. The caller must set Kno2Config and
 * Kno2Content first. SetTokenAsync then asks the authentication service to renew the token if
 * needed, stores it on the context and writes the Authorization header.
 */
using FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Client;

public class AidlKno2TokenService : IAidlKno2TokenService
{
    private readonly IAidlKno2AuthenticationService _authenticationService;

    public AidlKno2TokenService(IAidlKno2AuthenticationService authenticationService)
    {
        _authenticationService = authenticationService;
    }

    public AidlKno2ConfigDto? Kno2Config { get; set; }

    public AidlKno2Context? Kno2Content { get; set; }

    public async Task<bool> SetTokenAsync(HttpRequestMessage requestMessage)
    {
        var tokenData = await GetAuthenticationToken();
        Kno2Content!.SetAccessToken(tokenData);

        // Always returns true, and failures arrive as exceptions instead.
        requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Kno2Content.AuthorizationToken!.AccessToken);
        return true;
    }

    /// <summary>
    /// Every failure surfaces as AuthenticationException: a failed validation or a blank access
    /// token throws one directly, and any other exception is wrapped with the original as its inner
    /// exception.
    /// </summary>
    private async Task<AidlKno2AuthorizationTokenData> GetAuthenticationToken()
    {
        try
        {
            var validateTokenState = await _authenticationService.GetNewTokenIfNeededAsync(Kno2Config!);
            if (validateTokenState.IsFailure)
            {
                var errorMessages = validateTokenState.GetValidationResultErrorMessages();
                throw new AuthenticationException("Unable to get Authentication Token from Kno2 " + errorMessages);
            }

            var tokenData = _authenticationService.GetCurrentToken();
            if (string.IsNullOrWhiteSpace(tokenData.AccessToken))
            {
                throw new AuthenticationException("Kno2 API is not authorized. Unable to send message.");
            }

            return tokenData;
        }
        catch (AuthenticationException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new AuthenticationException("Unable to authenticate with Kno2.", ex);
        }
    }
}
