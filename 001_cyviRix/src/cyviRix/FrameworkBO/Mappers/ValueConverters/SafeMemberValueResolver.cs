/*
 * Base for AutoMapper member resolvers whose conversion can fail. Subclasses implement TryMap, and
 * Resolve returns its result when it succeeds.
 */
using AutoMapper;
using cyviRix.Framework.Extensions;
using cyviRix.Framework.Util;
using log4net;

namespace cyviRix.FrameworkBO.Mappers.ValueConverters
{
    public abstract class SafeMemberValueResolver<TSource, TDestination, TSourceMember, TDestMember>: IMemberValueResolver<TSource, TDestination, TSourceMember, TDestMember>
    {
        private readonly ILog _log = Logging.MyLogger;

        protected abstract bool TryMap(TSource source, TDestination destination, TSourceMember sourceMember, TDestMember destMember, ResolutionContext context, out TDestMember result);
        
        public TDestMember Resolve(TSource source, TDestination destination, TSourceMember sourceMember, TDestMember destMember, ResolutionContext context)
        {
            if (TryMap(source, destination, sourceMember, destMember, context, out var result))
            {
                return result;
            }

            // On failure this logs a warning naming the runtime source and destination types, the
            // raw member value and the target type. The member then gets default, which is null
            // for nullable targets such as long?.
            _log.WarnFormat("Failed to map type {0} to {1}: Failed to map value '{2}' to type {3}",
                    (object) source?.GetType().CSharpName(),
                    (object) destination?.GetType().CSharpName(),
                    (object) sourceMember,
                    (object) typeof(TDestMember).CSharpName());

            return default;
        }
    }
}
