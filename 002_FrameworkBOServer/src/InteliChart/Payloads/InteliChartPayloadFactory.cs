/*
 * Resolves payload processor instances by their SendablePayload name. GetInstanceByName looks the
 * name up in the injected instance collection and throws if it finds nothing. The tuple overload
 * first finds the matching processor configuration entry, then resolves the instance from that
 * entry's name and returns both.
 */
using System;
using System.Linq;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;

using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	public class InteliChartPayloadFactory : IInteliChartPayloadFactory
	{
		private readonly ServiceInstanceCollectionWithInstanceId<IInteliChartPayloads> _instances;
		private readonly IPayloadConfig _payloadConfig;

		public InteliChartPayloadFactory(IPayloadConfig payloadConfig
			, ServiceInstanceCollectionWithInstanceId<IInteliChartPayloads> instances)
		{
			_payloadConfig = payloadConfig;
			_instances = instances;
		}

		/// <summary>
		/// Based in name, from the <see cref="_instances"/>.
		/// </summary>
		public IInteliChartPayloads GetInstance(IcProcessorDto processorDto)
		{
			return GetInstanceByName(processorDto.SendablePayload);
		}

		public IInteliChartPayloads GetInstanceByName(string sendablePayload)
		{
			// Find returning null is turned into a plain Exception that carries the requested
			// name, so callers never get null back.
			IInteliChartPayloads instance = _instances.Find(sendablePayload);

			if(instance != null)
			{
				return instance;
			}

			throw new Exception("Unable to find instance of IInteliChartPayloads '" + sendablePayload + "' class.");
		}

		public (IInteliChartPayloads, IcProcessorDto) GetInstance(string sendablePayload, bool includeInactive = false)
		{
			// SingleOrDefault throws if two configuration entries share the name; if none matches,
			// DeveloperException follows. includeInactive decides whether inactive entries are
			// searched.
			IcProcessorDto processorDto = _payloadConfig.GetProcessorList(false, includeInactive)
				.SingleOrDefault(x => x.SendablePayload == sendablePayload);
			
			if (processorDto == null)
			{
				throw new DeveloperException("Unable to find IInteliChartPayloads IcProcessorDto for '" + sendablePayload + "'.");
			}

			return (GetInstance(processorDto), processorDto);
		}
	}
}
