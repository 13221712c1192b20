using System.Collections.Generic;
using System.IO;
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
    /// scope over its database, on data made in the store (no licence is made: the estimate stops at its licence check).
    /// </summary>
    [Collection("Start")]
    public class EstimateAndPartnerStatementTests
    {
        // The estimate (gathering a visit's details, sessions, the estimate and its PDF) is behind the estimate's licence
        // check, which the client makes first: with no licence in the store it refuses, so no estimate is made.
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
