/*
 * Builds save payloads for no-known-problem statements from Problem_NoKnown_OutOfDate_DTO records.
 * It follows the same fetch, map and failure flow as the allergy payload classes. Each entry is
 * keyed by VendorProblemId, both as its message object id and as the transacted
 * PatientProblemDiagnosisHistory identifier, on success and on failure. Optional provider and
 * encounter ids are converted with GuidExtensions.ToStringIfNotNullOrEmpty rather than with inline
 * checks.
 */
using System;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using JetBrains.Annotations;

namespace FrameworkBO.Server.InteliChart.Payloads;

[UsedImplicitly]
public class SaveProblemNoKnown : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
{
    private readonly IVendorPracticeIdService _vendorPracticeIdService;

    public SaveProblemNoKnown(
        IAppServerDbContext dbContextProvider,
        IPayloadBaseService payloadBaseService,
        IInteliChartLogger logger,
        IVendorPracticeIdService vendorPracticeIdService,
        IInteliChartIcMessageLogger inteliChartIcMessageLogger
    ) : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
    {
        _vendorPracticeIdService = vendorPracticeIdService;
    }
            
    public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // Callers must pass a Problem_NoKnown_OutOfDate_DTO. The as-cast yields null
            // otherwise, and the next property access throws NullReferenceException.
            var problemNoKnown = viewObject as Problem_NoKnown_OutOfDate_DTO;

            var ic = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = problemNoKnown.VendorProblemId,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            ic.AddTransactedIdentifier(ic.MessageName, "PatientProblemDiagnosisHistory", problemNoKnown.VendorProblemId);
            // No payload is built on this path, so the context is rejected locally with the
            // diagnostic text.
            ic.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(ic);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var problemNoKnown = viewObject as Problem_NoKnown_OutOfDate_DTO;
            // Unlike the allergy payloads, no source type or code is sent, only ids, the practice
            // id and two dates. VendorModifyDate is taken directly from the record's own
            // VendorModifyDate.
            var payloadDto = new SaveProblemNoKnownDto()
            {
                VendorProblemId = problemNoKnown.VendorProblemId.ToString(),
                VendorPersonId = problemNoKnown.VendorPersonId.ToString(),
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorProviderId = cyviRix.Framework.Extensions.GuidExtensions.ToStringIfNotNullOrEmpty(problemNoKnown.VendorProviderId),
                VendorEncounterId = cyviRix.Framework.Extensions.GuidExtensions.ToStringIfNotNullOrEmpty(problemNoKnown.VendorEncounterId),
                ReportedDate = problemNoKnown.ReportedDate.StandardFormat(),
                VendorModifyDate = problemNoKnown.VendorModifyDate.StandardFormat()
            };


            var ic = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = problemNoKnown.VendorProblemId,
                DiagnosticMessage = CreateDiagnosticMessage(problemNoKnown),
                Payload = payloadDto
            };
            // Uses the same table name and id as the failure path, so both outcomes register
            // against one PatientProblemDiagnosisHistory row.
            ic.AddTransactedIdentifier(ic.MessageName, "PatientProblemDiagnosisHistory", problemNoKnown.VendorProblemId);
            srd.PayloadContexts.Add(ic);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // Item1 holds the records. Item2 holds the result details, which are returned even
            // when the list is null or empty.
            var result = GetOutOfDateList<Problem_NoKnown_OutOfDate_DTO>(icProcessorDto);

            var srd = result.Item2;
            var problemList = result.Item1;
            if (problemList == null || problemList.Count == 0)
            {
                return srd;
            }

            // A null delete-processor DTO is passed because this class only produces save
            // payloads.
            MapAndAddPayloads(icProcessorDto, null, srd, problemList);
            return srd;
        }

        /// <summary>
        /// Produces, for example, "&lt;patient text&gt;, No Known Problems, Reported Date(...)",
        /// with no per-record detail beyond the date.
        /// </summary>
        private static string CreateDiagnosticMessage(Problem_NoKnown_OutOfDate_DTO problemNoKnown)
        {
            var retStr = $"{problemNoKnown.PatientDM()}, No Known Problems, Reported Date({problemNoKnown.ReportedDate})";
            return retStr;
        }
}
