/*
 * Declares one parameterless call that returns nothing and three reads returning arrays of
 * appointment types, service sites and providers.
 */
using cyviRix.FrameworkBO.Services.Connect.Models;

namespace FrameworkBO.Server.Connect
{
	public interface IDependenciesForConnectService
	{
		void SetLocalConfirmedStatusToEnabled();
		AppointmentTypeForConnect[] ReadAllAppointmentTypes();
		ServiceSiteForConnect[] ReadAllServiceSites();
		ProviderForConnect[] ReadInternalProviders();
	}
}
