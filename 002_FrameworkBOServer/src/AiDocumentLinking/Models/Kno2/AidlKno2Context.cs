/*
 * Holds the state of one REST exchange: request configuration, access token, response status, raw
 * or binary payload and any failure reason. Instances come only from Create. ClearResponse resets
 * the response fields between requests but keeps the token and the request configuration.
 */
using System;
using System.Net;

namespace FrameworkBO.Server.AiDocumentLinking.Models.Kno2;

public class AidlKno2Context
{
    public AidlKno2AuthorizationTokenData AuthorizationToken { get; set; } = new AidlKno2AuthorizationTokenData();

    #region For Document Retrieval
    private AidlKno2Context()
    {
    }

    public bool IsResponseBinaryContent { get; set; } = false;

    public byte[] rawBinaryReturnData;
    #endregion


    public RestRequestConfiguration RequestConfiguration { get; set; }

    public AidlSendResponseResultType SendResult { get; private set; }

    public HttpStatusCode? StatusCode { get; private set; }

    public DateTime? SentDateTime { get; set; }

    public DateTime? RepliedDateTime { get; set; }

    public string RawReturn { get; set; }

    public string FailureReason { get; private set; }


    public void SetAccessToken(AidlKno2AuthorizationTokenData atd)
    {
        // The token is stored as the result of its Clone call.
        AuthorizationToken = atd.Clone();
    }

    public void SetSendResult(AidlSendResponseResultType sendResult)
    {
        SendResult = sendResult;
    }

    public void SetStatusCode(HttpStatusCode statusCode)
    {
        StatusCode = statusCode;
    }

    /// <summary>
    /// Reasons accumulate, separated by a space: "A" and then "B" gives "A B". Each call also
    /// overwrites SendResult, which defaults to Failure.
    /// </summary>
    public void SetFailureReason(string reason, AidlSendResponseResultType sendResult = AidlSendResponseResultType.Failure)
    {
        FailureReason = FailureReason == null ? reason : $"{FailureReason} {reason}"; ;
        SetSendResult(sendResult);
    }

    /// <summary>
    /// Requires RequestConfiguration to be set before it is called.
    /// </summary>
    public string GetLogIdentifier()
    {
        return "Id: " + RequestConfiguration.MessageName;
    }

    public static AidlKno2Context Create()
    {
        return new AidlKno2Context();
    }

    /// <summary>
    /// IsResponseBinaryContent and rawBinaryReturnData are not reset here.
    /// </summary>
    public void ClearResponse()
    {
        StatusCode = null;
        SendResult = AidlSendResponseResultType.None;
        RawReturn = null;
        FailureReason = null;
        SentDateTime = null;
        RepliedDateTime = null;
    }
}
