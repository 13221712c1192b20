/*
 * Sends one email through the provider and reports whether the provider is set up.
 */
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;

namespace cyviRix.FrameworkBO.Services.Email.Interfaces {
	public interface IEmailProviderService {
		SendEmailResponse Send(Models.Email email);
		bool GetIsSetup();
	}
}
