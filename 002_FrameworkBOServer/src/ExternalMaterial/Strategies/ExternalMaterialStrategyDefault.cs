/*
 * Fallback strategy that ignores the context and user and always answers None.
 */
using System.Threading.Tasks;
using AppService.Core.Models.ExternalMaterial;
using cyviRix.Framework.CustomAttributes;
using Neo.Core;

namespace FrameworkBO.Server.ExternalMaterial.Strategies
{
	/// <summary>
	/// Marked as the default instance type, unlike the quick start guide strategy.
	/// </summary>
	[InstanceType(ClassName = "ExternalMaterialStrategyDefault", InstanceId = "248603DF-19D2-4616-BB02-CACE10F9562F", IsDefault = true)]
	public class ExternalMaterialStrategyDefault : IExternalMaterialStrategy
	{
		public async Task<ExternalMaterialLocationType> DetermineLocationAsync(ObjectContext objectContext, ExternalMaterialStrategyData data)
		{
			return await Task.FromResult(ExternalMaterialLocationType.None);
		}
	}
}
