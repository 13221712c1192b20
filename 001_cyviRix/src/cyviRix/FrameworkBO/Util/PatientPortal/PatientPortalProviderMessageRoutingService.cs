/*
 * Provides provider-based routing for patient portal messages. GetMessagesSettings lists the
 * patient's providers, each with its enabled message subtypes, and flags the primary provider of
 * the latest visit as the default routing item. GetRoutingUsersAndGroups picks a provider and then
 * a matching MessageRoute in the routing config XML, whose routing id feeds LoadUsersAndGroups.
 * Both paths read the config from GetMessageRoutingConfig and use the same XPath, narrowed to
 * RouteBy='Provider' when the config says it includes that attribute. Both also weigh
 * provider-specific entries against entries whose ProviderUid is the empty Guid.
 */
using AppService.Core.Models.PatientPortal;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using cyviRix.Prm.BusinessObject;
using AppService.Frameworks.Core.Extensions;
using System.Xml.XPath;

namespace cyviRix.FrameworkBO.Util.PatientPortal
{
    /// <inheritdoc />
    internal class PatientPortalProviderMessageRoutingService : PatientPortalBaseMessageRoutingService
    {
        /// <inheritdoc />
        public override List<PatientPortalMessageSettingsDto> GetMessagesSettings(ObjectContext objectContext, Guid patientId)
        {
            // Config and subtype list are loaded once and shared by every provider in the loop.
            var config = GetMessageRoutingConfig(objectContext);
            List<ViewPatientPortalMessageSubTypes> messageSubTypes = GetViewPatientPortalMessageSubTypes(objectContext);
            var providers = GetProviderList(objectContext, patientId);

            List<PatientPortalMessageSettingsDto> patientPortalMessageSettings = new List<PatientPortalMessageSettingsDto>();
            foreach (ViewProvider provider in providers)
            {
                var providerId = provider.PersonUid;
                // The predicate is run per subtype id for this provider, and each call scans the
                // XML again, so the work grows with providers times subtypes.
                List<PatientPortalMessageSubTypeDto> patientPortalMessageSubTypes = GetMessageSubTypes(messageSubTypes, x => IsMessageSubtypeEnabled(x,providerId, config));

                PatientPortalMessageSettingsDto patientPortalMessageSetting = new PatientPortalMessageSettingsDto
                {
                    ProviderOrServiceSiteId = providerId,
                    Name = provider.FullName,
                    DefaultRoutingItem = false,
                    RouteType = PatientPortalMessageRoutingTypeEnum.Providers,
                    MessageSubTypes = patientPortalMessageSubTypes,
                };

                patientPortalMessageSettings.Add(patientPortalMessageSetting);
            }

            var visit = GetLatestVisit(objectContext, patientId);
            if (patientPortalMessageSettings.Any() && visit != null)
            {
                // Only the first setting whose id equals the latest visit's primary provider
                // becomes the default. If there are no providers, no visit, or that provider is
                // not in the list, nothing is marked.
                var providerSetting = patientPortalMessageSettings.FirstOrDefault(x => x.ProviderOrServiceSiteId == visit.PrimaryProviderUid);
                if (providerSetting != null)
                {
                    providerSetting.DefaultRoutingItem = true;
                }
            }

            return patientPortalMessageSettings;
        }

        private List<ViewProvider> GetProviderList(ObjectContext objectContext, Guid patientId)
        {
            // Runs the named query with the patient id; Cast throws if a returned object is not a
            // ViewProvider.
            return objectContext
                .GetObjects("GetProviderListForPatientPortalMessageRouting", "@patientUid", patientId)
                .Cast<ViewProvider>()
                .ToList();
        }

