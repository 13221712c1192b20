/*
 * Reads an outbound transmission and stores the transmission control XML for it, both keyed by
 * Guid.
 */
using System;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces {
	public interface ITransmissionOutboundRepository : IRepositoryBase {
		TransmissionOutboundDto Read(Guid transmissionOutboundUid);

		void SetTransmissionControlXml(Guid transmissionOutboundUid, string xml);     
	}
}
