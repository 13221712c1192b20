using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.DTO.Common
{
    /// <summary>
    /// Reads settings kept as JSON text into their DTOs.
    /// </summary>
    public static class JsonConverter
    {
        /// <summary>
        /// Empty text gives the default value; malformed text throws.
        /// </summary>
        public static T DeserializeObject<T>(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? default(T) : JsonConvert.DeserializeObject<T>(value);
        }
    }
}
