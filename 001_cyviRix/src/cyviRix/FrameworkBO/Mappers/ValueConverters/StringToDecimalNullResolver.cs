using AutoMapper;

namespace cyviRix.FrameworkBO.Mappers.ValueConverters
{
    /// <summary>
    /// Like the inverse of the MemberValueResolver<object, object, string, int>
    /// Resolver, only checks for decimal? values and nulls string types if they cant
    /// be converted to decimal's
    /// </summary>
    public class StringToDecimalNullResolver: SafeMemberValueResolver<object, object, string, decimal?>
    {
        /// <summary>
        /// Parsing uses the current culture, so "1,5" and "1.5" can give different results or fail
        /// depending on the server locale.
        /// </summary>
        protected override bool TryMap(object source, object destination, string sourceMember, decimal? destMember, ResolutionContext context, out decimal? result)
        {
            var issucess = decimal.TryParse(sourceMember, out var valuelong);
            result = valuelong;

            return issucess;
        }
    }

}
