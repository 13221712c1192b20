/*
 * Shared helpers for portal message-routing services: turning a stored message routing record into
 * a flat recipient list, and reading a routing id from a MessageRoute XML element with a fallback
 * to the default routing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Messages;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Xml.Linq;
using System.Xml.XPath;
using AppService.Frameworks.Core.Extensions;

namespace cyviRix.FrameworkBO.InteliChart.Messages {
	public abstract class IcMessageRoutingBaseByTypeService {
		protected const string MessageRouteXPath = "//PremiumPatientPortalMessageRouting/MessageRoute";
		protected const string RootXPath = "//PremiumPatientPortalMessageRouting";
		protected static readonly Guid DefaultMessageRoutingUid = SystemGuid.PremiumPatientPortalDefaultMessageRoutingUid;
		protected static readonly Guid DefaultMessageRoutingMessageSubTypeUid = SystemGuid.PremiumPatientPortalMessageRoutingDefaultMessageSubTypeUid;

		/// <summary>
		/// Looks up the routing record by id and returns its users followed by its groups, each
		/// flagged by IsUser. Items with an empty Uid are dropped, and an unknown id yields an
		/// empty list rather than null.
		/// </summary>
		protected List<RouteByUsersAndGroupsDto> GetRecipientsFromMessageRoute(ObjectContext objectContext, Guid messageRoutingId)
		{
			var messageRouting = new ListMessageRoutingFactory(objectContext).FindObject(messageRoutingId);

			if (messageRouting == null)
			{
				return new List<RouteByUsersAndGroupsDto>();
			}

			var users = messageRouting
				.RoutingUserXML
				.Items
				.Cast<UidList.item>()
				.Where(x => x.Uid != Guid.Empty)
				.Select(x => new RouteByUsersAndGroupsDto
				{
					IsUser = true,
					Id = x.Uid,
					Name = x.Name
				});

			var groups = messageRouting
				.RoutingUserGroupXML
				.Items
				.Cast<UidList.item>()
				.Where(x => x.Uid != Guid.Empty)
				.Select(x => new RouteByUsersAndGroupsDto
				{
					IsUser = false,
					Id = x.Uid,
					Name = x.Name
				});

			return users.Union(groups).ToList();
		}

		/// <summary>
		/// A route without a usable MessageRoutingUid (FunnelGuid gives Guid.Empty) falls back to
		/// the supplied default.
		/// </summary>
		protected static Guid ExtractMessageRoutingUidFromRoute(XElement messageRouteElement, Guid defaultMessageRoutingUid)
		{
			var messageRoutingUid = messageRouteElement.FunnelGuid("MessageRoutingUid");
			return messageRoutingUid == Guid.Empty ? defaultMessageRoutingUid : messageRoutingUid;
		}

		protected bool IsAppointmentMessage(Guid messageSubTypeId)
		{
			return false;
		}
	}
}
