using System;
using AutoMapper;

namespace AppService.Frameworks.Core.Mappers
{
    /// <summary>
    /// AddMaps as the set-up calls it: loads the profiles of the assemblies that hold the given types.
    /// </summary>
    public static class MapperConfigurationExpressionExtensions
    {
        public static void AddMaps(this IMapperConfigurationExpression cfg, params Type[] typesFromAssembliesContainingMappingDefinitions)
        {
            cfg.AddProfiles(typesFromAssembliesContainingMappingDefinitions);
        }
    }
}
