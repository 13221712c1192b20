/*
 * Maps appointment type, service site and provider business objects into the ForConnect models,
 * the same types the Valvivex mapping interface accepts.
 */
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Connect.Utilities
{
    public interface IConnectMappingUtilities
    {
        AppointmentTypeForConnect MapAppointmentType(ListAppointmentType appointmentType);
        ServiceSiteForConnect MapServiceSite(ListServiceSite serviceSite);
        ProviderForConnect MapViewProvider(ViewProvider provider);
    }
}
