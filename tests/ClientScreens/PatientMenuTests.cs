/*
 * Tests how PatientMenuService picks and orders menu items for a user and a client kind, and how
 * one waiting-list item sets its show filters. The first test saves a Provider record for one user
 * only and builds the service over three items. It then asks for a web menu (false) for that
 * provider and a desktop menu (true) for a user with no Provider record. The second test builds a
 * single item's details directly, without a host.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AppService.Core.Models.AppointmentQueue;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.PatientMenu;
using FrameworkBO.Server.PatientMenu;
using FrameworkBO.Server.PatientMenu.MenuItems;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.ClientScreens
{
    [Collection("Start")]
    public class PatientMenuTests
    {
        [Fact]
        public async Task TheMenuHoldsTheItemsTheUserAndClientMaySeeInDisplayOrder()
        {
            using (ServerHost server = ServerHost.Start(new StringWriter()))
            {
                // Only providerUser gets a Provider record below; clerk stays without one.
                Guid providerUser = Guid.NewGuid(), clerk = Guid.NewGuid();
                using (var oc = new ObjectContext())
                {
                    Provider provider = new ProviderFactory(oc).CreateObject();
                    provider.PersonUid = providerUser;
                    oc.SaveChanges();
                }
                // Menu items as the server registry gathers them (every IPatientMenuItem), here those that need no settings.
                var menu = new PatientMenuService(new IPatientMenuItem[] { new OpenDemographicsMenuItem(), new AppointmentChargeTicketMenuItem(), new ChargeCaptureMenuItem() });

                using (var oc = new ObjectContext())
                {
                    ActionMenuDetailsDto web = await menu.CreateActionMenuDetailsAsync(oc, providerUser, false);
                    // The items were given as demographics, charge ticket, charge capture, yet
                    // chargeCapture comes first, so the order is not the array's.
                    Assert.Equal(new[] { "chargeCapture", "mcDemographic" }, web.Details.Select(d => d.Name).ToArray());
                    Assert.True(web.Details[0].IsOpenLocally);

                    ActionMenuDetailsDto desktop = await menu.CreateActionMenuDetailsAsync(oc, clerk, true);
                    Assert.Equal(new[] { "mcDemographic", "chargeticket" }, desktop.Details.Select(d => d.Name).ToArray());
                    // Filters is keyed by the int value of the group type; Details[1] here is
                    // chargeticket.
                    Assert.Equal(ActionMenuFilterShowHideTypes.ShowFirst, desktop.Details[1].Filters[(int)ActionMenuGroupTypes.ShowChargeTicketDependent]);
                    Assert.Equal(new[] { "ClinicalInformation", "Hx" }, desktop.Details[1].SecurityIds.ToArray());
                }
            }
        }

        [Fact]
        public async Task DeleteWaitingListDetailShowsForASelectedWaitingListEntry()
        {
            var details = await new DeleteWaitingListDetailMenuItem().CreateMenuItemAsync(new PatientMenuItemCreateContext { IncludeWinFormsItems = true });
            Assert.Equal(ActionMenuFilterShowHideTypes.ShowFirst, details.Single().Filters[(int)ActionMenuGroupTypes.ShowWaitingListDependent]);
            // The item sets the waiting-list filter but leaves no entry for the appointment group.
            Assert.False(details.Single().Filters.ContainsKey((int)ActionMenuGroupTypes.ShowAppointmentDependent));
        }
    }
}
