/*
 * Turns out-of-date lab result rows into SaveLabDto payloads and gathers them on a send-result
 * object. CreatePayloads fetches the pending Lab_OutOfDate_DTO list and, when it has rows, passes
 * it to the inherited MapAndAddPayloads. MapAndAddPayload builds the entry for one row, and
 * CreateAndAddPayloadFailure builds a rejected entry for one row. Each entry is a PayloadContext
 * keyed by the lab detail id and tagged with an ObservationValue identifier. Helpers shape the
 * fields: they map the result code to a code system and strip a leading procedure code from the
 * panel name.
 */
using System;

using System.Text.RegularExpressions;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveLab : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Supplies the practice id that is stamped on every payload built here.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;
        public SaveLab(IAppServerDbContext dbContextProvider
            , IPayloadBaseService payloadBaseService
            , IInteliChartLogger logger
            , IVendorPracticeIdService vendorPracticeIdService
            , IInteliChartIcMessageLogger inteliChartIcMessageLogger
            ) : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // The as-cast yields null for any other type, and the property reads below would then
            // throw, so callers must pass a Lab_OutOfDate_DTO.
            Lab_OutOfDate_DTO lab = viewObject as Lab_OutOfDate_DTO;

            // DateTime.MinValue marks a missing date, which is sent as null instead of being
            // formatted. Nullable Guids that are null or Guid.Empty are also sent as null, as is
            // an empty Flags string. VendorEncounterId is never filled here.
            SaveLabDto payload = new()
            {
                VendorPersonId = lab.PersonUid.ToString(),
                VendorPracticeId = this._vendorPracticeIdService.VendorPracticeId(),
                VendorLabMasterId = lab.VendorLabMasterId.ToString(),
                VendorOrderingProviderId = lab.VendorOrderingProviderId.ToString(),
                VendorAttendingProviderId = lab.VendorAttendingProviderId.ToString(),
                VendorEncounterId = null,
                PlacerOrderNumber = lab.PlacerOrderNumber,
                FillerOrderNumber = lab.FillerOrderNumber,
                ReportedDate = lab.ReportedDate != DateTime.MinValue ? DateHelper.StandardFormatNoZeroTime(lab.ReportedDate) : null,
                SourceBatteryId = lab.SourceBatteryId,
                SourceBatteryDescription = StripProcedureCodeFromName(lab.SourceBatteryDescription),
                LabCode = lab.LabCode,
                LabCodeSystem = lab.LabCodeSystem,
                ReviewDate = lab.ReviewDate != DateTime.MinValue ? DateHelper.StandardFormatNoZeroTime(lab.ReviewDate) : null,
                ReviewVendorUserId = (lab.ReviewVendorUserId == null || lab.ReviewVendorUserId == Guid.Empty) ? null : lab.ReviewVendorUserId.ToString(),
                VendorModifyDate = DateHelper.StandardFormatNoMillis(lab.VendorModifyDate),
                VendorLabDetailId = lab.VendorLabDetailId.ToString(),
                ResultCode = CreateResultCode(lab),
                VendorLaboratoryId = (lab.VendorLaboratoryId == null || lab.VendorLaboratoryId == Guid.Empty) ? null : lab.VendorLaboratoryId.ToString(),
                Value = lab.Value,
                SequenceNumber = lab.SequenceNumber,
                ObsDescription = lab.ObsDescription,
                ObsDate = lab.ObsDate != DateTime.MinValue ? DateHelper.StandardFormatNoZeroTime(lab.ObsDate) : null,
                Units = lab.Units,
                Range = lab.Range,
                Flags = !string.IsNullOrEmpty(lab.Flags) ? lab.Flags : null
            };

            PayloadContext pl = new(icProcessorDto)
            {
                MessageObjectId = lab.VendorLabDetailId,
                DiagnosticMessage = CreateDiagnosticMessage(lab),
                Payload = payload
            };

            // Records the detail id under the ObservationValue identifier for this message name,
            // which is the same key the failure path uses.
            pl.AddTransactedIdentifier(pl.MessageName, "ObservationValue", lab.VendorLabDetailId);

            srd.PayloadContexts.Add(pl);
        }

        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            Lab_OutOfDate_DTO lab = viewObject as Lab_OutOfDate_DTO;

            // Keeps the same MessageObjectId and identifier as a successful mapping but carries no
            // payload, so the row still shows up in the results, marked as locally rejected.
            PayloadContext pl = new(icProcessorDto)
            {
                MessageObjectId = lab.VendorLabDetailId,
                DiagnosticMessage = @"Exception creating save DTO",
                Payload = null
            };

            pl.AddTransactedIdentifier(pl.MessageName, "ObservationValue", lab.VendorLabDetailId);

            pl.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(pl);

        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (list, result) = GetOutOfDateList<Lab_OutOfDate_DTO>(icProcessorDto);
            // A missing or empty list returns the result from GetOutOfDateList as it is, with no
            // payloads added.
            if (list is null || list.Count.Equals(0)) return result;
            // Saves have no delete DTO, so null is passed for it.
            MapAndAddPayloads(icProcessorDto, null, result, list);
            return result;
        }

        private static string CreateDiagnosticMessage(Lab_OutOfDate_DTO lab)
        {
            // ObsDate is written with its default DateTime text here, not with the formatted value
            // that the payload uses.
            return $"{lab.PatientDM()}, " + $"Lab Result(Panel:{lab.SourceBatteryDescription}, Test:{lab.ObsDescription}, Date:{lab.ObsDate})";
        }

        private SystemCodeDto CreateResultCode(Lab_OutOfDate_DTO lab)
        {
            // Both the name and the system are required; if either is missing, the payload carries
            // no result code at all.
            if (string.IsNullOrEmpty(lab.ResultCodeName) || string.IsNullOrEmpty(lab.ResultCodeSystem))
            {
                return null;
            }

            SystemCodeDto resultCode = new()
            {
                Name = lab.ResultCodeName,
            };

            // Only the system values "39" and "13" set a type. Any other value still returns the
            // code, with CodeSystemType left unset.
            switch (lab.ResultCodeSystem)
            {
                case "39":
                    resultCode.CodeSystemType = CodeSystemType.SNOMED;
                    break;
                case "13":
                    resultCode.CodeSystemType = CodeSystemType.LOINC;
                    break;
            }

            return resultCode;
        }

        /// <summary>
        ///     This macthes the legacy results-side code which removes a procedure code from the lab name if it exists,
        ///     old code explained:
        ///     *   A procedure code can be a char and numbers, ie A4567, or it can be surrounded by parenthesis ie, (35649323)
        ///     *   Names without any codes will just be themselves.
        /// </summary>
        /// <param name="name">the name with a possible procedure code</param>
        /// <returns></returns>
        private static string StripProcedureCodeFromName(string name)
        {
            // Trimming first stops leading spaces from defeating the start-anchored patterns
            // below.
            string sol = name.Trim();
            // For example, "(AB123) CBC Panel" matches "(AB123)", which is 7 characters, so the
            // inner "AB123" is stripped from the front of "CBC Panel", giving "CBC Panel".
            // "(35649323) CBC" matches 10 characters and is returned whole.
            string code = Regex.Match(sol, @"^\([^()]*\)").Value;

            if (code.Length > 0)
            {
                // only match codes exactly 7 chars long (parenthesis plus 5 chars)
                return code.Length == 7
                    ? StripProcedureCodeFromName(sol[code.Length..].Trim(), code[1..(code.Length - 1)])
                    : sol;
            }

            // Matches a leading run of word characters that contains a digit. "A4567 Glucose"
            // gives "A4567", which is 5 characters, so the result is "Glucose". "A45678 Glucose"
            // and "A4567Glucose" give longer runs and stay unchanged. A name like "CBC Panel"
            // gives an empty match.
            code = Regex.Match(sol, @"^\w*\d\w*").Value;

            // only match codes exactly 5 chars long 
            return code.Length == 5
                ? StripProcedureCodeFromName(sol, code)
                : sol;
        }

        /// <summary>
        /// Removes the code again and again while the name still starts with it, so "A4567 A4567
        /// Glucose" becomes "Glucose", and "(AB123) AB123 CBC" from the parenthesized path becomes
        /// "CBC".
        /// </summary>
        private static string StripProcedureCodeFromName(string name, string code)
        {
            // again, mimic Legacy's results macthing - take out any code that proceeds the name.

            return string.IsNullOrEmpty(code) || !name.StartsWith(code)
                ? name
                : StripProcedureCodeFromName(name[code.Length..].Trim(), code);
        }

    }
}
