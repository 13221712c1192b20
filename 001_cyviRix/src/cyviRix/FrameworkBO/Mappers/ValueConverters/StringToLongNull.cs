/*
 * Converter that parses a string as long. Null, empty or unparsable text becomes null instead of
 * throwing.
 */
using AutoMapper;

namespace cyviRix.FrameworkBO.Mappers.ValueConverters
{
    public class StringToLongNull: IValueConverter<string, long?>
    {
        public long? Convert(string source, ResolutionContext context)
        {
            return long.TryParse(source, out var result) ? new long?(result) : new long?();
        }
    }
}
