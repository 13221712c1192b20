/*
 * Holds shared Json.NET settings that skip null values, so null properties are left out of
 * serialized JSON.
 */
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public class JsonSerializerHelpers
    {
        public static readonly JsonSerializerSettings SuppressNulls = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };
    }
}
