/*
 * Resolver that parses a string member as long through SafeMemberValueResolver. When parsing
 * fails, the member becomes null and a warning is logged.
 */
using AutoMapper;

namespace cyviRix.FrameworkBO.Mappers.ValueConverters
{
    public class StringToLongNullResolver: SafeMemberValueResolver<object, object, string, long?>
    {
        protected override bool TryMap(object source, object destination, string sourceMember, long? destMember, ResolutionContext context, out long? result)
        {
            var issucess = long.TryParse(sourceMember, out var valuelong);
            // On failure this is 0, but Resolve discards it because TryMap returns false.
            result = valuelong;

            return issucess;
        }
    }
}
