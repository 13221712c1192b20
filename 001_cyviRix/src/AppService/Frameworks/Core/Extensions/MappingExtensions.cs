using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Core.Dependencies;
using AutoMapper;

namespace AppService.Frameworks.Core.Extensions
{
    /// <summary>
    /// A value handed to a mapping; the maps read it from the resolution context's Items, by its type's full name or by its position ("0", "1", ...).
    /// </summary>
    public class MapParam
    {
        public MapParam(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public object Value { get; }
    }

    /// <summary>
    /// Maps with the application's AutoMapper configuration (the IMapper in the container).
    /// </summary>
    public static class MappingExtensions
    {
        public static MapParam Param<T>(this T value) => new MapParam(typeof(T).FullName, value);

        public static TDestination Map<TDestination>(this object source, params MapParam[] parameters)
        {
            var mapper = DependencyService.Get<IMapper>();
            if (parameters == null || parameters.Length == 0)
            {
                return mapper.Map<TDestination>(source);
            }
            return mapper.Map<TDestination>(source, options =>
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    options.Items[i.ToString()] = parameters[i].Value;
                    options.Items[parameters[i].Key] = parameters[i].Value;
                }
            });
        }

        /// <summary>
        /// Each element mapped to TDestination; null stays null.
        /// </summary>
        public static IEnumerable<TDestination> MapType<TDestination>(this IEnumerable source)
        {
            return source?.Cast<object>().Select(item => item.Map<TDestination>());
        }
    }
}
