/*
 * Builds Json.NET settings that write enums as their names through StringEnumConverter, then
 * appends any extra converters in the given order. Passing null adds none, and each call returns a
 * new settings object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util
{
  public class DefaultJsonSerializerSettings
  {
    public static JsonSerializerSettings Create(IEnumerable<JsonConverter> additionalConverters = null)
    {
      JsonSerializerSettings settings = new JsonSerializerSettings();
      settings.Converters.Add(new StringEnumConverter());

      if (additionalConverters != null)
      {
        foreach (JsonConverter converter in additionalConverters)
        {
          settings.Converters.Add(converter);
        }
      }

      return settings;
    }
  }
}
