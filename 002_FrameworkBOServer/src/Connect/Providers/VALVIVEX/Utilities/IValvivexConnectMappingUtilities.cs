/*
 * Converts each provider-neutral Connect model into its Cgm counterpart, one method per type:
 * appointment to record, appointment type and provider to table items, and service site to
 * location item.
 */
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Models;
using cyviRix.FrameworkBO.Services.Connect.Models;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities
{
    public interface IValvivexConnectMappingUtilities
    {
        CgmAppointmentRecord MapAppointment(AppointmentForConnect appointment);

        CgmAppointmentTypeTableItem MapAppointmentType(AppointmentTypeForConnect appointmentType);

        CgmLocationTableItem MapServiceSite(ServiceSiteForConnect serviceSite);

        CgmProviderTableItem MapProvider(ProviderForConnect provider);
    }
}
