/*
 * Reads transmission configurations, singly by Guid or all of those for one integration partner,
 * and saves a configuration.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces {
	public interface ITransmissionConfigurationRepository : IRepositoryBase {
		TransmissionConfigurationDto Read(Guid TransmissionConfigurationUid);

		IEnumerable<TransmissionConfigurationDto> ReadByIntegrationPartner(Guid integrationPartnerUid);     

		/// <summary>
		/// overrideTimeout is nullable, so passing null means no timeout override is requested.
		/// </summary>
		void Save(TransmissionConfigurationDto transmissionConfigurationDto, int? overrideTimeout);
	}
}
