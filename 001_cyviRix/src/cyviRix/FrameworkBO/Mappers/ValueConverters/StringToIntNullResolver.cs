using AutoMapper;

namespace cyviRix.FrameworkBO.Mappers.ValueConverters {
    /// <summary>
    /// Like the inverse of the MemberValueResolver<object, object, string, int>
    /// Resolver, only checks for int? values and nulls string types if they cant
    /// be converted to int's
    /// </summary>
    public class StringToIntNullResolver: SafeMemberValueResolver<object, object, string, int?>
    {
        /// <summary>
        /// TryParse sets valueint to 0 on failure, but the base class ignores result when false is
        /// returned, so the member ends up null. For example, "12" gives 12 and "abc" gives null.
        /// </summary>
        protected override bool TryMap(object source, object destination, string sourceMember, int? destMember, ResolutionContext context, out int? result)
        {
            var issucess = int.TryParse(sourceMember, out var valueint);
            result = valueint;

            return issucess;
        }
    }
}
