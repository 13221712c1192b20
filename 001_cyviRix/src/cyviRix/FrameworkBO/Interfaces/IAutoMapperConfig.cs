/*
 * Declares a hook that adds mappings to an AutoMapper configuration expression.
 */
using AutoMapper;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IAutoMapperConfig
    {
        void Init(IMapperConfigurationExpression cfg);
    }
}
