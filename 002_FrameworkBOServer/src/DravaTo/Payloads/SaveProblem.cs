/*
 * Turns out-of-date patient problem records into save-problem payloads. CreatePayloads gets the
 * records and the result details from the inherited GetOutOfDateList. It returns early when there
 * are none, and otherwise hands the list to the inherited MapAndAddPayloads. MapAndAddPayload
 * builds a SaveProblemDto and PayloadContext for a record, keyed by its grouping id.
 * CreateAndAddPayloadFailure instead adds a locally rejected context with no payload. Both add
 * their context to the same result details' PayloadContexts list.
 */
using FluentValidation;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Extensions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveProblem : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Supplies the practice id written into each payload; it is set once in the constructor.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;
        public SaveProblem(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger dravaToIcMessageLogger) : base(dbContextProvider, payloadBaseService, logger, dravaToIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }
        /// <summary>
        /// viewObject must be a Problem_OutOfDate_DTO, because the as-cast yields null otherwise
        /// and the next property read throws. The context has no payload and is rejected locally,
        /// but it still gets the same transacted identifier as a successful one, so a failed record
        /// is tracked under its grouping id too.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var problem = viewObject as Problem_OutOfDate_DTO;
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = problem.PatientProblemDiagnosisHistoryUid,
                DiagnosticMessage = $"Exception creating save DTO",
                Payload = null,
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "PatientProblemDiagnosisHistory", problem.GroupingUid);
            payloadContext.SetLocalRejected($"Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var problem = viewObject as Problem_OutOfDate_DTO;

            // VendorProblemId comes from GroupingUid rather than the history row id, so history
            // rows that share a grouping yield the same VendorProblemId.
            var saveProblemDto = new SaveProblemDto()
            {
                VendorProblemId = problem.GroupingUid.ToString(),
                VendorPersonId = problem.PersonUid.ToString(),
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorProviderId = problem.ProviderUid.ToStringIfNotNullOrEmpty(),
                VendorEncounterId = problem.VisitUid.ToStringIfNotNullOrEmpty(),
                SNOMEDProblemStatusTypeCtCode = problem.SNOMEDProblemStatusTypeCtCode,
                FromChargePrimaryDxDescription = problem.FromChargePrimaryDxDescription,
                PrimaryDxCode = problem.PrimaryDxCode,
                PrimaryDxSnomed = problem.PrimaryDxSnomed,
                AgeAtOnset = problem.AgeAtOnset,
                ObservationValueCodeSystem = problem.ObservationValueCodeSystem,
                EndDate = problem.EndDate,
                ReportedDate = DateHelper.StandardFormat(problem.ReportedDate),
                IsDeleted = problem.IsDeleted,
                ProblemStatus = problem.ProblemStatus,

                VendorModifyDate = DateHelper.StandardFormat(problem.ProblemLastModifiedDateTime)
            };

            // MessageObjectId is the history row id, while the transacted identifier below uses
            // GroupingUid. DeleteIcTransacted follows the record's IsDeleted flag, which is also
            // sent in the payload.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = problem.PatientProblemDiagnosisHistoryUid,
                DiagnosticMessage = CreateDiagnosticMessage(problem),
                Payload = saveProblemDto,
                DeleteIcTransacted = problem.IsDeleted
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "PatientProblemDiagnosisHistory", problem.GroupingUid);
            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // A null or empty list returns the result details as fetched, with no contexts added
            // here. The delete DTO is passed as null because this class uses none.
            var (problemList, dravaToSendResultDetails) = GetOutOfDateList<Problem_OutOfDate_DTO>(icProcessorDto);
            if (problemList == null || problemList.Count == 0)
            {
                return dravaToSendResultDetails;
            }

            MapAndAddPayloads(icProcessorDto, null, dravaToSendResultDetails, problemList);

            return dravaToSendResultDetails;
        }

        /// <summary>
        /// Example: description D with code C gives "&lt;patient&gt;, Problem(D - C), Reported
        /// Date(&lt;date&gt;)". With a null or empty code the dash part is dropped, giving
        /// "Problem(D),".
        /// </summary>
        private static string CreateDiagnosticMessage(Problem_OutOfDate_DTO problem)
        {
            return $"{problem.PatientDM()}," +
                   $"{(!string.IsNullOrEmpty(problem.PrimaryDxCode) ? $" Problem({problem.FromChargePrimaryDxDescription} - {problem.PrimaryDxCode})," : $" Problem({problem.FromChargePrimaryDxDescription}),")}" +
                   $" Reported Date({problem.ReportedDate})";
        }
    }
}
