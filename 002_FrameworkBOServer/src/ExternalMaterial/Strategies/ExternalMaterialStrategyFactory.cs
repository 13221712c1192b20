/*
 * Looks up a location strategy by Guid through an injected instance-type factory; the external
 * material service passes a category id and treats a null result as location None.
 */
using System;
using FrameworkBO.Server.ExternalMaterial.Strategies;
using cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils;

namespace FrameworkBO.Server.ExternalMaterial.Strategies
{
	public class ExternalMaterialStrategyFactory : IExternalMaterialStrategyFactory
	{
		private readonly IInstanceTypeAsGuidIdFactory<IExternalMaterialStrategy> _strategies;

		public ExternalMaterialStrategyFactory(
			IInstanceTypeAsGuidIdFactory<IExternalMaterialStrategy> strategies)
		{
			_strategies = strategies;
		}

		public IExternalMaterialStrategy GetStrategy(Guid id)
		{
			return _strategies.FirstOrDefault(id);
		}
	}
}
