/*
 * Sends a single outbound transmission identified by its Guid.
 */
using System;

namespace cyviRix.FrameworkBO.Util.IntegrationPartners.NorsaViaSenders
{
	public interface INotificationNorsaviaSenderImpl
	{
		void Send(Guid transmissionOutboundUid);
	}
}
