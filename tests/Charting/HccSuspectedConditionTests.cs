/*
 * Checks the HCC disease service's suspected-condition flow. AddSuspected stores an ImoTermDto's
 * primary diagnosis as a SuspectedDiagnosis row, and DenySuspected records a denial only for a
 * provider that exists. The patient and provider are saved before the container is initialized and
 * the service resolved. Each service call and each check uses its own fresh context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Core.Models.HCCDisease;
using AppService.Core.Models.IMO.ImoProblem.Results;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// Suspected HCC conditions through the start's container: a chosen term is kept as the patient's suspected
    /// diagnosis with its risk factor and model category, and a provider denies it with a reason.
    /// </summary>
    [Collection("Start")]
    public class HccSuspectedConditionTests
    {
        [Fact]
        public void ASuspectedConditionIsKeptWithItsHccValuesAndOnlyAKnownProviderDeniesIt()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                var patient = new PatientFactory(context).CreateObject(Guid.NewGuid());
                var provider = new ProviderFactory(context).CreateObject(Guid.NewGuid());
                // The provider's PersonUid is set equal to its ProviderUid, so the later check of
                // DeniedProviderUid against PersonUid also matches the provider uid.
                provider.PersonUid = provider.ProviderUid;
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);
                var service = scope.GetService<IHCCDiseaseService>();
                // Of the positional DTO values, the test relies on the code, the name, "0.105",
                // "19" and "31990". These are expected back as a decimal community factor, an
                // integer model category and a long lexical code.
                var term = new ImoTermDto
                {
                    PrimaryDiagnosis = new ImoTermDto.ImoDiagnosisDto("E11.9", "Type 2 diabetes mellitus", "250.00", "Type 2 diabetes mellitus without complications",
                        new List<string> { "0.105" }, "19", null, "123", false, "44054006", "31990", "Diabetes type 2", "31000")
                };

                Assert.True(service.AddSuspected(new ObjectContext(), patient.PatientUid, provider.ProviderUid, new List<ImoTermDto> { term }));
                // Single() assumes that no other SuspectedDiagnosis rows are in the store.
                var suspected = new ObjectContext().GetObjects<SuspectedDiagnosis>(new FetchSpecification<SuspectedDiagnosis>()).Single();
                Assert.Equal(patient.PatientUid, suspected.PatientUid);
                Assert.Equal("E11.9", suspected.Code10);
                Assert.Equal("Type 2 diabetes mellitus", suspected.Name);
                Assert.Equal(0.105m, suspected.HccCommunityFactorsNull);
                Assert.Equal(19, suspected.HccModelCatNull);
                Assert.Equal(31990L, suspected.LexicalCodeNull);

                var denial = new HCCSuspectedDeniedReasonDto { SuspectedDiagnosisId = suspected.SuspectedDiagnosisUid, DeniedReason = "Not supported by exam" };
                // A random provider uid makes DenySuspected return false, and the same denial then
                // succeeds for the saved provider.
                Assert.False(service.DenySuspected(new ObjectContext(), patient.PatientUid, Guid.NewGuid(), denial));
                Assert.True(service.DenySuspected(new ObjectContext(), patient.PatientUid, provider.ProviderUid, denial));
                var denied = new ObjectContext().GetObject<SuspectedDiagnosis>(suspected.SuspectedDiagnosisUid);
                Assert.Equal(provider.PersonUid, denied.DeniedProviderUid);
                Assert.Equal("Not supported by exam", denied.DeniedReason);
            }
        }
    }
}
