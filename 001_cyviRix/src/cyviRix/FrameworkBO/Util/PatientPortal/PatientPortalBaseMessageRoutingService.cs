using AppService.Core.Models.PatientPortal;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace cyviRix.FrameworkBO.Util.PatientPortal
{
    /// <summary>
    /// What the practice, provider and service-site routing services share: the practice's portal
    /// routing map, the portal message subtypes, the patient's latest visit and the users and groups
    /// of a message routing.
    /// </summary>
    internal abstract class PatientPortalBaseMessageRoutingService
    {
        public abstract List<PatientPortalMessageSettingsDto> GetMessagesSettings(ObjectContext objectContext, Guid patientId);

        public abstract PatientPortalMessageUsersAndGroupsDto GetRoutingUsersAndGroups(ObjectContext objectContext, Guid patientId, Guid messageSubTypeId, Guid? providerOrServiceSiteId, Guid? calendarId);

        protected static PracticeSettings GetPracticeSettings(ObjectContext objectContext)
        {
            return new PracticeSettingsFactory(objectContext).FindAllObjects().First();
        }

        /// <summary>The practice's routing map; XDoc stays null when the practice has none.</summary>
        protected static MessageRoutingConfig GetMessageRoutingConfig(ObjectContext objectContext)
        {
            var config = new MessageRoutingConfig();
            string xml = GetPracticeSettings(objectContext).PatientPortalMessageRouting;
            if (!string.IsNullOrEmpty(xml))
            {
                config.XDoc = XDocument.Parse(xml);
                config.IncludesRouteByAttribute = config.XDoc.Descendants("MessageRoute").Any(x => x.Attribute("RouteBy") != null);
            }

            return config;
        }

        public static List<ViewPatientPortalMessageSubTypes> GetViewPatientPortalMessageSubTypes(ObjectContext objectContext)
        {
            return new ViewPatientPortalMessageSubTypesFactory(objectContext).FindAllObjects().OrderBy(x => x.Name).ToList();
        }

        /// <summary>The subtypes that <paramref name="isEnabled"/> lets through, as DTOs.</summary>
        protected static List<PatientPortalMessageSubTypeDto> GetMessageSubTypes(List<ViewPatientPortalMessageSubTypes> messageSubTypes, Func<Guid, bool> isEnabled)
        {
            return messageSubTypes.Where(x => isEnabled(x.MessageSubTypeUid))
                .Select(x => new PatientPortalMessageSubTypeDto { Id = x.MessageSubTypeUid, Name = x.Name })
                .ToList();
        }

        /// <summary>The provider and service site of the patient's newest visit, or null when there is none.</summary>
        protected static LatestVisit GetLatestVisit(ObjectContext objectContext, Guid patientId)
        {
            var visit = new VisitFactory(objectContext).Find("PatientUid = {0}", patientId)
                .OrderByDescending(x => (DateTime?)x.VisitDate).FirstOrDefault();
            return visit == null ? null : new LatestVisit { PrimaryProviderUid = visit.ProviderUid, ServiceSiteUid = visit.ServiceSiteUid };
        }

        /// <summary>Adds the users and the user groups of the message routing to <paramref name="usersAndGroups"/>.</summary>
        protected static void LoadUsersAndGroups(ObjectContext objectContext, Guid messageRoutingUid, PatientPortalMessageUsersAndGroupsDto usersAndGroups)
        {
            var messageRouting = new ListMessageRoutingFactory(objectContext).FindObject(messageRoutingUid);
            if (messageRouting == null)
            {
                return;
            }

            usersAndGroups.UsersAndGroups.AddRange(messageRouting.RoutingUserXML.Items.Cast<UidList.item>().Where(x => x.Uid != Guid.Empty)
                .Select(x => new UsersAndGroupsDto { IsUser = true, UserId = x.Uid, Name = x.Name }));
            usersAndGroups.UsersAndGroups.AddRange(messageRouting.RoutingUserGroupXML.Items.Cast<UidList.item>().Where(x => x.Uid != Guid.Empty)
                .Select(x => new UsersAndGroupsDto { IsUser = false, UserId = x.Uid, Name = x.Name }));
        }

        protected class LatestVisit
        {
            public Guid PrimaryProviderUid { get; set; }

            public Guid ServiceSiteUid { get; set; }
        }
    }
}
