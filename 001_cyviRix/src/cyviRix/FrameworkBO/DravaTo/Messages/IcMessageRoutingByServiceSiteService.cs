/*
 * Resolves the service site a message belongs to, picks a MessageRoute from the routing XML for
 * that site and sub type, and turns the route's id into users and groups. The site is stored on
 * the result before route matching because the most specific match reads it from there. Missing or
 * unusable routing XML, or a failed match, falls back to the inherited default routing id instead
 * of raising.
 */
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.Messages;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Messages
{
    /// <summary>
    /// Its InstanceId must equal the enum name RouteByServiceSite, because the factory finds
    /// services by that name.
    /// </summary>
    public class IcMessageRoutingByServiceSiteService : IcMessageRoutingBaseByTypeService, IIcMessageRoutingByTypeService, IServiceInstanceWithInstanceId
    {
        private readonly IInteliChartLogger _logger;
        public IcMessageRoutingByServiceSiteService(IInteliChartLogger logger)
        {
            _logger = logger;
        }

        public string InstanceId
        {
            get { return "RouteByServiceSite"; }
        }

        /// <summary>
        /// The result always carries a routing id, possibly the default, and whatever recipients
        /// that id yields; an empty list is left for the caller to handle.
        /// </summary>
        public IcMessageRecipients GetMessageRecipients(ObjectContext objectContext, IcMessageRoutingRequest messageRoutingRequest, IcMessageRoutingConfig messageRoutingConfig)
        {
            var messageRecipients = new IcMessageRecipients
                                    {
                                        RoutingByType = IcMessageRoutingByTypeEnum.RouteByServiceSite
                                    };

            var serviceSite = GetRouteByIdentifierForServiceSite(objectContext, messageRoutingRequest);
            messageRecipients.ServiceSite = serviceSite;

            var messageRoutingId = FindMessageRoutingIdFromRoutingXml(messageRecipients, messageRoutingRequest.MessageSubTypeId, messageRoutingConfig);
            messageRecipients.MessageRoutingId = messageRoutingId;
            var recipients = GetRecipientsFromMessageRoute(objectContext, messageRoutingId);
            messageRecipients.Recipients = recipients;

            // Guarded so the recipient text is only built when info logging is on.
            if (_logger.Instance().IsInfoEnabled)
            {
                var recipientListText = messageRecipients.ToString();
                _logger.Instance().InfoFormat("Polling: GetMessageRecipients PatientId: {0} Recipients: {1}",
                    messageRoutingRequest.PatientId, recipientListText);
            }

            return messageRecipients;
        }

        /// <summary>
        /// A non-null ServiceSiteId on the request wins; otherwise appointment sub types take the
        /// calendar's default site and others take the patient's site. If that id has no site name,
        /// id and name are both replaced by the provider's default site, even when the request
        /// supplied the id itself. Example: with no ServiceSiteId, a non-appointment sub type and a
        /// patient with no site, the name is empty, so the provider's site is used; with no
        /// provider either, Id ends as Guid.Empty and Name as empty.
        /// </summary>
        private RouteByIdentifier GetRouteByIdentifierForServiceSite(ObjectContext objectContext, IcMessageRoutingRequest messageRoutingRequest)
        {
            var serviceSite = new RouteByIdentifier
                              {
                                  Id = messageRoutingRequest.ServiceSiteId ?? Guid.Empty,
                                  Name = string.Empty
                              };

            if (serviceSite.Id == Guid.Empty)
            {
                // A null CalendarId becomes Guid.Empty, which GetServiceFromListCalender answers
                // with Guid.Empty without querying.
                serviceSite.Id = !IsAppointmentMessage(messageRoutingRequest.MessageSubTypeId)
                                    ? GetServiceSiteIdFromPatient(objectContext, messageRoutingRequest.PatientId)
                                    : GetServiceFromListCalender(objectContext, messageRoutingRequest.CalendarId ?? Guid.Empty);
            }

            if (!string.IsNullOrEmpty(serviceSite.Name))
            {
                return serviceSite;
            }

            serviceSite.Name = GetServiceSiteName(objectContext, serviceSite.Id);
            if (!string.IsNullOrEmpty(serviceSite.Name))
            {
                return serviceSite;
            }

            serviceSite.Id = GetDefaultServiceSiteFromProvider(objectContext, messageRoutingRequest.ProviderId);
            serviceSite.Name = GetServiceSiteName(objectContext, serviceSite.Id);

            return serviceSite;
        }

        /// <summary>
        /// Logs an error and returns DefaultMessageRoutingUid when the document is absent or
        /// renders as empty, or when RootXPath selects nothing; when no route matches it returns
        /// the default without a log.
        /// </summary>
        private Guid FindMessageRoutingIdFromRoutingXml(IcMessageRecipients messageUsersAndGroups, Guid messageSubTypeId, IcMessageRoutingConfig messageRoutingConfig)
        {
            if (string.IsNullOrEmpty(messageRoutingConfig.RoutingXDocument?.ToString()))
            {
                _logger.Instance()
                       .Error(
                           $"{nameof(IcMessageRoutingByServiceSiteService)} Routing XML is missing");
                return DefaultMessageRoutingUid;
            }

            var routingElement = messageRoutingConfig.RoutingXDocument.XPathSelectElement(RootXPath);
            if (routingElement == null)
            {
                _logger.Instance()
                       .Error(
                           $"{nameof(IcMessageRoutingByServiceSiteService)} Routing XML is invalid");
                return DefaultMessageRoutingUid;
            }

            var messageRoute = FindMessageRouteFromXml(messageUsersAndGroups, messageSubTypeId, routingElement);
            if (messageRoute == null)
            {
                return DefaultMessageRoutingUid;
            }

            return ExtractMessageRoutingUidFromRoute(messageRoute, DefaultMessageRoutingUid);
        }

        /// <summary>
        /// Tries three matches, most specific first, and returns the first hit or null: the sub
        /// type with the resolved site, then the sub type with a ServiceSiteUid of Guid.Empty, then
        /// the default sub type for any site. Only MessageRoute elements whose RouteBy is exactly
        /// 'ServiceSite' take part.
        /// </summary>
        private static XElement FindMessageRouteFromXml(IcMessageRecipients messageUsersAndGroups, Guid messageSubTypeId, XElement rootElement)
        {
            // The leading // makes XPath search the whole document that rootElement belongs to,
            // not only its descendants.
            const string routeByServiceSiteOnlyXPath = "//PremiumPatientPortalMessageRouting/MessageRoute[@RouteBy='ServiceSite']";

            // Specific message sub type and matching service site
            var route = MatchRouteUsingMessageSubTypeIdAndServiceSiteId(messageUsersAndGroups, messageSubTypeId, rootElement, routeByServiceSiteOnlyXPath);
            if (route != null)
            {
                return route;
            }

            // Specific message sub type and no service site
            route = MatchRouteUsingMessageSubTypeIdAndEmptyServiceSiteId(messageSubTypeId, rootElement, routeByServiceSiteOnlyXPath);
            if (route != null)
            {
                return route;
            }

            // Default route ALL message sub type
            route = MatchDefaultRouteByDefaultMessageSubType(rootElement, routeByServiceSiteOnlyXPath);

            return route;
        }

        private static XElement MatchRouteUsingMessageSubTypeIdAndServiceSiteId(IcMessageRecipients messageUsersAndGroups, Guid messageSubTypeId,
            XElement rootElement, string xpath)
        {
            // Guid.ToString gives the hyphenated form without braces, so attributes must use that
            // form; letter case is ignored. The first matching element in document order wins.
            var route = rootElement.XPathSelectElements(xpath)
                .FirstOrDefault(x =>
                    string.Equals(x.Attribute("MessageSubTypeUid")?.Value, messageSubTypeId.ToString(),
                        StringComparison.CurrentCultureIgnoreCase) &&
                    string.Equals(x.Attribute("ServiceSiteUid")?.Value, messageUsersAndGroups.ServiceSite.Id.ToString(),
                        StringComparison.CurrentCultureIgnoreCase));

            return route;
        }

        /// <summary>
        /// Matches routes written for the sub type across all sites. When the resolved site is
        /// Guid.Empty, the previous tier has already returned the same element.
        /// </summary>
        private static XElement MatchRouteUsingMessageSubTypeIdAndEmptyServiceSiteId(Guid messageSubTypeId, XElement rootElement, string xpath)
        {
            var route = rootElement.XPathSelectElements(xpath)
                .FirstOrDefault(x =>
                    string.Equals(x.Attribute("MessageSubTypeUid")?.Value, messageSubTypeId.ToString(),
                        StringComparison.CurrentCultureIgnoreCase) &&
                    string.Equals(x.Attribute("ServiceSiteUid")?.Value, Guid.Empty.ToString(), StringComparison.CurrentCultureIgnoreCase));

            return route;
        }

        /// <summary>
        /// ServiceSiteUid is not checked here, so the first route carrying the default sub type is
        /// taken, whatever its site.
        /// </summary>
        private static XElement MatchDefaultRouteByDefaultMessageSubType(XElement rootElement, string xpath)
        {
            var route = rootElement.XPathSelectElements(xpath)
                .FirstOrDefault(x =>
                    string.Equals(x.Attribute("MessageSubTypeUid")?.Value, DefaultMessageRoutingMessageSubTypeUid.ToString(),
                        StringComparison.CurrentCultureIgnoreCase));

            return route;
        }

        /// <summary>
        /// Returns Guid.Empty for an empty id or when no Patient has that PersonUid; the caller
        /// then treats the site as unknown.
        /// </summary>
        private static Guid GetServiceSiteIdFromPatient(ObjectContext objectContext, Guid patientId)
        {
            if (patientId == Guid.Empty)
            {
                return Guid.Empty;
            }

            var patientFactory = new PatientFactory(objectContext);
            var patient = patientFactory.FindFirst("PersonUid = {0}", patientId);

            return patient == null ? Guid.Empty : patient.ServiceSiteUid;
        }

        /// <summary>
        /// An empty id returns an empty name without a query. An empty result also covers a site id
        /// that has no ListServiceSite record.
        /// </summary>
        private static string GetServiceSiteName(ObjectContext objectContext, Guid serviceSiteId)
        {
            if (serviceSiteId == Guid.Empty)
            {
                return string.Empty;
            }

            var serviceSiteFactory = new ListServiceSiteFactory(objectContext);
            var serviceSite = serviceSiteFactory.FindFirst("ServiceSiteUid = {0}", serviceSiteId);

            return serviceSite != null ? serviceSite.Name : string.Empty;
        }

        /// <summary>
        /// Reads the calendar's DefaultServiceSiteUid; an empty id or an unknown calendar gives
        /// Guid.Empty.
        /// </summary>
        private static Guid GetServiceFromListCalender(ObjectContext objectContext, Guid calendarId)
        {
            if (calendarId == Guid.Empty)
            {
                return Guid.Empty;
            }

            var listCalendarFactory = new ListCalendarFactory(objectContext);
            var listCalendar = listCalendarFactory.FindFirst("CalendarUid = {0}", calendarId);

            return listCalendar == null ? Guid.Empty : listCalendar.DefaultServiceSiteUid;
        }

        /// <summary>
        /// Null and Guid.Empty both count as no provider. Otherwise the Provider record keyed by
        /// PersonUid supplies DefaultServiceSiteUid, or Guid.Empty if there is no such record.
        /// </summary>
        private static Guid GetDefaultServiceSiteFromProvider(ObjectContext objectContext, Guid? providerId)
        {
            if (providerId == null || providerId == Guid.Empty)
            {
                return Guid.Empty;
            }

            var providerFactory = new ProviderFactory(objectContext);
            var provider = providerFactory.FindFirst("PersonUid = {0}", providerId);

            return provider == null ? Guid.Empty : provider.DefaultServiceSiteUid;
        }
    }
}
