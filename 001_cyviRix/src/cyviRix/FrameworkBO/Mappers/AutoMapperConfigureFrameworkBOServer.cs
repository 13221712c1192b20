/*
 * Builds the AutoMapper setup for this server: the shared maps from AutoMapperConfigureServer plus
 * every profile in the executing assembly.
 */
using AutoMapper;

namespace cyviRix.FrameworkBO.Mappers
{
    public class AutoMapperConfigureFrameworkBOServer
    {

        public static void Init()
        {
            Mapper.Initialize(cfg => { Init(cfg); });
        }

        public static void Init(IMapperConfigurationExpression cfg)
        {
            AutoMapperConfigureServer.Init(cfg);
            cfg.AddProfiles(System.Reflection.Assembly.GetExecutingAssembly());
        }

    }
}
