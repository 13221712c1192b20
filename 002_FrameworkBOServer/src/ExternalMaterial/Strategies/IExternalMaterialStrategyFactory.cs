/*
 * Returns the external material strategy matching a given Guid id.
 */
using System;

namespace FrameworkBO.Server.ExternalMaterial.Strategies
{
    public interface IExternalMaterialStrategyFactory
    {
        IExternalMaterialStrategy GetStrategy(Guid id);
    }
}
