/*
 * Checks AutoMapper coverage for the mapper registrations in a StructureMap container.
 * AddCommonMappers loads the profiles from the assembly holding FrameworkBORegistry.
 * GetMissingMappers reads the built container's IAutoTypeMapper registrations, reduces their type
 * arguments and asks the resolved IMapper's configuration for a matching type map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Core.Mappers;
using AutoMapper;
using AutoMapper.Configuration.Internal;
using AutoMapper.QueryableExtensions.Impl;
using cyviRix.FrameworkBO;
using StructureMap;

namespace cyviRix.FrameworkBO
{
    public static class AutoMapperConfigureCommon
    {
        public static void AddCommonMappers(IMapperConfigurationExpression cfg)
        {
            cfg.AddMaps(new[] { typeof(FrameworkBORegistry) });
        }

        public static List<Exception> GetMissingMappers(IContainer container)
        {
            // Only closed registrations count, because an open-generic one still has generic
            // parameters in its returned type; a mapper of List<A> to B[] is checked as the pair A
            // to B.
            IEnumerable<TypePair> typeMapPairs = container.Model.AllInstances.Where(i => i.PluginType.IsGenericType && i.PluginType.GetGenericTypeDefinition() == typeof(IAutoTypeMapper<,>) && !i.ReturnedType.ContainsGenericParameters)
                                  .Select(m => new TypePair(ReduceType(m.ReturnedType.GenericTypeArguments[0]),
                                                            ReduceType(m.ReturnedType.GenericTypeArguments[1])));
            var provider = container.GetInstance<IMapper>().ConfigurationProvider;
            var missingMappers = new List<Exception>();
            foreach (var tp in typeMapPairs)
            {
                var typeMap = provider.FindTypeMapFor(tp);
                // A null map yields one exception for that pair, so an empty list means every
                // reduced pair has a map.
                if (typeMap == null)
                {
                    missingMappers.Add(QueryMapperHelper.MissingMapException(tp.SourceType, tp.DestinationType));
                }
            }
            return missingMappers;
        }

        //Removes Arrays, Collections, Enumerables, and generic type parameters.
        /// <summary>
        /// Removes Arrays, Collections, Enumerables, and generic type parameters.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        static Type ReduceType(Type type)
        {
            // Only one array level is removed: A[][] gives A[].
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (!type.IsGenericType || type.ContainsGenericParameters)
            {
                return type;
            }
            // Collection-like generics keep just their first type argument, so List<A> gives A.
            if (PrimitiveHelper.IsCollectionType(type) || PrimitiveHelper.IsEnumerableType(type) || PrimitiveHelper.IsListType(type))
            {
                return type.GenericTypeArguments[0];
            }
            return type;
        }
    }
}
