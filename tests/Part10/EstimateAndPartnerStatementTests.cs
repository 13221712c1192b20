using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Core.Models.PatientResponsibilityEstimate.Service;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models.ClearGage;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.Partner.Statements;
using FrameworkBO.Server.Interfaces.PatientResponsibilityEstimator;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Part10
{
    /// <summary>
    /// Part 10's patient-responsibility estimate and statements to partners, resolved from the start's container in a
    /// scope over its database, on data made in the store. The estimate's licence check is the client's: no licence is
    /// made, so the check refuses, and the server's service is run as the client runs it once its check has passed.
    /// </summary>
    [Collection("Start")]
    public class EstimateAndPartnerStatementTests
    {
        // Begins behind the client's licence check: the details the client asks for once its check has passed.
        [Fact]
        public void EstimateOfAnAppointmentWithASuperbillGathersTheSuperbillsProviderAndProcedures()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var appointment = new AppointmentFactory(context).CreateObject();
                var superbill = new SuperbillFactory(context).CreateObject();
                superbill.AppointmentUid = appointment.AppointmentUid;
                superbill.PatientUid = System.Guid.NewGuid();
                superbill.ClaimingProviderUid = System.Guid.NewGuid();
                var procedures = new List<ListProcedure>();
                foreach (var code in new[] { "99213", "93000" })
                {
                    var procedure = new ListProcedureFactory(context).CreateObject();
                    procedure.Code = code;
                    procedures.Add(procedure);
                    var line = new SuperbillProcedureFactory(context).CreateObject();
                    line.SuperbillUid = superbill.SuperbillUid;
                    line.ProcedureUid = procedure.ProcedureUid;
                }
                context.SaveChanges();

                GetGatherDetailsResponse response;
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    response = scope.GetService<IPatientResponsibilityEstimatorService>()
                        .GetGatherDetails(new GetGatherDetailsRequest { AppointmentId = appointment.AppointmentUid.ToString() }).Result;
                }

                Assert.True(response.Success, response.FailureMessage);
                Assert.Equal(superbill.ClaimingProviderUid, response.GatherDetailsResponse.ProviderId);
                Assert.Equal(procedures.Select(p => p.ProcedureUid).OrderBy(u => u), response.GatherDetailsResponse.ProcedureIds.OrderBy(u => u));
            }
        }

        // The estimate's licence check, which the client makes before it asks for an estimate: with no licence it refuses.
        [Fact]
        public void EstimateIsRefusedWithoutTheEstimateLicence()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);

                Assert.False(scope.GetService<IPatientResponsibilityEstimatorService>().IsLicenced());
            }
        }

        [Fact]
        public void StatementRequestForMorePartiesThanThePracticeAllowsIsRefusedBeforeABatchIsMade()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var limit = new ListProductParameterFactory(context).CreateObject();
                limit.ParameterName = "PartnerStatements.MaxResponsibleParties";
                limit.IntegerValue = 1;
                new AccountResponsiblePartyFactory(context).CreateObject().ExternalID = "R-1";
                context.SaveChanges();

                ClearGageStatementCreationDto result;
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    result = scope.GetService<IPartnerStatementService>()
                        .CreateStatementsForClearGage(new ClearGateStatementRequest { ResponsiblePartyExternalIds = new List<string> { "R-1", "R-404" } }).Result;
                }

                Assert.False(result.IsSuccess);
                Assert.Equal("Too many ResponsibleParties requested, received count = 2 max allowed = 1", result.Error);
                Assert.Empty(new BatchProcessFactory(new ObjectContext()).FindAllObjects());
            }
        }
    }
}
