/*
 * Creates an employer through the find control service for the Employers behavior and expects a
 * validation failure, not an exception. FindControlBehaviorRows.Add adds behavior rows for the
 * employer and corporation services, and the employer's validation config is then set to an empty
 * column list. The service comes from IFindControlServiceFactory in a composition root on the
 * host's database.
 */
using System.IO;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Tests.Host;
using FrameworkBO.Server.FindControl;
using Neo.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FrameworkBO.Tests.FindControls
{
    /// <summary>
    /// The employer find control (FcEmployerService) validates the employer with its corporation: an employer sent
    /// without a corporation is refused for the missing name instead of failing the call.
    /// </summary>
    [Collection("Start")]
    public class EmployerFindControlTests
    {
        [Fact]
        public void CreatingAnEmployerWithoutACorporationReportsTheMissingName()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                // Both behaviors are added; the employer row lists CorporationUid among its
                // columns.
                FindControlBehaviorRows.Add<FcEmployerService>(context, "Employers", "Employers", nameof(Employer), nameof(Employer.CorporationUid), nameof(Employer.Notes));
                FindControlBehaviorRows.Add<FcCorporationService>(context, "ViewCorporation", "Corporations", nameof(Corporation), nameof(Corporation.CorporationUid), nameof(Corporation.Name));
                context.SaveChanges();
                // The validation config is set in a second save because FindFirst can load the
                // Employers row only after Add's rows have been saved.
                new ListFindControlBehaviorFactory(context).FindFirst("Id = {0}", "Employers").ValidationConfig = "{\"ColumnsValidation\":[]}";
                context.SaveChanges();

                // The cast expects the factory to return a FindControlBaseService for this
                // behavior and token type.
                var service = (FindControlBaseService)scope.GetService<IFindControlServiceFactory>().Get(new ObjectContext(), "Employers", TokenType.User);
                // The DTO carries only Notes, so no name is supplied and the required Name field
                // is reported missing.
                var created = service.CreateItem(new ObjectContext(), JObject.FromObject(new FcEmployerDto { Notes = "Night shift" }));
                Assert.False(created.IsSuccess);
                Assert.Contains("Field 'Name' is required", created.GetValidationResultErrorMessages());
            }
        }
    }
}
