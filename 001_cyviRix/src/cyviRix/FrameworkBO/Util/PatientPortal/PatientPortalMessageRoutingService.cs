/*
 * Picks one of three routing strategies (practice, provider or service site) for patient portal
 * messages and passes settings and routing lookups on to it. The routing type comes from an active
 * product parameter and from the routing map XML kept in the first practice settings record. That
 * map is created and saved when it is empty, and cleared and saved when its root element is not
 * PatientPortalMessageRouting, so a plain lookup can write to the object context. The practice
 * strategy reads user-group assignments from the practice settings' patient-message XML and falls
 * back to a default group when nothing matches.
 */
using AppService.Core.Models.PatientPortal;
using AppService.Frameworks.Core.Extensions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace cyviRix.FrameworkBO.Util.PatientPortal
{
    /// <summary>
    /// Patient portal message routing service
    /// </summary>
    public class PatientPortalMessageRoutingService : IPatientPortalMessageRoutingService
	{
        /// <summary>
        /// The three strategies are created once per instance and reused; GetMessageRoutingType
        /// chooses among them again on every call.
        /// </summary>
        private readonly PatientPortalPracticeMessageRoutingService _practiceService;
        private readonly PatientPortalProviderMessageRoutingService _providerService;
        private readonly PatientPortalServiceSiteMessageRoutingService _serviceSiteService;

        public PatientPortalMessageRoutingService()
        {
            _practiceService = new PatientPortalPracticeMessageRoutingService();
            _providerService = new PatientPortalProviderMessageRoutingService();
            _serviceSiteService = new PatientPortalServiceSiteMessageRoutingService();
        }

        /// <summary>
        /// Get the patient portal messaging configuration
        /// </summary>
        public List<PatientPortalMessageSettingsDto> GetPatientPortalMessageSettings(ObjectContext objectContext, Guid patientId)
        {
            // The routing type is worked out again for every call, which may save practice
            // settings as a side effect.
            var routingService = GetMessageRoutingService(objectContext);
            var messageSettings = routingService.GetMessagesSettings(objectContext, patientId);
            return messageSettings;
        }

        /// <summary>
        /// Get the patient portal routing group 
        /// </summary>
        public UsersAndGroupsDto GetPatientPortalRoutingGroup(ObjectContext objectContext, Guid messageTypeId, Guid messageSubTypeId, Guid providerId)
        {
            // This always uses the practice strategy, whatever routing type is configured.
            return _practiceService.GetRoutingGroup(objectContext, messageTypeId, messageSubTypeId, providerId);
        }     

        public PatientPortalMessageUsersAndGroupsDto GetPatientPortalMessageRoutingUsersAndGroups(ObjectContext objectContext, Guid patientId, Guid messageSubTypeId, Guid? providerOrServiceSiteId, Guid? calendarId)
        {
            var routingService = GetMessageRoutingService(objectContext);
            var messageRouting = routingService.GetRoutingUsersAndGroups(objectContext, patientId, messageSubTypeId, providerOrServiceSiteId, calendarId);
            // When the chosen strategy finds no recipients, a single registration user group entry
            // is put in place so the result is not left empty.
            if (messageRouting.UsersAndGroups.Count == 0) //set the default to front desk if empty
            {
                messageRouting.UsersAndGroups = new List<UsersAndGroupsDto>() { new UsersAndGroupsDto() { IsUser = false, UserId = SystemGuid.USERGROUP_REGISTRATION } };
            }

            return messageRouting;
        }

        /// <summary>
        /// Any routing type other than Practice or Provider, including ServiceSite, falls to the
        /// service site strategy.
        /// </summary>
        private PatientPortalBaseMessageRoutingService GetMessageRoutingService(ObjectContext objectContext)
        {
            switch (GetMessageRoutingType(objectContext))
            {
                case PatientPortalMessageRoutingTypeEnum.Practice: return _practiceService;
                case PatientPortalMessageRoutingTypeEnum.Provider: return _providerService;
                default: return _serviceSiteService;
            }
        }

        public PatientPortalMessageRoutingTypeEnum GetMessageRoutingType(ObjectContext objectContext)
        {
            // Only an active product parameter counts; a missing, inactive or false parameter
            // gives Practice routing before any XML is read.
            var productParameter = new ListProductParameterFactory(objectContext).FindFirst("ProductParameterUid={0} AND Inactive = {1}", new object[] { SystemGuid.ProductParameter_PatientPortalRouteMessagesByServiceSite, false });
            //Default it is set to user group (all messages go to the same spot)
            if (productParameter == null || !productParameter.BoolValue)
                return PatientPortalMessageRoutingTypeEnum.Practice;

            //Get or create the message routing config
            var practiceSettings = new PracticeSettingsFactory(objectContext).FindAllObjects().First();
            // First() throws when no practice settings record exists.
            string routingMapXml = practiceSettings.PatientPortalMessageRouting;
            if (string.IsNullOrEmpty(routingMapXml))
            {
                // The default map is built from the practice-level RoutePatientMessages and saved
                // at once, so the first call after setup writes to the database.
                using (var routingMap = new global::FrameworkBO.Util.PatientMessaging.MessageRoutingMap())
                {
                    routingMapXml = routingMap.GetDefaultRoutingMapXml(objectContext, practiceSettings.RoutePatientMessages);
                    practiceSettings.PatientPortalMessageRouting = routingMapXml;
                    objectContext.SaveChanges();
                }
            }

            //The xml routing map should have been populated in the code above
            if (string.IsNullOrEmpty(routingMapXml))
            {
                // Reached only if the default map builder returned nothing.
                return PatientPortalMessageRoutingTypeEnum.ServiceSite;
            }

            // Parse throws on malformed XML. Selecting "PatientPortalMessageRouting" from the
            // document matches only when it is the root element.
            var xDocument = XDocument.Parse(routingMapXml);
            var xMessageRouting = xDocument.XPathSelectElement("PatientPortalMessageRouting");
            if (xMessageRouting == null)
            {
                /// no routing found, which means routing mapping exists but not using the new xml structure 
                /// set so route becomes blank
                /// this could happen for customers upgrading from practice settings levels to provider level (new feature)
                practiceSettings.PatientPortalMessageRouting = string.Empty;
                // After clearing, the next call finds an empty map and regenerates the default at
                // the earlier step.
                objectContext.SaveChanges();

                return PatientPortalMessageRoutingTypeEnum.ServiceSite;
            }

            //Determine if provider or service site level routing
            //First look for RouteBy attribute
            var attribRouteBy = xMessageRouting.Attribute("RouteBy");
            if (attribRouteBy != null)
            {
                // The comparison ignores case, so RouteBy="Provider" gives Provider; any other
                // value, including an empty one, gives ServiceSite.
                var routeBy = attribRouteBy.Value?.ToLower();
                if (routeBy == "provider")
                {
                    return PatientPortalMessageRoutingTypeEnum.Provider;
                }

                return PatientPortalMessageRoutingTypeEnum.ServiceSite;
            }

            //RouteBy attribute not found, look if default msg sub type without a ServiceSiteUid
            //Determine RouteBy by means of looking at the default message config
            var xPath = "//PatientPortalMessageRouting/MessageRoute";
            // The path starts with "//", so it searches the whole document and not just below the
            // selected element. The subtype GUID is matched ignoring case, so an upper-case
            // MessageSubTypeUid in the XML still matches the lower-case Guid.ToString() form.
            var xDefaultMessageRoute = xMessageRouting.XPathSelectElements(xPath)
                .FirstOrDefault(x => string.Equals(
                        x.Attribute("MessageSubTypeUid")?.Value,
                        SystemGuid.PatientPortalMessageRoutingDefaultMessageSubTypeUid.ToString(),
                        StringComparison.CurrentCultureIgnoreCase));
            if (xDefaultMessageRoute == null)
            {
                return PatientPortalMessageRoutingTypeEnum.ServiceSite;
            }

            // The variable holds the ProviderUid attribute of the default route; a non-empty value
            // means routing by provider.
            var serviceSiteUid = xDefaultMessageRoute.FunnelGuid("ProviderUid");
            if (serviceSiteUid != Guid.Empty)
            {
                return PatientPortalMessageRoutingTypeEnum.Provider;
            }
            else
            {
                return PatientPortalMessageRoutingTypeEnum.ServiceSite;
            }
        }
    }

    /// <summary>
    /// Practice patient portal message routing service
    /// </summary>
    internal class PatientPortalPracticeMessageRoutingService : PatientPortalBaseMessageRoutingService
    {
        /// <summary>
        /// Looks for a group in this order: the provider's own assignments, then the practice
        /// settings, then the Everyone group. It then fills in the group name, so the returned
        /// value always has a name.
        /// </summary>
        public UsersAndGroupsDto GetRoutingGroup(ObjectContext objectContext, Guid messageTypeId, Guid messageSubTypeId, Guid providerId)
        {
            UsersAndGroupsDto messageRouting = null;

            // An empty providerId skips the provider step. If no provider matches, the null
            // RoutePatientMessages makes the helper return null, and the practice step follows.
            if (providerId != Guid.Empty)
            {
                var providerFactory = new ProviderFactory(objectContext);
                var providers = providerFactory.Find("PersonUid={0}", new object[] { providerId });
                var provider = providers.FirstOrDefault();
                messageRouting = GetGroupFromPatientMessagesToUserGroup(provider?.RoutePatientMessages, messageTypeId, messageSubTypeId);
            }

            if (messageRouting == null) //Let's look for routing group in the practice settings
            {
                var factory = new PracticeSettingsFactory(objectContext);
                var practiceSettingsList = factory.FindAllObjects();
                // Only the first practice settings record is used; indexing throws if the list is
                // empty.
                var firstPracticeSettings = practiceSettingsList[0];
                messageRouting = GetGroupFromPatientMessagesToUserGroup(firstPracticeSettings?.RoutePatientMessages, messageTypeId, messageSubTypeId);
            }

            if (messageRouting == null) //No routing group found, then assume go to ALL STAFF
            {
                messageRouting = new UsersAndGroupsDto()
                {
                    IsUser = false,
                    UserId = SystemGuid.Everyone
                };
            }

            //Now set the routing group name
            LoadRoutingGroupName(objectContext, messageRouting);
            return messageRouting;
        }

        /// <summary>
        /// Returns the first entry whose type and subtype both match and whose group is not empty.
        /// Entries with an empty group are skipped, so a later matching entry can still be chosen.
        /// </summary>
        private UsersAndGroupsDto GetGroupFromPatientMessagesToUserGroup(PatientMessagesToUserGroup routePatientMessages
            , Guid messageTypeId
            , Guid messageSubTypeId)
        {
            if (routePatientMessages != null && routePatientMessages.PatientMessages.Count > 0)
            {
                foreach (var msg in routePatientMessages.PatientMessages)
                {
                    if (msg.MessageTypeUid == messageTypeId
                        && msg.MessageSubTypeUid == messageSubTypeId
                        && msg.UserGroupUid != Guid.Empty)
                    {
                        return new UsersAndGroupsDto()
                        {
                            IsUser = false,
                            UserId = msg.UserGroupUid
                        };
                    }
                }
            }

            return null;
        }

        private void LoadRoutingGroupName(ObjectContext objectContext, UsersAndGroupsDto routingGroup)
		{
            //Load the user group name
            objectContext.UnMarkAsLoaded(typeof(ListUserGroup));
            var listUserGroupFactory = new ListUserGroupFactory(objectContext);
            // The routing group's UserId is used as the user group key, which covers both a
            // configured group and the Everyone fallback.
            var listUserGroupUser = listUserGroupFactory.FindFirst("UserGroupUid={0}", new object[] { routingGroup.UserId });
            // A group that cannot be found still gets a readable placeholder name instead of null.
            routingGroup.Name = listUserGroupUser != null ? listUserGroupUser.Name : "Unknown user group name";
            objectContext.MarkAsLoaded(typeof(ListUserGroup));
        }

        public override List<PatientPortalMessageSettingsDto> GetMessagesSettings(ObjectContext objectContext, Guid patientId)
        {
            var practiceSettings = GetPracticeSettings(objectContext);
            var messageConfig = GetPracticeMessageConfiguration(practiceSettings);
            var messageSubTypes = GetViewPatientPortalMessageSubTypes(objectContext);
            // A subtype with no entry in the practice configuration counts as enabled. A
            // configured subtype is enabled only when its name carried the portal marker.
            var subTypes = GetMessageSubTypes(messageSubTypes, (messageSubtypeId) => {
                var messageSubTypeRouting = messageConfig.FirstOrDefault(x => x.MessageSubTypeId == messageSubtypeId);
                return (messageSubTypeRouting == null || messageSubTypeRouting.Enabled);
            });

            // Practice routing always produces exactly one settings entry, keyed by the practice
            // settings id.
            var practiceResult = new PatientPortalMessageSettingsDto()
            {
                ProviderOrServiceSiteId = practiceSettings.PracticeSettingsUid,
                Name = practiceSettings.Name,
                DefaultRoutingItem = false,
                RouteType = PatientPortalMessageRoutingTypeEnum.Practice,
                MessageSubTypes = subTypes
            };

            var result = new List<PatientPortalMessageSettingsDto>() { practiceResult };
            return result;
        }

        public override PatientPortalMessageUsersAndGroupsDto GetRoutingUsersAndGroups(ObjectContext objectContext, Guid patientId, Guid messageSubTypeId, Guid? providerOrServiceSiteId, Guid? calendarId)
        {
            // Starts with the Everyone group as the recipient. The id and name are then
            // overwritten with the practice's own values, so the passed providerOrServiceSiteId
            // does not survive.
            var messageRouting = new PatientPortalMessageUsersAndGroupsDto() 
            {
                ProviderOrServiceSiteId = providerOrServiceSiteId ?? Guid.Empty,
                ProviderOrServiceSiteName = string.Empty,
                RouteType = PatientPortalMessageRoutingTypeEnum.Practice,
                UsersAndGroups = new List<UsersAndGroupsDto> { new UsersAndGroupsDto() { IsUser = false, UserId = SystemGuid.Everyone } }
            };

            var factory = new PracticeSettingsFactory(objectContext);
            var practiceSettings = factory.FindAllObjects().First();
            messageRouting.ProviderOrServiceSiteId = practiceSettings.PracticeSettingsUid;
            messageRouting.ProviderOrServiceSiteName = practiceSettings.Name;

            var messageConfig = GetPracticeMessageConfiguration(practiceSettings);
            // Matches on subtype alone, without looking at Enabled. Because the configuration is
            // sorted by cleaned name, a duplicated subtype resolves to the entry whose name sorts
            // first.
            var usersAndGroupsData = messageConfig.FirstOrDefault(x => x.MessageSubTypeId == messageSubTypeId);
            if (usersAndGroupsData != null)
            {
                messageRouting.UsersAndGroups = new List<UsersAndGroupsDto>()
                {
                    new UsersAndGroupsDto()
                    {
                        IsUser = false,
                        UserId = usersAndGroupsData.MessageRoutingId,
                    }
                };
            }

            return messageRouting;
        }

        /// <summary>
        /// Converts each PatientMessage element of the practice routing XML into a configuration
        /// entry. The "[[Allow_From_Portal=TRUE]]" marker is removed from the name, and its
        /// presence at the end sets Enabled. For example, "Refill
        /// Request[[Allow_From_Portal=TRUE]]" gives the name "Refill Request" with Enabled true,
        /// while "Billing" stays "Billing" with Enabled false.
        /// </summary>
        private static List<PatientPortalMessageConfigurationDto> GetPracticeMessageConfiguration(PracticeSettings practiceSettings)
        {
            var messageRouting = practiceSettings.RoutePatientMessages?.ToString();
            // No routing XML gives an empty list, which makes every subtype count as enabled and
            // leaves GetRoutingUsersAndGroups with its Everyone default.
            if (string.IsNullOrEmpty(messageRouting))
            {
                return new List<PatientPortalMessageConfigurationDto>();
            }

            // Every PatientMessage needs MessageSubTypeUid, MessageSubTypeName and UserGroupUid
            // attributes. A missing attribute throws NullReferenceException, and a malformed GUID
            // throws FormatException, so one bad element fails the whole call.
            var routeConfigXml = XDocument.Parse(messageRouting);
            var messageConfig = routeConfigXml.Descendants("PatientMessage")
                .Select(e => new PatientPortalMessageConfigurationDto()
                {
                    MessageSubTypeId = new Guid(e.Attribute("MessageSubTypeUid").Value),
                    MessageSubTypeName = e.Attribute("MessageSubTypeName").Value.Replace("[[Allow_From_Portal=TRUE]]", ""),
                    ServiceSiteId = Guid.Empty,
                    ServiceSiteName = string.Empty,
                    ProviderId = Guid.Empty,
                    ProviderName = string.Empty,
                    MessageRoutingId = new Guid(e.Attribute("UserGroupUid").Value),
                    MessageRoutingName = string.Empty,
                    SystemMessage = false,
                    Enabled = e.Attribute("MessageSubTypeName").Value.EndsWith("[[Allow_From_Portal=TRUE]]")
                })
                .OrderBy(e => e.MessageSubTypeName)
                .ToList();

            return messageConfig;
        }
    }
}
