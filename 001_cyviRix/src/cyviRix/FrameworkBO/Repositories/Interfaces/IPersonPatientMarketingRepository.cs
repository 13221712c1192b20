/*
 * Adds marketing-consent changes to the person repository, so one implementation both reads
 * persons and switches patient marketing email and text subscriptions.
 */
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces {
	public interface IPersonPatientMarketingRepository : IPersonRepository, IRepositoryBase {
		/// <summary>
		/// Each call applies to every recipient in the batch it is given.
		/// </summary>
		void UnsubscribeFromPatientMarketingEmail(NotificationRecipients recipients);     
		void UnsubscribeFromPatientMarketingTexting(NotificationRecipients recipients);     
		void SubscribeToPatientMarketingTexting(NotificationRecipients recipients);     
	}
}
