using System;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// Routing a message a patient sent through the premium portal (DravaTo): the routing XML of the product setting routes
    /// by service site; the patient's site and the message's subtype pick the route, whose users and groups receive it;
    /// a message that no route matches goes to the clinical administrators. The inbound job runner's polls call it behind
    /// the portal's job gate (licence asset 540074), which stays in force; the routing setting is configuration, no licence.
    /// </summary>
    [Collection("Start")]
    public class PortalInboundMessageRoutingTests
    {
        static readonly Guid RoutingSetting = new Guid("0D7C1F20-E33D-47F7-ABB1-4BA8A68A3D46");

        [Fact]
        public void TheRouteOfThePatientsSiteAndTheSubtypeGivesTheRecipientsElseTheClinicalAdministrators()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Guid refill = Guid.NewGuid(), question = Guid.NewGuid(), south = Guid.NewGuid(), patientUid = Guid.NewGuid();
                Guid southRoute = Guid.NewGuid(), anySiteRoute = Guid.NewGuid(), nurse = Guid.NewGuid(), frontDesk = Guid.NewGuid();
                var setting = context.CreateObject<ListProductParameter>(RoutingSetting);
                setting.ProductParameterUid = RoutingSetting;
                setting.XMLValue = "<PremiumPatientPortalMessageRouting RouteBy=\"ServiceSite\">" +
                    Route(refill, Guid.Empty, anySiteRoute) + Route(refill, south, southRoute) + "</PremiumPatientPortalMessageRouting>";
                var site = context.CreateObject<ListServiceSite>(south);
                site.ServiceSiteUid = south;
                site.Name = "South";
                var patient = context.CreateObject<Patient>(patientUid);
                patient.PersonUid = patientUid;
                patient.ServiceSiteUid = south;
                Routing(context, southRoute, nurse, frontDesk);
                Routing(context, anySiteRoute, Guid.NewGuid(), Guid.NewGuid());
                context.SaveChanges();

                var service = server.Container.GetInstance<IIcMessageRoutingService>();
                IcMessageRecipients routed = service.GetMessageRoutingRecipients(new ObjectContext(),
                    new IcMessageRoutingRequest { PatientId = patientUid, MessageSubTypeId = refill });
                IcMessageRecipients unrouted = service.GetMessageRoutingRecipients(new ObjectContext(),
                    new IcMessageRoutingRequest { PatientId = patientUid, MessageSubTypeId = question });

                Assert.Equal("South", routed.ServiceSite.Name);
                Assert.Equal(southRoute, routed.MessageRoutingId);
                Assert.Equal(new[] { nurse + ":True", frontDesk + ":False" }, routed.Recipients.Select(r => r.Id + ":" + r.IsUser));
                Assert.Equal(new[] { SystemGuid.USERGROUP_CLINICALADMINISTRATORS + ":False" }, unrouted.Recipients.Select(r => r.Id + ":" + r.IsUser));
            }
        }

        static string Route(Guid subType, Guid site, Guid routing)
        {
            return $"<MessageRoute RouteBy=\"ServiceSite\" MessageSubTypeUid=\"{subType}\" ServiceSiteUid=\"{site}\" MessageRoutingUid=\"{routing}\"/>";
        }

        static void Routing(ObjectContext context, Guid uid, Guid user, Guid group)
        {
            var routing = context.CreateObject<ListMessageRouting>(uid);
            routing.ListMessageRoutingUid = uid;
            routing.Row["RoutingUserXML"] = $"<items><item Uid=\"{user}\" Name=\"User\"/></items>";
            routing.Row["RoutingUserGroupXML"] = $"<items><item Uid=\"{group}\" Name=\"Group\"/></items>";
        }
    }
}
