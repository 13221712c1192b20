/*
 * Abstracts posting HTTP content to a fully qualified URL and setting an authorization token.
 */
using System.Net.Http;
namespace cyviRix.FrameworkBO.Interfaces.InteliChart
{
    public interface IInteliChartWebEndPoint
    {
        HttpResponseMessage Post(string FullyQUlifiedUrl, HttpContent content);
        void SetAuthorizationToken(string AuthorizationToken);
    }
}
