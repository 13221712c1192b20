using System;
using AppService.Frameworks.Core;
using log4net;
using AppService.Frameworks.Core.Mappers;
using AutoMapper;
using Neo.Core;
using System.Linq.Expressions;
using System.Reflection;
using AppService.Frameworks.Core.Extensions;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.Mappers
{
    /// <summary>
    /// Thin typed wrapper that forwards to the injected AutoMapper instance.
    /// </summary>
    public class AutoTypeMapper<TSource, TTarget> : IAutoTypeMapper<TSource, TTarget>
    {
        private readonly IMapper _mapper;

        public AutoTypeMapper(IMapper mapper)
        {
            _mapper = mapper;
        }

        public TTarget Map(TSource source)
        {
            return _mapper.Map<TSource, TTarget>(source);
        }

        public TTarget Map(TSource source, TTarget destination)
        {
            return _mapper.Map<TSource, TTarget>(source, destination);
        }
    }

    public static class IMappingExpressionExtensions
    {
        /// <summary>
        /// Maps the destination member through a resolver fed by sourceMember. The shared helper
        /// then keeps the source member out of validation.
        /// </summary>
        public static IMappingExpression<TSource, TDestination> ForMemberUseResolver<TSource, TDestination, TSourceMember, TMember>(
            this IMappingExpression<TSource, TDestination> map,
            Expression<Func<TDestination, TMember>> destinationMember,
            IMemberValueResolver<TSource, TDestination, TSourceMember, TMember> valueResolver,
            Expression<Func<TSource, TSourceMember>> sourceMember) where TSource : class =>
            map.ForMember(destinationMember, o => o.MapFrom(valueResolver, sourceMember))
                   ._ForMemberUseResolverCommon(sourceMember);

        /// <summary>
        /// Same as the overload above, but the source value first goes through
        /// sourceMemberConverter. The two lambdas are merged with Chain, so the resolver receives
        /// the converted value.
        /// </summary>
        public static IMappingExpression<TSource, TDestination> ForMemberUseResolver<TSource, TDestination, TSourceMember, TSourceMember2, TMember>(
            this IMappingExpression<TSource, TDestination> map,
            Expression<Func<TDestination, TMember>> destinationMember,
            IMemberValueResolver<TSource, TDestination, TSourceMember2, TMember> valueResolver,
            Expression<Func<TSource, TSourceMember>> sourceMember,
            Expression<Func<TSourceMember, TSourceMember2>> sourceMemberConverter) where TSource : class =>
            map.ForMember(destinationMember, o => o.MapFrom(valueResolver, sourceMember.Chain(sourceMemberConverter)))
                   ._ForMemberUseResolverCommon(sourceMember);

        /// <summary>
        /// sourceMember must be a direct member access on the lambda parameter, such as s =&gt;
        /// s.Foo. Otherwise GetMember returns null and .Name throws.
        /// </summary>
        private static IMappingExpression<TSource, TDestination> _ForMemberUseResolverCommon<TSource, TDestination, TSourceMember>(
            this IMappingExpression<TSource, TDestination> map,
            Expression<Func<TSource, TSourceMember>> sourceMember) where TSource : class
        {
            var memberName = GetMember(sourceMember).Name;
            // Don't validate the source member
            map.ForSourceMember(memberName, o => o.DoNotValidate());
            // A destination member with the same name would otherwise be auto-mapped from the raw
            // source value as well.
            if (typeof(TDestination).GetMember(memberName).Length > 0)
            {
                // Destination has a member of the same name -- so ignore it
                map.ForMember(memberName, o => o.Ignore());
            }

            return map;
        }

        /// <summary>
        /// Returns null for nested paths such as s =&gt; s.A.B, because their inner expression is
        /// not the parameter.
        /// </summary>
        private static MemberInfo GetMember(LambdaExpression lambda) =>
            lambda?.Body is MemberExpression memberExpression && memberExpression.Expression == lambda.Parameters[0]
                    ? memberExpression.Member
                    : null;

        /// <summary>
        /// <para>Although mapping using a constructor is possible, it may not be the best way to do mapping.  Not all constructors are best for mapping, especially when the property name differs from the parameter name,
        /// because AutoMapper will attempt to figure it out by its own -- and it may select the wrong constructor.</para>
        /// <para>This method forces AutoMapper to only use the constructor - it will throw errors if the object is not created through a constructor.
        /// </para>
        /// </summary>
        /// <remarks> Reference: https://stackoverflow.com/a/46510130</remarks>
        public static void OnlyUseConstructor<TSource, TDestination>(this IMappingExpression<TSource, TDestination> map) where TSource : class =>
            // ensures that when you use the constructor that it won't validate as strictly, auto mapper will always say the top level object was not found, not sure why and when i mapped all the properties it would not fix only the constructor worked.
            map.ForAllOtherMembers(opt => opt.Ignore());

        /// <summary>
        /// <para>Destination must be an BusinessObject.  Ignore Primary Key.  Disables constructor validation - ensures that when you use the constructor that it won't validate as strictly, auto mapper will always say the top level object was not found, not sure why and when i mapped all the properties it would not fix only the constructor worked.</para>
        /// </summary>
        public static void ForBusinessObject<TSource, TDestination>(this IMappingExpression<TSource, TDestination> map, bool ignorePrimaryKey = true)
            where TSource : class
            where TDestination : IEntityObject
        {
            // The primary key column is looked up from the entity map, so a mapped source never
            // overwrites the entity's key.
            if (ignorePrimaryKey)
            {
                var primaryKey = ObjectContext.EntityMapFactory.GetMap(typeof(TDestination), true).PrimaryKeyColumn;
                map.ForMember(primaryKey, o => o.Ignore());
            }

            map.DisableCtorValidation();
        }

    }
}
