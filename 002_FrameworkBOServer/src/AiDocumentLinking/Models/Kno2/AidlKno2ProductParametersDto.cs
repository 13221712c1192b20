/*
 * Kno2 request settings: message paging parameters plus two rate-limiting presets, each built with
 * its own values and name.
 */
using cyviRix.FrameworkBO.Util.HttpUtil;

namespace FrameworkBO.Server.AiDocumentLinking.Models.Kno2
{
    public class AidlKno2ProductParametersDto
    {

        /// <summary>
        /// Not initialised, so it stays null until a caller assigns one.
        /// </summary>
        public GetMessagesProductParametersDto GetMessagesParams { get; set; }

        public RateLimitingParametersDto AccessTokenRateLimiting { get; set; } = new RateLimitingParametersDto(5, 10, 30, 60, 120, "Aidl-Kno2AccessToken");
        public RateLimitingParametersDto MessageRateLimiting { get; set; } = new RateLimitingParametersDto(20, 60, 60, 90, 240, "Aidl-Kno2Messaging");
    }

    public class GetMessagesProductParametersDto
    {
        public int PageSize { get; }
        public string Statuses { get; }
        public string SourceTypes { get; }

        /// <summary>
        /// The argument order is pageSize, sourceTypes, statuses, which differs from the property
        /// order; all three are fixed after construction.
        /// </summary>
        public GetMessagesProductParametersDto(int pageSize, string sourceTypes, string statuses)
        {
            PageSize = pageSize;
            Statuses = statuses;
            SourceTypes = sourceTypes;
        }
    }
}
