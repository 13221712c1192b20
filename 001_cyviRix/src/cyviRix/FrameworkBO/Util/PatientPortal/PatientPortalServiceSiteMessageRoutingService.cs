/*
 * Works out which internal service sites a patient-portal message can be routed to and who should
 * receive it, using an XML routing config. GetMessagesSettings lists each active internal service
 * site with the message subtypes enabled for it, and marks the site of the patient's latest visit
 * as the default. GetRoutingUsersAndGroups first resolves a service site id and name for one
 * message, from the given id, the calendar, the patient or a provider. It then picks the best
 * matching MessageRoute entry and hands its routing id to LoadUsersAndGroups. Every XML lookup
 * matches GUID attributes as text, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.PatientPortal;
using System.Xml.Linq;
using System.Xml.XPath;
using AppService.Frameworks.Core.Extensions;

namespace cyviRix.FrameworkBO.Util.PatientPortal
{
    /// <summary>
    /// Routing strategy keyed by service site; every settings item and result it builds has
    /// RouteType set to ServiceSite.
    /// </summary>
    internal class PatientPortalServiceSiteMessageRoutingService : PatientPortalBaseMessageRoutingService
    {
        public override List<PatientPortalMessageSettingsDto> GetMessagesSettings(ObjectContext objectContext, Guid patientId)
        {
            // The routing config is read once here and reused for every site and subtype check in
            // the loop.
            var messageRouteConfig = GetMessageRoutingConfig(objectContext);
            var messageSubTypes                                 = PatientPortalBaseMessageRoutingService.GetViewPatientPortalMessageSubTypes(objectContext);
            var serviceSiteList                                 = GetServiceSiteList(objectContext);
            var res                                             = new List<PatientPortalMessageSettingsDto>();
            foreach(ListServiceSite serviceSite in serviceSiteList)
            {
                var serviceSiteId                   = serviceSite.ServiceSiteUid;
                // The predicate gets a subtype id and captures the current site id, so each site
                // gets its own filtered subtype list.
                var enabledMessageSubTypeList       = GetMessageSubTypes(messageSubTypes, x => IsMessageSubtypeEnabled(x, serviceSiteId, messageRouteConfig));

                var settings = new PatientPortalMessageSettingsDto()
                {
                    ProviderOrServiceSiteId         = serviceSite.ServiceSiteUid,
                    Name                            = serviceSite.Name,
                    DefaultRoutingItem              = false,
                    RouteType                       = PatientPortalMessageRoutingTypeEnum.ServiceSite,
                    MessageSubTypes                 = enabledMessageSubTypeList
                };
                res.Add(settings);
            }

            //
            //      Setting the default item
            //
            var latestVisit                     = GetLatestVisit(objectContext, patientId);
            // With no sites or no latest visit, every item keeps DefaultRoutingItem false.
            if (res.Any()
                && latestVisit != null)
            {
                // Only the first item whose id equals the visit's site is flagged, so at most one
                // default exists; if that site is inactive or not internal it is not in the list
                // and no default is set.
                var defaultItem                 = res.FirstOrDefault(x => x.ProviderOrServiceSiteId == latestVisit.ServiceSiteUid);
                if (defaultItem != null)
                {
                    defaultItem.DefaultRoutingItem  = true;
                }
            }

            return res;
        }
        private static List<ListServiceSite> GetServiceSiteList(ObjectContext objectContext)
        {
            // Only active, internal sites are fetched, sorted by Name, so the settings list comes
            // back in alphabetical order of site name.
            var fs                              = new FetchSpecification<ListServiceSite>(objectContext)
            {
                Qualifier                       = Qualifier.Format("Inactive = 0 AND InternalSite = 1"),
                SortOrderings                   = new[] { new PropertyComparer("Name") }
            };

            var serviceSiteList                 = fs.GetObjects().ToList();
            return serviceSiteList;
        }

        /// <summary>
        /// Two-level check: an entry for all sites (ServiceSiteUid equal to Guid.Empty) is read
        /// first, then the entry for this site. With no XDoc or no matching entries the subtype
        /// counts as enabled. Example: all-sites Enabled false gives false without looking at the
        /// site entry; all-sites true or absent and site entry false gives false.
        /// </summary>
        private static bool IsMessageSubtypeEnabled(Guid messageSubtypeId,
                                                    Guid serviceSiteId,
                                                    MessageRoutingConfig config)
        {
            var enabled                         = true;
            if (config.XDoc != null)
            {
                var path                        = "//PatientPortalMessageRouting/MessageRoute";
                if (config.IncludesRouteByAttribute)
                {
                    // When the config carries RouteBy attributes, only ServiceSite routes are
                    // considered; otherwise every MessageRoute element qualifies.
                    path += "[@RouteBy='ServiceSite']";
                }

                // Guid.ToString() yields lowercase text, and the comparison ignores case so GUIDs
                // written in uppercase in the XML still match.
                var route                       = config.XDoc.XPathSelectElements(path)
                                                          .FirstOrDefault(x => string.Equals(x.Attribute("MessageSubTypeUid").Value,
                                                                                             messageSubtypeId.ToString(),
                                                                                             StringComparison.CurrentCultureIgnoreCase)
                                                                           && string.Equals(x.Attribute("ServiceSiteUid").Value,
                                                                                            Guid.Empty.ToString(),
                                                                                            StringComparison.CurrentCultureIgnoreCase));

                if (route != null)
                {
                    enabled                     = route.FunnelBool("Enabled");
                }

                // The site-specific entry is consulted only when the all-sites entry did not
                // disable the subtype, so a site entry cannot turn a globally disabled subtype
                // back on.
                if (enabled == true)
                {
                    route                       = config.XDoc.XPathSelectElements(path)
                                                          .FirstOrDefault(x => string.Equals(x.Attribute("MessageSubTypeUid").Value,
                                                                                             messageSubtypeId.ToString(),
                                                                                             StringComparison.CurrentCultureIgnoreCase)
                                                                           && string.Equals(x.Attribute("ServiceSiteUid").Value,
                                                                                            serviceSiteId.ToString(),
                                                                                            StringComparison.CurrentCultureIgnoreCase));

                    if (route != null)
                    {
                        // A site entry overrides an all-sites value of true or a missing all-sites
                        // entry.
                        enabled                     = route.FunnelBool("Enabled");
                    }
                }
            }

            return enabled;

        }

        /// <summary>
        /// Resolves the service site for one message, then picks the config entry by falling back
        /// from site-specific, to all-sites, to the default message subtype. Users and groups are
        /// loaded only when some entry is found.
        /// </summary>
        public override PatientPortalMessageUsersAndGroupsDto GetRoutingUsersAndGroups(ObjectContext objectContext,
                                                                                       Guid patientId,
                                                                                       Guid messageSubTypeId,
                                                                                       Guid? providerOrServiceSiteId,
                                                                                       Guid? calendarId)
        {
            var messageRouteConfig              = GetMessageRoutingConfig(objectContext);

            // A null id becomes Guid.Empty, which makes GetServiceSiteIdAndName infer the site
            // from the calendar or the patient.
            var serviceSiteOrProviderId         = providerOrServiceSiteId ?? Guid.Empty;
            var usersAndGroups                  = new PatientPortalMessageUsersAndGroupsDto()
            {
                ProviderOrServiceSiteId         = serviceSiteOrProviderId,
                ProviderOrServiceSiteName       = string.Empty,
                RouteType                       = PatientPortalMessageRoutingTypeEnum.ServiceSite,
                UsersAndGroups                  = new List<UsersAndGroupsDto>()
            };

            //
            //      Recover ServiceSiteId and Name
            //
            var serviceSiteInfo                 = GetServiceSiteIdAndName(objectContext, patientId, messageSubTypeId, calendarId, serviceSiteOrProviderId);
            // These values replace the initial ones, so the returned id may differ from the one
            // the caller passed.
            usersAndGroups.ProviderOrServiceSiteId  = serviceSiteInfo.ServiceSiteId;
            usersAndGroups.ProviderOrServiceSiteName = serviceSiteInfo.ServiceSiteName;

            XElement configItem                 = null;
            // A null XDoc gives a null string here, so the lookup is skipped and the result keeps
            // an empty UsersAndGroups list.
            if (!string.IsNullOrEmpty(messageRouteConfig.XDoc?.ToString()))
            {
                var path                        = "//PatientPortalMessageRouting/MessageRoute";
                if (messageRouteConfig.IncludesRouteByAttribute)
                {
                    path += "[@RouteBy='ServiceSite']";
                }

                // The XPath is evaluated against the document, so this returns the root
                // PatientPortalMessageRouting element, and the // path below searches from there.
                var rootNode                    = messageRouteConfig.XDoc.XPathSelectElement("PatientPortalMessageRouting");
                // First choice: an entry for this exact subtype and the resolved service site.
                configItem                      = rootNode.XPathSelectElements(path)
                                                          .FirstOrDefault(x => string.Equals(x.Attribute("MessageSubTypeUid").Value,
                                                                                             messageSubTypeId.ToString(),
                                                                                             StringComparison.CurrentCultureIgnoreCase)
                                                                           && string.Equals(x.Attribute("ServiceSiteUid").Value,
                                                                                            usersAndGroups.ProviderOrServiceSiteId.ToString(),
                                                                                            StringComparison.CurrentCultureIgnoreCase));
                if (configItem == null)
                {
                    //
                    //      Not found in a specific service site, so trying to find default settings for all service sites
                    //
                    configItem                  = rootNode.XPathSelectElements(path)
                                                          .FirstOrDefault(x => string.Equals(x.Attribute("MessageSubTypeUid").Value,
                                                                                             messageSubTypeId.ToString(),
                                                                                             StringComparison.CurrentCultureIgnoreCase)
                                                                           && string.Equals(x.Attribute("ServiceSiteUid").Value,
                                                                                            Guid.Empty.ToString(),
                                                                                            StringComparison.CurrentCultureIgnoreCase));
                    // Last resort: the first entry for the default message subtype, whatever its
                    // ServiceSiteUid.
                    if (configItem == null)
                    {
                        //
                        //      Trying with unique messages
                        //
                        configItem              = rootNode.XPathSelectElements(path)
                                                          .FirstOrDefault(x => string.Equals(x.Attribute("MessageSubTypeUid").Value,
                                                                                             SystemGuid.PatientPortalMessageRoutingDefaultMessageSubTypeUid.ToString(),
                                                                                             StringComparison.CurrentCultureIgnoreCase));
                    }
                }
            }

            if (configItem != null)
            {
                // An entry without a usable MessageRoutingUid falls back to the default routing
                // id.
                var routingId             = configItem.FunnelGuid("MessageRoutingUid");
                if (routingId == Guid.Empty)
                {
                    routingId             = SystemGuid.PatientPortalDefaultMessageRoutingUid;
                }

                // Receives the same dto that is returned, so any users and groups end up in the
                // method's result.
                LoadUsersAndGroups(objectContext, routingId, usersAndGroups);
            }

            return usersAndGroups;

        }
        /// <summary>
        /// Resolution order: use the passed id if it is not empty, otherwise infer it from the
        /// calendar for appointment requests or from the patient for other messages. For refill,
        /// survey and demographics messages, an id that names no service site is treated as a
        /// provider id and replaced by that provider's default site. The name is then read from
        /// whichever id remains.
        /// </summary>
        private static ServiceSiteIdAndNameDto GetServiceSiteIdAndName(ObjectContext objectContext,
                                                                       Guid patientId,
                                                                       Guid messageSubTypeId,
                                                                       Guid? calendarId,
                                                                       Guid serviceSiteOrProviderId)
        {
            var serviceInfo                     = new ServiceSiteIdAndNameDto()
            {
                ServiceSiteId                   = serviceSiteOrProviderId,
                ServiceSiteName                 = string.Empty
            };

            if (serviceInfo.ServiceSiteId == Guid.Empty)
            {
                // Either branch can return Guid.Empty, for example when no calendar id was given
                // or no matching record exists.
                serviceInfo.ServiceSiteId       = messageSubTypeId == SystemGuid.PatientAppointmentRequestSubMessageType
                                                            ?
                                                                // we need to get the service site from calender
                                                                GetServiceSiteIdFromListCalender(objectContext, calendarId ?? Guid.Empty)
                                                            :
                                                                // we need to get the service site from patient
                                                                GetServiceSiteIdFromPatient(objectContext, patientId);
            }

            //
            //  For a request the service site will be changed to the default service site of the provider
            //
            if (messageSubTypeId == SystemGuid.PatientRxRefillRequestSubMessageType
                || messageSubTypeId == SystemGuid.PatientSurveySubMessageType
                || messageSubTypeId == SystemGuid.PatientDemographicsSubMessageType)
            {
                // The name is fetched and stored in the same step. An empty name means the id is
                // not a service site, so the original caller-supplied id is looked up as a
                // provider. The inferred id is not used for this, and an empty caller id makes the
                // result Guid.Empty.
                if (string.IsNullOrEmpty(serviceInfo.ServiceSiteName = GetServiceSiteName(objectContext, serviceInfo.ServiceSiteId)))
                {
                    // providerId == serviceSite id
                    //      this method will search for the default service site in the provider configuration
                    serviceInfo.ServiceSiteId   = GetDefaultServiceSiteFromProvider(objectContext, serviceSiteOrProviderId);
                }

            }

            // Covers the provider fallback above, which leaves the name empty, and the subtypes
            // that never fetched a name.
            if (string.IsNullOrEmpty(serviceInfo.ServiceSiteName))
            {
                // sets the service site name from the service site id.
                serviceInfo.ServiceSiteName     = GetServiceSiteName(objectContext, serviceInfo.ServiceSiteId);
            }

            return serviceInfo;
        }
        private static Guid GetServiceSiteIdFromListCalender(ObjectContext objectContext,
                                                             Guid calendarId)
        {
            // Skips the query when no calendar was given; callers treat Guid.Empty as "no site
            // found".
            if (calendarId == Guid.Empty)
            {
                return Guid.Empty;
            }

            var factory                         = new ListCalendarFactory(objectContext);
            var record                          = factory.FindFirst("CalendarUid = {0}",
                                                                    calendarId);

            if (record == null)
            {
                return Guid.Empty;
            }

            // The calendar's DefaultServiceSiteUid becomes the message's service site for
            // appointment requests.
            return record.DefaultServiceSiteUid;

        }

        private static Guid GetServiceSiteIdFromPatient(ObjectContext objectContext,
                                                        Guid patientId)
        {
            if (patientId == Guid.Empty)
            {
                return Guid.Empty;
            }

            // The patient is looked up by PersonUid, and their ServiceSiteUid is returned as the
            // message's site.
            var factory                         = new PatientFactory(objectContext);
            var record                          = factory.FindFirst("PersonUid = {0}",
                                                                    patientId);

            if (record == null)
            {
                return Guid.Empty;
            }

            return record.ServiceSiteUid;
        }

        private static string GetServiceSiteName(ObjectContext objectContext,
                                                 Guid serviceSiteId)
        {
            // An empty string, whether from an empty id or from a missing record, is how
            // GetServiceSiteIdAndName detects an id that is not a service site.
            if (serviceSiteId == Guid.Empty)
            {
                return string.Empty;
            }

            var factory                         = new ListServiceSiteFactory(objectContext);
            var record                          = factory.FindFirst("ServiceSiteUid = {0}",
                                                                    serviceSiteId);

            if (record != null)
            {
                return record.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// The provider is found by PersonUid; an empty id or a missing provider yields Guid.Empty,
        /// and so no service site.
        /// </summary>
        private static Guid GetDefaultServiceSiteFromProvider(ObjectContext objectContext,
                                                              Guid providerId)
        {
            if (providerId == Guid.Empty)
            {
                return Guid.Empty;
            }

            var factory                         = new ProviderFactory(objectContext);
            var record                          = factory.FindFirst("PersonUid = {0}",
                                                                    providerId);
            if (record == null)
            {
                return Guid.Empty;
            }

            return record.DefaultServiceSiteUid;
        }

        /// <summary>
        /// Private carrier for the resolved id and name, used only between GetServiceSiteIdAndName
        /// and GetRoutingUsersAndGroups.
        /// </summary>
        private class ServiceSiteIdAndNameDto
        {
            public Guid ServiceSiteId       { get; set; }
            public string ServiceSiteName   { get; set; }
        }
    }
}