        /// <summary>
        /// Determines if a message subtype is enabled.  First checks the Enabled value for the messagesubtype on the default provider else checks the Enabled
        /// value on the passed in provider
        /// </summary>
        /// <param name="messageSubtypeId"></param>
        /// <param name="providerId"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        private static bool IsMessageSubtypeEnabled(Guid messageSubtypeId, Guid providerId,MessageRoutingConfig config)
        {
            // With no config document or no matching entry, the subtype counts as enabled.
            var isEnabled = true;

            if (config.XDoc != null)
            {
                var xpath = "//PatientPortalMessageRouting/MessageRoute";
                if (config.IncludesRouteByAttribute)
                {
                    xpath = $"{xpath}[@RouteBy='Provider']";
                }

                // Looks first for the global entry, whose ProviderUid is the empty Guid. Every
                // MessageRoute the XPath matches must carry MessageSubTypeUid and ProviderUid,
                // since .Value is read with no null check.
                var configItem = config.XDoc.XPathSelectElements(xpath)
                    .FirstOrDefault(x => string.Equals(x.Attribute("MessageSubTypeUid").Value, messageSubtypeId.ToString(),StringComparison.CurrentCultureIgnoreCase) && string.Equals(x.Attribute("ProviderUid").Value, Guid.Empty.ToString(),StringComparison.CurrentCultureIgnoreCase));
                if (configItem != null)
                {
                    isEnabled = configItem.FunnelBool("Enabled");
                }

                // A global false is final. A global true, or no global entry, lets a provider
                // entry decide. So: global false gives false; global true with provider false
                // gives false; no global with provider true gives true.
                if (isEnabled)
                {
                    configItem = config.XDoc.XPathSelectElements(xpath)
                        .FirstOrDefault(x => string.Equals(x.Attribute("MessageSubTypeUid").Value, messageSubtypeId.ToString(), StringComparison.CurrentCultureIgnoreCase) && string.Equals(x.Attribute("ProviderUid").Value, providerId.ToString(), StringComparison.CurrentCultureIgnoreCase));
                    if (configItem != null)
                    {
                        isEnabled = configItem.FunnelBool("Enabled");
                    }
                }
            }

            return isEnabled;
        }


        /// <inheritdoc />
        public override PatientPortalMessageUsersAndGroupsDto GetRoutingUsersAndGroups(ObjectContext objectContext, Guid patientId, Guid messageSubTypeId, Guid? providerOrServiceSiteId, Guid? calendarId)
        {
            var config = GetMessageRoutingConfig(objectContext);
            var messageUsersAndGroups = new PatientPortalMessageUsersAndGroupsDto
            {
                ProviderOrServiceSiteId = providerOrServiceSiteId ?? Guid.Empty,
                ProviderOrServiceSiteName = string.Empty,
                RouteType = PatientPortalMessageRoutingTypeEnum.Providers,
                UsersAndGroups = new List<UsersAndGroupsDto>()
            };

            var providerInfo = GetProviderIdAndName(objectContext, patientId, messageSubTypeId, calendarId, messageUsersAndGroups.ProviderOrServiceSiteId);
            messageUsersAndGroups.ProviderOrServiceSiteId = providerInfo.ProviderId;
            messageUsersAndGroups.ProviderOrServiceSiteName = providerInfo.ProviderName;

            XElement messageRoute = null;
            // With a null XDoc the ?. yields null, so the XML steps are skipped and no route is
            // found.
            if (!string.IsNullOrEmpty(config.XDoc?.ToString()))
            {
                // The document's root element must be PatientPortalMessageRouting; otherwise root
                // is null and the next call throws.
                var root = config.XDoc.XPathSelectElement("PatientPortalMessageRouting");
                var xpath = "//PatientPortalMessageRouting/MessageRoute";
                if (config.IncludesRouteByAttribute)
                {
                    xpath = $"{xpath}[@RouteBy='Provider']";
                }
                // Lookup order is: this subtype with the resolved provider, then this subtype with
                // the empty-Guid provider, then the first entry for the system default subtype,
                // whatever its provider. When the provider resolved to Guid.Empty, the first two
                // searches match the same entries.
                messageRoute = root.XPathSelectElements(xpath)
                    .FirstOrDefault(x => string.Equals(x.Attribute("MessageSubTypeUid").Value, messageSubTypeId.ToString(), StringComparison.CurrentCultureIgnoreCase) && string.Equals(x.Attribute("ProviderUid").Value, messageUsersAndGroups.ProviderOrServiceSiteId.ToString(), StringComparison.CurrentCultureIgnoreCase));
                if (messageRoute == null)
                {
                    messageRoute = root.XPathSelectElements(xpath)
                        .FirstOrDefault(x => string.Equals(x.Attribute("MessageSubTypeUid").Value, messageSubTypeId.ToString(), StringComparison.CurrentCultureIgnoreCase) && string.Equals(x.Attribute("ProviderUid").Value, Guid.Empty.ToString(), StringComparison.CurrentCultureIgnoreCase));

                    if (messageRoute == null)
                    {
                        //Always try to load the default 
                        messageRoute = root.XPathSelectElements(xpath)
                        .FirstOrDefault(x => string.Equals(x.Attribute("MessageSubTypeUid").Value, SystemGuid.PatientPortalMessageRoutingDefaultMessageSubTypeUid.ToString(), StringComparison.CurrentCultureIgnoreCase));

                    }
                }



            }

            if (messageRoute != null)
            {

                // When the route yields Guid.Empty for MessageRoutingUid, the system default
                // routing id is used instead.
                var messageRoutingUid = messageRoute.FunnelGuid("MessageRoutingUid");
                if (messageRoutingUid == Guid.Empty)
                {
                    messageRoutingUid = SystemGuid.PatientPortalDefaultMessageRoutingUid;
                }

                // The dto is handed to LoadUsersAndGroups to fill. Without a route it is returned
                // with an empty UsersAndGroups list.
                LoadUsersAndGroups(objectContext, messageRoutingUid, messageUsersAndGroups);
            }

            return messageUsersAndGroups;
        }


