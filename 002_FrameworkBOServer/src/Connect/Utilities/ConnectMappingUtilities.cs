/*
 * Converts appointment types, service sites and providers from the business-object layer into the
 * flat DTOs used by the connect services. Every mapping copies the inactive flag, identifier and
 * name. Service sites also take a phone number and an address, and provider names are joined from
 * their first and last name parts. No state is kept between calls.
 */
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.Prm.BusinessObject;
using System.Linq;

namespace FrameworkBO.Server.Connect.Utilities
{
    public class ConnectMappingUtilities : IConnectMappingUtilities
    {
        private static string _dateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
        public AppointmentTypeForConnect MapAppointmentType(ListAppointmentType appointmentType) =>
            new AppointmentTypeForConnect()
            {
                Inactive = appointmentType.Inactive,
                Id = appointmentType.AppointmentTypeUid,
                Name = appointmentType.Name
            };
        /// <summary>
        /// Only Address1 becomes Street, and no other address lines are copied. Address stays null
        /// when the site has none, and PhoneNumber stays null when Phone1 is missing.
        /// </summary>
        public ServiceSiteForConnect MapServiceSite(ListServiceSite serviceSite)
        {
            AddressForConnect address = null;
            var serviceSiteAddress = serviceSite.Address;
            if (serviceSiteAddress != null)
            {
                address = new AddressForConnect()
                {
                    Street = serviceSiteAddress.Address1,
                    City = serviceSiteAddress.City,
                    State = serviceSiteAddress.State,
                    Zip = serviceSiteAddress.Zip,
                };
            }

            return new ServiceSiteForConnect()
            {
                Inactive = serviceSite.Inactive,
                PhoneNumber = serviceSite.Phone1 != null ? serviceSite.Phone1.PhoneNumber : null,
                Address = address,
                Id = serviceSite.ServiceSiteUid,
                Name = serviceSite.Name,
            };
        }
        public ProviderForConnect MapViewProvider(ViewProvider provider) =>
            new ProviderForConnect()
            {
                Inactive = provider.Inactive,
                Id = provider.PersonUid,
                Name = GetProviderName(provider)
            };
        /// <summary>
        /// Joins the non-empty name parts. For example, first "Ann" and last "Lee" give "Ann Lee",
        /// first only gives "Ann", and both empty give "".
        /// </summary>
        public static string GetProviderName(ViewProvider provider)
        {
            var result = !string.IsNullOrEmpty(provider.FirstName) ? $"{provider.FirstName}" : "";
            result += !string.IsNullOrEmpty(provider.LastName) ? $" {provider.LastName}" : "";
            return result;
        }
    }
}
