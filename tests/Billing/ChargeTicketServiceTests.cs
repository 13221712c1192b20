/*
 * Drives IChargeTicketService.AddVisitProcedure, resolved from an AppServerCompositionRoot that is
 * initialised with the started host's database connection. Each test first saves a visit with a
 * new patient and provider, the list procedures it will order, and a find control behavior row
 * SP_DST allowed for user tokens. It then calls the service in a fresh context with one
 * ServiceOrder per line and inspects the returned ChargeTicketAddProcedureResult. The second test
 * puts a vaccine order that carries a vaccine type ahead of an office visit order, and expects no
 * errors and ImmunizationsChanged set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Core.Models.ChargeTicket;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users.Settings;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.ChargeTicket;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// Adding services to a visit from the charge ticket, through the service the server's composition root hands out:
    /// a performed service becomes a visit procedure and counts in the provider's frequently used list (find control
    /// SP_DST); an order missing its short description is refused with its error while the others are still added.
    /// </summary>
    [Collection("Start")]
    public class ChargeTicketServiceTests
    {
        /// <summary>
        /// A plain settable implementation of the order DTO. Members that are left unset stay null,
        /// false or Guid.Empty. The second order in the first test leaves ShortDescription and
        /// Description null, and that is what draws the "Short Description is required" error.
        /// </summary>
        class ServiceOrder : IChargeTicketServiceOrderDto
        {
            public string AddToHistoryGroupId { get; set; }
            public string Code { get; set; }
            public string Description { get; set; }
            public DxDto Dx { get; set; }
            public bool IsEM { get; set; }
            public bool IsPerformed { get; set; }
            public bool IsStrikeoutLabOrder { get; set; }
            public string LaboratoryId { get; set; }
            public List<ChargeTicketModifierDto> Modifiers { get; set; }
            public string NegationReasonId { get; set; }
            public Guid Pk { get; set; }
            public string ProcedureCategoryId { get; set; }
            public Guid ProcedureId { get; set; }
            public string ProcedurePanelId { get; set; }
            public string ShortDescription { get; set; }
            public Guid? TypeOfVaccineId { get; set; }
        }

        [Fact]
        public void PerformedServiceIsAddedToTheVisitAndAnIncompleteOrderIsRefused()
        {
            // Disposal runs in reverse order, so the composition root is disposed before the host.
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                // The root is handed the host's database connection before any service is resolved
                // from it.
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = new PatientFactory(oc).CreateObject().PatientUid;
                visit.ProviderUid = new ProviderFactory(oc).CreateObject().ProviderUid;
                visit.VisitDate = new DateTime(2026, 6, 1);
                ListProcedure office = new ListProcedureFactory(oc).CreateObject();
                office.Code = "99213";
                office.ShortDescription = "Office visit";
                // The row's token type is User, the same TokenType the service is called with.
                ListFindControlBehavior frequent = new ListFindControlBehaviorFactory(oc).CreateObject();
                frequent.Id = "SP_DST";
                frequent.AllowedTokenType = (short)TokenType.User;
                // The setup is saved here so that the separate work context used by the service
                // can load the visit and the procedures.
                oc.SaveChanges();

                // The service works in its own context, and that context is saved afterwards so
                // the check at the end can read the result from a new context.
                var work = new ObjectContext();
                // The user uid is freshly generated and belongs to no stored user.
                ChargeTicketAddProcedureResult result = scope.GetService<IChargeTicketService>().AddVisitProcedure(work, new ChargeTicketServiceArguments.AddVisitProcedureArgs
                {
                    User = new CurrentUserDto { UserUid = Guid.NewGuid(), Login = "doctor" },
                    CurrentUserSettings = new CurrentUserSettingsDto(),
                    VisitId = visit.VisitUid,
                    ServiceOrders = new[]
                    {
                        new ServiceOrder { ProcedureId = office.ProcedureUid, Code = "99213", ShortDescription = "Office visit", Description = "Office visit", IsPerformed = true },
                        new ServiceOrder { ProcedureId = office.ProcedureUid, Code = "99213", IsPerformed = true },
                    }
                }, TokenType.User);
                work.SaveChanges();

                // Assert.Single returns the only element. One error for two orders shows that the
                // incomplete order is refused on its own and does not stop the valid one.
                Assert.Equal("Short Description is required", Assert.Single(result.Errors));
                // The refused order names the same procedure, yet the uid appears once, so only
                // the valid order was added.
                Assert.Equal(office.ProcedureUid, Assert.Single(result.AddedSPIds));
                Assert.StartsWith("SP ", Assert.Single(result.SPsAddedMessages));
                // Single in a new context proves that exactly one visit procedure row was stored
                // for the visit, and none for the refused order.
                VisitProcedure added = new VisitProcedureFactory(new ObjectContext()).Find("VisitUid = {0}", visit.VisitUid).Single();
                Assert.Equal("99213", added.Code);
                Assert.True(added.IsPerformed);
            }
        }

        [Fact]
        public void AVaccineGivenBeforeAnotherServiceMarksTheImmunizationsChanged()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = new PatientFactory(oc).CreateObject().PatientUid;
                visit.ProviderUid = new ProviderFactory(oc).CreateObject().ProviderUid;
                visit.VisitDate = new DateTime(2026, 6, 1);
                ListProcedure flu = new ListProcedureFactory(oc).CreateObject();
                flu.Code = "90686";
                flu.ShortDescription = "Flu vaccine";
                ListProcedure office = new ListProcedureFactory(oc).CreateObject();
                office.Code = "99213";
                office.ShortDescription = "Office visit";
                // The vaccine type is created empty; only its uid goes into the vaccine order.
                ListTypeofVaccine influenza = new ListTypeofVaccineFactory(oc).CreateObject();
                ListFindControlBehavior frequent = new ListFindControlBehaviorFactory(oc).CreateObject();
                frequent.Id = "SP_DST";
                frequent.AllowedTokenType = (short)TokenType.User;
                oc.SaveChanges();

                // This context is never saved, because the test checks only the returned result.
                var work = new ObjectContext();
                ChargeTicketAddProcedureResult result = scope.GetService<IChargeTicketService>().AddVisitProcedure(work, new ChargeTicketServiceArguments.AddVisitProcedureArgs
                {
                    User = new CurrentUserDto { UserUid = Guid.NewGuid(), Login = "doctor" },
                    CurrentUserSettings = new CurrentUserSettingsDto(),
                    VisitId = visit.VisitUid,
                    ServiceOrders = new[]
                    {
                        new ServiceOrder { ProcedureId = flu.ProcedureUid, Code = "90686", ShortDescription = "Flu vaccine", Description = "Flu vaccine", IsPerformed = true, TypeOfVaccineId = influenza.TypeofVaccineUid },
                        new ServiceOrder { ProcedureId = office.ProcedureUid, Code = "99213", ShortDescription = "Office visit", Description = "Office visit", IsPerformed = true },
                    }
                }, TokenType.User);

                Assert.Empty(result.Errors);
                // The flag is raised even though a non-vaccine order follows the vaccine order in
                // the same call.
                Assert.True(result.ImmunizationsChanged);
            }
        }
    }
}
