/*
 * Resolves who should receive a portal message when routing is by provider. GetMessageRecipients
 * first settles the provider, from the request or else from the patient record. It then searches
 * the configured routing XML for a provider-type MessageRoute matching the message subtype and
 * that provider. Finally it expands the chosen routing record into users and groups through the
 * base class. Every failure to find configuration or a matching route ends at the default routing
 * id, so a result is still produced.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Messages;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace cyviRix.FrameworkBO.InteliChart.Messages {
	public class IcMessageRoutingByProviderService : IcMessageRoutingBaseByTypeService, IIcMessageRoutingByTypeService, IServiceInstanceWithInstanceId
	{
		private readonly IInteliChartLogger _logger;

		public IcMessageRoutingByProviderService(IInteliChartLogger logger) {
			_logger = logger;
		}

		public string InstanceId => "RouteByProvider";

		/// <summary>
		/// The provider must be stored on the model before the XML search, because the most
		/// specific match compares each route's ProviderUid with model.Provider.Id.
		/// </summary>
		public IcMessageRecipients GetMessageRecipients(ObjectContext objectContext, IcMessageRoutingRequest messageRoutingRequest, IcMessageRoutingConfig messageRoutingConfig)
		{
			var model = new IcMessageRecipients {RoutingByType = IcMessageRoutingByTypeEnum.RouteByProvider};
			var provider = GetRouteByIdentifierForProvider(objectContext, messageRoutingRequest);

			model.Provider = provider;
			var messageRoutingId = FindMessageRoutingIdFromRoutingXml(model, messageRoutingRequest.MessageSubTypeId, messageRoutingConfig);
			model.MessageRoutingId = messageRoutingId;
			model.Recipients = GetRecipientsFromMessageRoute(objectContext, messageRoutingId);
			// The check keeps model.ToString() from running when info logging is off.
			if (_logger.Instance().IsInfoEnabled)
			{
				var recipientValue = model.ToString();
				_logger.Instance().InfoFormat("Polling: GetMessageRecipients PatientId: {0} Recipients: {1}", messageRoutingRequest.PatientId, recipientValue);
			}
			return model;
		}

		/// <summary>
		/// An explicit ProviderId in the request wins; otherwise the patient's assigned provider is
		/// used. When neither exists the id is Guid.Empty and the name stays empty.
		/// </summary>
		private RouteByIdentifier GetRouteByIdentifierForProvider(ObjectContext objectContext, IcMessageRoutingRequest messageRoutingRequest)
		{
			var provider = new RouteByIdentifier
			{
				Id = messageRoutingRequest.ProviderId ?? Guid.Empty,
				Name = string.Empty
			};

			if (provider.Id == Guid.Empty)
			{
				provider.Id = !IsAppointmentMessage(messageRoutingRequest.MessageSubTypeId)
					? GetProviderIdFromPatient(objectContext, messageRoutingRequest.PatientId)
					: GetProviderIdFromListCalender(objectContext, messageRoutingRequest.CalendarId ?? Guid.Empty);
			}

			provider.Name = GetProviderName(objectContext, provider.Id);
			return provider;
		}

		/// <summary>
		/// Returns the default routing id when the XML is absent or serializes to an empty string,
		/// when it lacks the PremiumPatientPortalMessageRouting root, when no route matches, or
		/// when the matched route carries no routing id. Only the first two cases are logged as
		/// errors.
		/// </summary>
		private Guid FindMessageRoutingIdFromRoutingXml(IcMessageRecipients messageUsersAndGroups, Guid messageSubTypeId, IcMessageRoutingConfig messageRoutingConfig)
		{
			if (string.IsNullOrEmpty(messageRoutingConfig.RoutingXDocument?.ToString()))
			{
				_logger.Instance().Error("MessageRoutingByProviderService Routing XML is missing");
				return DefaultMessageRoutingUid;
			}

			var rootElement = messageRoutingConfig.RoutingXDocument.XPathSelectElement(RootXPath);
			if (rootElement == null)
			{
				_logger.Instance().Error("MessageRoutingByProviderService Routing XML is invalid");
				return DefaultMessageRoutingUid;
			}

			var messageRoute = FindMessageRouteFromXml(messageUsersAndGroups, messageSubTypeId, rootElement);
			if (messageRoute == null)
			{
				return DefaultMessageRoutingUid;
			}
			return ExtractMessageRoutingUidFromRoute(messageRoute, DefaultMessageRoutingUid);
		}

		/// <summary>
		/// Tries three tiers in order and stops at the first hit: subtype plus this provider, then
		/// subtype with a provider-less route, then the route for the default subtype with any
		/// provider. For a request with subtype S and provider P, a route S/P beats S/empty, which
		/// beats the default-subtype route. Only RouteBy='Provider' routes are considered.
		/// </summary>
		private static XElement FindMessageRouteFromXml(IcMessageRecipients messageUsersAndGroups, Guid messageSubTypeId, XElement rootElement)
		{
			var xpathRouteByProvider = $"{RootXPath}/MessageRoute[@RouteBy='Provider']";

			var message = MatchRouteUsingMessageSubTypeIdAndProviderId(messageUsersAndGroups, messageSubTypeId, rootElement, xpathRouteByProvider);
			if (message != null)
			{
				return message;
			}
			message = MatchRouteUsingMessageSubTypeIdAndEmptyProviderId(messageSubTypeId, rootElement, xpathRouteByProvider);

			if (message != null)
			{
				return message;
			}
			message = MatchDefaultRouteByDefaultMessageSubType(rootElement, xpathRouteByProvider);

			return message;
		}
		/// <summary>
		/// Guid.ToString() produces the lowercase hyphenated form, so the case-insensitive
		/// comparison lets uppercase GUIDs in the XML match. Other textual forms, such as braces,
		/// do not match, and a missing attribute never matches.
		/// </summary>
		private static XElement MatchRouteUsingMessageSubTypeIdAndProviderId(IcMessageRecipients messageUsersAndGroups, Guid messageSubTypeId, XElement rootElement, string xpath)
		{
			var message = rootElement.XPathSelectElements(xpath)
				.FirstOrDefault(x => string.Equals(
										x.Attribute("MessageSubTypeUid")?.Value, messageSubTypeId.ToString(), StringComparison.CurrentCultureIgnoreCase)
									&& string.Equals(
										x.Attribute("ProviderUid")?.Value, messageUsersAndGroups.Provider.Id.ToString(), StringComparison.CurrentCultureIgnoreCase)
									);

			return message;
		}
		private static XElement MatchRouteUsingMessageSubTypeIdAndEmptyProviderId(Guid messageSubTypeId, XElement rootElement, string xpath)
		{
			var message = rootElement.XPathSelectElements(xpath)
				.FirstOrDefault(x => string.Equals(
										x.Attribute("MessageSubTypeUid")?.Value, messageSubTypeId.ToString(), StringComparison.CurrentCultureIgnoreCase)
									&& string.Equals(
										x.Attribute("ProviderUid")?.Value, Guid.Empty.ToString(), StringComparison.CurrentCultureIgnoreCase)
									);

			return message;
		}

		/// <summary>
		/// ProviderUid is ignored here; the first default-subtype route in document order is
		/// returned.
		/// </summary>
		private static XElement MatchDefaultRouteByDefaultMessageSubType(XElement rootElement, string xpath)
		{
			var message = rootElement.XPathSelectElements(xpath)
				.FirstOrDefault(x => string.Equals(
										x.Attribute("MessageSubTypeUid")?.Value, DefaultMessageRoutingMessageSubTypeUid.ToString(),
										StringComparison.CurrentCultureIgnoreCase));

			return message;
		}

		/// <summary>
		/// Matches the patient by PersonUid; an empty id or an unknown patient gives Guid.Empty.
		/// </summary>
		private static Guid GetProviderIdFromPatient(ObjectContext objectContext, Guid patientId)
		{
			if (patientId == Guid.Empty)
			{
				return Guid.Empty;
			}

			var patientFactory = new PatientFactory(objectContext);
			var patient = patientFactory.FindFirst("PersonUid = {0}", patientId);
			return patient?.ProviderUid ?? Guid.Empty;
		}

		private static string GetProviderName(ObjectContext objectContext, Guid providerId)
		{
			if (providerId == Guid.Empty)
			{
				return string.Empty;
			}

			var providerFactory = new ViewProviderFactory(objectContext);
			var provider = providerFactory.FindFirst("PersonUid = {0}", providerId);
			return provider?.FullName ?? string.Empty;
		}

		private static Guid GetProviderIdFromListCalender(ObjectContext objectContext, Guid calendarId)
		{
			if (calendarId == Guid.Empty)
			{
				return Guid.Empty;
			}

			var calendarFactory = new ListCalendarFactory(objectContext);
			var calendar = calendarFactory.FindFirst("CalendarUid = {0}", calendarId);
			return calendar?.DefaultProviderUid ?? Guid.Empty;
		}
	}
}