        /// <summary>
        /// An explicit provider id wins. Only when it is empty does the appointment request subtype
        /// take the calendar's default provider; every other subtype takes the patient's own
        /// provider. The name is looked up last and stays empty when no id resolves.
        /// </summary>
        private static ProviderIdAndNameDto GetProviderIdAndName(ObjectContext objectContext, Guid patientId, Guid messageSubTypeId, Guid? calendarId, Guid providerId)
        {
            var providerInfo = new ProviderIdAndNameDto { ProviderId = providerId, ProviderName = string.Empty };

            if (providerInfo.ProviderId == Guid.Empty)
            {
                providerInfo.ProviderId = messageSubTypeId == SystemGuid.PatientAppointmentRequestSubMessageType
                    ? GetProviderIdFromListCalender(objectContext, calendarId ?? Guid.Empty)
                    : GetProviderIdFromPatient(objectContext, patientId);
            }

            providerInfo.ProviderName = GetProviderName(objectContext, providerInfo.ProviderId);
            return providerInfo;
        }

        private static Guid GetProviderIdFromListCalender(ObjectContext objectContext, Guid calendarId)
        {
            // An empty calendar id skips the query and leaves the provider unresolved.
            if (calendarId == Guid.Empty)
            {
                return Guid.Empty;
            }

            var listCalActivityFactory = new ListCalendarFactory(objectContext);
            ListCalendar item = listCalActivityFactory.FindFirst("CalendarUid = {0}", calendarId);

            return item == null ? Guid.Empty : item.DefaultProviderUid;
        }

        private static Guid GetProviderIdFromPatient(ObjectContext objectContext, Guid patientId)
        {
            // An empty patient id skips the query and returns Guid.Empty.
            if (patientId == Guid.Empty)
            {
                return Guid.Empty;
            }

            var patientFactory = new PatientFactory(objectContext);
            Patient item = patientFactory.FindFirst("PersonUid = {0}", patientId);

            return item == null ? Guid.Empty : item.ProviderUid;
        }

        private static string GetProviderName(ObjectContext objectContext, Guid providerId)
        {
            // No query for an empty id; an unknown provider also yields an empty name.
            if (providerId == Guid.Empty)
            {
                return string.Empty;
            }

            var viewProviderFactory = new ViewProviderFactory(objectContext);
            var providerInfo = viewProviderFactory.FindFirst("PersonUid = {0}", providerId);
            if (providerInfo != null)
            {
                return providerInfo.FullName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Lets GetProviderIdAndName return the resolved id and name together.
        /// </summary>
        private class ProviderIdAndNameDto
        {
            public Guid ProviderId { get; set; }

            public string ProviderName { get; set; }
        }
    }
}
