/*
 * Builds social-history payloads for out-of-date patient records, keyed by person. CreatePayloads
 * gets the record list and result details from the inherited GetOutOfDateList. It returns the
 * details untouched when the list is null or empty, and otherwise passes the list to the inherited
 * MapAndAddPayloads. MapAndAddPayload copies a record field by field into a SaveSocialHistoryDto,
 * formats dates, drops empty encounter ids and parses tobacco years, then adds a PayloadContext
 * keyed by the person id. CreateAndAddPayloadFailure adds a rejected context with no payload under
 * the same key.
 */
using FluentValidation;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using log4net.Repository.Hierarchy;
using System;
using System.Web.UI.WebControls;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveSocialHistory : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Source of the practice id stamped on each payload; it is set once in the constructor.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;
        public SaveSocialHistory(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger dravaToIcMessageLogger) : base(dbContextProvider, payloadBaseService, logger, dravaToIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }
        /// <summary>
        /// viewObject must be a SocialHistory_OutOfDate_DTO, or the as-cast gives null and reading
        /// PersonUid throws. The rejected context uses the same "Patient"/PersonUid identifier as a
        /// successful one, so failures are tracked per patient as well.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var socialHistory = viewObject as SocialHistory_OutOfDate_DTO;
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = socialHistory.PersonUid,
                DiagnosticMessage = $"Exception creating save DTO",
                Payload = null,
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", socialHistory.PersonUid);
            payloadContext.SetLocalRejected($"Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var socialHistory = viewObject as SocialHistory_OutOfDate_DTO;


            var saveSocialHistoryDto = new SaveSocialHistoryDto();

            // The person id serves as VendorPersonId here and, below, as the MessageObjectId and
            // transacted key. Social history is therefore identified by patient, not by a history
            // row.
            saveSocialHistoryDto.VendorPersonId = socialHistory.PersonUid.ToString();
            saveSocialHistoryDto.VendorPracticeId = _vendorPracticeIdService.VendorPracticeId();
            saveSocialHistoryDto.VendorSocialHistoryId = socialHistory.VendorSocialHistoryId.ToString();
            saveSocialHistoryDto.ReportedDate = DateHelper.StandardFormat(socialHistory.ReportedDate);
            saveSocialHistoryDto.IsAlcoholUse = socialHistory.IsAlcoholUse;
            saveSocialHistoryDto.AlcoholFrequency = socialHistory.AlcoholFrequency;

            saveSocialHistoryDto.VendorTobaccoStatusMeaningfulUse = socialHistory.VendorTobaccoStatusMeaningfulUse;
            saveSocialHistoryDto.TobaccoStatusSnomed = socialHistory.TobaccoStatusSnomed;
            saveSocialHistoryDto.IsTobaccoUse = socialHistory.IsTobaccoUse;
            saveSocialHistoryDto.IsTobaccoUseEver = socialHistory.IsTobaccoUseEver;
            saveSocialHistoryDto.TobaccoAmountPerDay = socialHistory.TobaccoAmountPerDay;
            saveSocialHistoryDto.IsTobaccoStop = socialHistory.IsTobaccoStop;


            saveSocialHistoryDto.Occupation = socialHistory.Occupation;
            saveSocialHistoryDto.MaritalStatus = socialHistory.MaritalStatus;
            saveSocialHistoryDto.IsRetired = socialHistory.IsRetired;
            saveSocialHistoryDto.EducationLevel = socialHistory.EducationLevel;


            // Both a missing VisitUid and Guid.Empty leave VendorEncounterId null; any other value
            // is sent as its string form.
            saveSocialHistoryDto.VendorEncounterId = socialHistory.VisitUid.HasValue && socialHistory.VisitUid != Guid.Empty ? socialHistory.VisitUid.ToString() : null;
            // The modify date comes from the patient's last-modified date, not from a date on the
            // social-history data itself.
            saveSocialHistoryDto.VendorModifyDate = DateHelper.StandardFormat(socialHistory.PatientLastModifiedDate);
            saveSocialHistoryDto.BirthPlace = socialHistory.BirthPlace;
            saveSocialHistoryDto.IsHomeAlarmCO = socialHistory.IsHomeAlarmCO;
            saveSocialHistoryDto.NumberOfSons = socialHistory.NumberOfSons;
            saveSocialHistoryDto.NumberOfDaughters = socialHistory.NumberOfDaughters;
            saveSocialHistoryDto.IsCaffeineUse = socialHistory.IsCaffeineUse;
            saveSocialHistoryDto.CaffeineType = socialHistory.CaffeineType;
            saveSocialHistoryDto.CaffeineAmountPerDay = socialHistory.CaffeineAmountPerDay;
            saveSocialHistoryDto.IsActivityHealthClubMember = socialHistory.IsActivityHealthClubMember;
            saveSocialHistoryDto.ExerciseFrequency = socialHistory.ExerciseFrequency;
            saveSocialHistoryDto.ExerciseHoursPerWeek = socialHistory.ExerciseHoursPerWeek;
            saveSocialHistoryDto.ActivityLevel = socialHistory.ActivityLevel;
            saveSocialHistoryDto.ActivityListString = socialHistory.ActivityListString;
            saveSocialHistoryDto.AlcoholAmountPerDay = socialHistory.AlcoholAmountPerDay;
            saveSocialHistoryDto.AlcoholLastTime = socialHistory.AlcoholLastTime;
            saveSocialHistoryDto.AlcoholType = socialHistory.AlcoholType;
            saveSocialHistoryDto.AlcoholStartAge = socialHistory.AlcoholStartAge;
            saveSocialHistoryDto.IsAlcoholFamilyProblem = socialHistory.IsAlcoholFamilyProblem;
            saveSocialHistoryDto.TobaccoType = socialHistory.TobaccoType;
            saveSocialHistoryDto.TobaccoQuitAttempts = socialHistory.TobaccoQuitAttempts;
            saveSocialHistoryDto.IsTobaccoPassiveSmoke = socialHistory.IsTobaccoPassiveSmoke;
            // The null-conditional call keeps a missing end date as null instead of formatting it.
            saveSocialHistoryDto.TobaccoEndDate = socialHistory.TobaccoEndDate?.StandardDateFormat();

            var convertResult = saveSocialHistoryDto;
            int tobaccoYears;
            // TobaccoYears arrives as text and is sent as an int. For example, "12" becomes 12,
            // while null, "", "1.5" or "twelve" fail these checks and leave it null.
            if (!string.IsNullOrEmpty(socialHistory.TobaccoYears) && int.TryParse(socialHistory.TobaccoYears, out tobaccoYears))
            {
                convertResult.TobaccoYears = tobaccoYears;
            }
            else
            {
                convertResult.TobaccoYears = null;
            }

            // Unlike the problem payload, no DeleteIcTransacted is set here. The context carries
            // the finished DTO, with the person id as its message object.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = socialHistory.PersonUid,
                DiagnosticMessage = CreateDiagnosticMessage(socialHistory),
                Payload = convertResult
            };

            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", socialHistory.PersonUid);

            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // A null or empty list returns the result details unchanged. The delete DTO is null
            // because this class has no delete path.
            var (socialHistoryList, dravaToSendResultDetails) = GetOutOfDateList<SocialHistory_OutOfDate_DTO>(icProcessorDto);
            if (socialHistoryList == null || socialHistoryList.Count == 0)
            {
                return dravaToSendResultDetails;
            }

            MapAndAddPayloads(icProcessorDto, null, dravaToSendResultDetails, socialHistoryList);

            return dravaToSendResultDetails;
        }

        /// <summary>
        /// Joins the PatientDM text and the patient's first name into the context's
        /// DiagnosticMessage.
        /// </summary>
        private static string CreateDiagnosticMessage(SocialHistory_OutOfDate_DTO socialHistory)
        {
            return $"{socialHistory.PatientDM()}, {socialHistory.PatientFirstName})";
        }
    }
}
