/*
 * Converts the configuration's own method enum into the System.Net.Http HttpMethod; any other
 * value, such as a cast integer, throws ArgumentException.
 */
using System;
using System.Net.Http;

namespace FrameworkBO.Server.AiDocumentLinking.Models.Kno2;

public static class RestRequestConfigurationExtensions
{
    public static HttpMethod GetHttpMethod(this RestRequestConfiguration requestConfiguration)
    {
        return requestConfiguration.HttpMethod switch
        {
            RestRequestConfiguration.HttpRequestMethod.GET => HttpMethod.Get,
            RestRequestConfiguration.HttpRequestMethod.PUT => HttpMethod.Put,
            _ => throw new ArgumentException($"Invalid HttpMethod {requestConfiguration.HttpMethod}")
        };
    }
}
