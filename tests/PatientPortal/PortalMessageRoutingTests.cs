/*
 * Tests portal message routing by service site. With the product parameter on, the practice's
 * routing XML gives, for each subtype, either a practice-wide route with an empty site or a
 * per-site override. The service turns this into one settings entry per internal site listing its
 * enabled subtypes. It also resolves a patient's message of a given subtype to the users and
 * groups of a routing row. The helpers create rows under explicit uids and set each row's key
 * field to the same value.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.PatientPortal;
using cyviRix.FrameworkBO.Util.PatientPortal;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    [Collection("Start")]
    public class PortalMessageRoutingTests
    {
        [Fact]
        public void ServiceSiteRoutingListsEachSitesEnabledSubtypesAndRoutesToTheSitesUsersAndGroups()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                Guid refill = Guid.NewGuid(), question = Guid.NewGuid(), north = Guid.NewGuid(), south = Guid.NewGuid();
                Guid routing = Guid.NewGuid(), nurse = Guid.NewGuid(), frontDesk = Guid.NewGuid(), patientUid = Guid.NewGuid();

                // The parameter row is created under the system uid of the parameter, and the same
                // uid is also written to its key field.
                var parameter = context.CreateObject<ListProductParameter>(SystemGuid.ProductParameter_PatientPortalRouteMessagesByServiceSite);
                parameter.ProductParameterUid = SystemGuid.ProductParameter_PatientPortalRouteMessagesByServiceSite;
                parameter.BoolValue = true;
                var practice = context.CreateObject<PracticeSettings>(Guid.NewGuid());
                practice.Name = "Practice";
                // Refill is enabled practice-wide but disabled for South, which points at the
                // routing row. Question is enabled practice-wide with no override.
                practice.PatientPortalMessageRouting =
                    "<PatientPortalMessageRouting>" +
                    Route(refill, Guid.Empty, true, Guid.Empty) +
                    Route(refill, south, false, routing) +
                    Route(question, Guid.Empty, true, Guid.Empty) +
                    "</PatientPortalMessageRouting>";
                Site(context, north, "North", true);
                Site(context, south, "South", true);
                // A site that is not internal gets no settings entry below.
                Site(context, Guid.NewGuid(), "Lab", false);
                SubType(context, refill, "Refill");
                SubType(context, question, "Question");
                var messageRouting = context.CreateObject<ListMessageRouting>(routing);
                messageRouting.ListMessageRoutingUid = routing;
                // Users and groups are written as raw row XML. Each item's Uid and Name come back
                // as a recipient.
                messageRouting.Row["RoutingUserXML"] = ($"<items><item Uid=\"{nurse}\" Name=\"Nurse\"/></items>");
                messageRouting.Row["RoutingUserGroupXML"] = ($"<items><item Uid=\"{frontDesk}\" Name=\"Front desk\"/></items>");
                var patient = context.CreateObject<Patient>(patientUid);
                patient.PersonUid = patientUid;
                // The patient's own service site is South, which is also the site of the later of
                // the two visits.
                patient.ServiceSiteUid = south;
                Visit(context, patientUid, north, new DateTime(2026, 1, 5));
                Visit(context, patientUid, south, new DateTime(2026, 3, 9));
                context.SaveChanges();

                var service = new PatientPortalMessageRoutingService();
                var reader = context.CreateSiblingContext();
                Assert.Equal(PatientPortalMessageRoutingTypeEnum.ServiceSite, service.GetMessageRoutingType(reader));

                var settings = service.GetPatientPortalMessageSettings(reader, patientUid);
                // Only the two internal sites appear, ordered by name.
                Assert.Equal(new[] { "North", "South" }, settings.Select(s => s.Name));
                // North has no override, so both enabled subtypes appear, ordered by name. South
                // lists only Question because Refill is disabled there.
                Assert.Equal(new[] { "Question", "Refill" }, settings[0].MessageSubTypes.Select(m => m.Name));
                Assert.Equal(new[] { "Question" }, settings[1].MessageSubTypes.Select(m => m.Name));
                // Only South, the patient's site and the site of the latest visit, is marked as
                // the default item.
                Assert.Equal(new[] { false, true }, settings.Select(s => s.DefaultRoutingItem));

                // A Refill message from this patient resolves through South's override to its
                // routing row, even though that route is disabled for listing.
                var recipients = service.GetPatientPortalMessageRoutingUsersAndGroups(reader, patientUid, refill, null, null);
                Assert.Equal(south, recipients.ProviderOrServiceSiteId);
                Assert.Equal("South", recipients.ProviderOrServiceSiteName);
                // Users come before groups, and each is flagged by IsUser.
                Assert.Equal(new[] { "Nurse:True", "Front desk:False" }, recipients.UsersAndGroups.Select(u => u.Name + ":" + u.IsUser));
            }
        }

        static string Route(Guid subType, Guid site, bool enabled, Guid routing)
        {
            // Enabled is written with bool's ToString, so the attribute reads True or False.
            return $"<MessageRoute RouteBy=\"ServiceSite\" MessageSubTypeUid=\"{subType}\" ServiceSiteUid=\"{site}\" Enabled=\"{enabled}\" MessageRoutingUid=\"{routing}\"/>";
        }

        static void Site(ObjectContext context, Guid uid, string name, bool internalSite)
        {
            var site = context.CreateObject<ListServiceSite>(uid);
            site.ServiceSiteUid = uid;
            site.Name = name;
            site.InternalSite = internalSite;
        }

        static void SubType(ObjectContext context, Guid uid, string name)
        {
            var subType = context.CreateObject<ViewPatientPortalMessageSubTypes>(uid);
            subType.MessageSubTypeUid = uid;
            subType.Name = name;
        }

        static void Visit(ObjectContext context, Guid patientUid, Guid site, DateTime date)
        {
            Guid uid = Guid.NewGuid();
            var visit = context.CreateObject<Visit>(uid);
            visit.VisitUid = uid;
            visit.PatientUid = patientUid;
            visit.ServiceSiteUid = site;
            visit.VisitDate = new NeoDate(date);
        }
    }
}
