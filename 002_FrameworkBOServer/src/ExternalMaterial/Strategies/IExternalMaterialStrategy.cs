/*
 * Asynchronously decides where external material is located, returning an
 * ExternalMaterialLocationType from an ObjectContext and strategy data.
 */
using AppService.Core.Models.ExternalMaterial;
using Neo.Core;
using System.Threading.Tasks;

namespace FrameworkBO.Server.ExternalMaterial.Strategies
{
    public interface IExternalMaterialStrategy
    {
        Task<ExternalMaterialLocationType> DetermineLocationAsync(ObjectContext objectContext, ExternalMaterialStrategyData data);
    }
}
