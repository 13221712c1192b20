/*
 * Describes one HTTP request as a read-only value: its name, base URL, resource path, method,
 * headers, query parameters and body parameters. The private constructor is reached only through
 * the nested Builder, whose fluent With methods collect values and whose Build wraps the collected
 * dictionaries as read-only views.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FrameworkBO.Server.AiDocumentLinking.Models.Kno2;

public class RestRequestConfiguration
{
    /// <summary>
    /// Only GET and PUT exist, and GetHttpMethod maps exactly these two.
    /// </summary>
    public enum HttpRequestMethod
    {
        GET,
        PUT
    }

    public string MessageName { get; }
    public string BaseUrl { get; }
    public string ResourcePath { get; }
    public HttpRequestMethod HttpMethod { get; }
    public IReadOnlyDictionary<string, string> RequestHeaders { get; }
    public IReadOnlyDictionary<string, string> QueryParameters { get; }
    public IReadOnlyDictionary<string, string> BodyParameters { get; }


    private RestRequestConfiguration(
        string messageName,
        string baseUrl, string resourcePath,
        HttpRequestMethod httpMethod,
        IReadOnlyDictionary<string, string> queryParameters,
        IReadOnlyDictionary<string, string> requestHeaders,
        IReadOnlyDictionary<string, string> bodyParameters = null)
    {
        MessageName = messageName;
        BaseUrl = baseUrl;
        ResourcePath = resourcePath;
        HttpMethod = httpMethod;
        // Null dictionaries become empty ones, so consumers can enumerate them without null
        // checks.
        QueryParameters = queryParameters ?? new Dictionary<string, string>();
        RequestHeaders = requestHeaders ?? new Dictionary<string, string>();
        BodyParameters = bodyParameters ?? new Dictionary<string, string>();
    }

    public class Builder
    {
        private string _messageName;
        private string _baseUrl;
        private string _resourcePath;
        /// <summary>
        /// If WithHttpMethod is never called, this keeps the enum default, GET.
        /// </summary>
        private HttpRequestMethod _httpMethod;
        private readonly Dictionary<string, string> queryParameters = new Dictionary<string, string>();
        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        private readonly Dictionary<string, string> bodyParameters = new Dictionary<string, string>();


        public Builder WithMessageName(string messageName)
        {
            _messageName = messageName;
            return this;
        }
        public Builder WithBaseUrl(string baseUrl)
        {
            _baseUrl = baseUrl;
            return this;
        }
        public Builder WithUrlResourceIdentifier(string resourcePath)
        {
            _resourcePath = resourcePath;
            return this;
        }
        public Builder WithHttpMethod(HttpRequestMethod httpMethod)
        {
            _httpMethod = httpMethod;
            return this;
        }
        /// <summary>
        /// Repeating a key overwrites the earlier value, and the header and body methods behave the
        /// same way.
        /// </summary>
        public Builder WithQueryParameter(string key, string value)
        {
            queryParameters[key] = value;
            return this;
        }
        public Builder WithRequestHeader(string key, string value)
        {
            requestHeaders[key] = value;
            return this;
        }
        public Builder WithBodyParameter(string key, string value)
        {
            bodyParameters[key] = value;
            return this;
        }

        public RestRequestConfiguration Build()
        {
            // ReadOnlyDictionary wraps the builder's dictionaries rather than copying them.
            // Entries added to this builder after Build therefore also appear in configurations
            // already built. String fields that were never set stay null.
            var readonlyQueryParameters = new ReadOnlyDictionary<string, string>(queryParameters);
            var readonlyHeaders = new ReadOnlyDictionary<string, string>(requestHeaders);
            var readonlyBodyParameters = new ReadOnlyDictionary<string, string>(bodyParameters);
            return new RestRequestConfiguration(_messageName, _baseUrl, _resourcePath, _httpMethod,
                readonlyQueryParameters, readonlyHeaders, readonlyBodyParameters);
        }
    }
}
