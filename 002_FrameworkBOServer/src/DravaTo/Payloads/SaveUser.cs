/*
 * Builds save-user payloads for out-of-date user records. CreatePayloads fetches the users and
 * result details through the inherited GetOutOfDateList, returns early on a null or empty list,
 * and otherwise hands the list to the inherited MapAndAddPayloads. MapAndAddPayload maps a user to
 * a SaveUserDto and rejects it locally when a name is blank, yet still adds its context.
 * CreateAndAddPayloadFailure adds a rejected context with no payload. Both key the context on
 * PersonUid under "UserPRM".
 */
using FluentValidation;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveUser : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        private readonly IVendorPracticeIdService _vendorPracticeIdService;
        public SaveUser(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger dravaToIcMessageLogger) : base(dbContextProvider, payloadBaseService, logger, dravaToIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }
        /// <summary>
        /// viewObject must be a UserPRM_OutOfDate_DTO, or the as-cast yields null and reading
        /// PersonUid throws.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var user = viewObject as UserPRM_OutOfDate_DTO;
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = user.PersonUid,
                DiagnosticMessage = $"Exception creating save DTO",
                Payload = null,
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "UserPRM", user.PersonUid);
            payloadContext.SetLocalRejected($"Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var user = viewObject as UserPRM_OutOfDate_DTO;
            var saveUserDto = new SaveUserDto
            {
                FirstName = user.FirstName,
                LastName = user.LastName,
                VendorPracticeIdList = new string[] { _vendorPracticeIdService.VendorPracticeId() },
                VendorUserId = user.PersonUid.ToString(),
            };

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = user.PersonUid,
                DiagnosticMessage = CreateDiagnosticMessage(user),
                Payload = saveUserDto
            };
            // Null, empty and whitespace-only names fail. Both checks always run, so a user
            // missing both names gets SetLocalRejected twice. The context is added either way,
            // which keeps the rejected record in the results.
            if (string.IsNullOrWhiteSpace(saveUserDto.FirstName))
            {
                payloadContext.SetLocalRejected($"{payloadContext.MessageName}: Missing first name.");
            }
            if (string.IsNullOrWhiteSpace(saveUserDto.LastName))
            {
                payloadContext.SetLocalRejected($"{payloadContext.MessageName}: Missing last name.");
            }
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "UserPRM", user.PersonUid);

            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // With no users the details return as fetched; null is passed for the delete DTO.
            var (users, dravaToSendResultDetails) = GetOutOfDateList<UserPRM_OutOfDate_DTO>(icProcessorDto);
            if (users == null || users.Count == 0)
            {
                return dravaToSendResultDetails;
            }

            MapAndAddPayloads(icProcessorDto, null, dravaToSendResultDetails, users);

            return dravaToSendResultDetails;
        }

        /// <summary>
        /// Example: ExternalID E, last name L and first name F give "User(E) LastName(L)
        /// FirstName(F)". A null name leaves its parentheses empty.
        /// </summary>
        private static string CreateDiagnosticMessage(UserPRM_OutOfDate_DTO user)
        {
            return $"User({user.ExternalID})" +
                   $" LastName({user.LastName}) FirstName({user.FirstName})";
        }
    }
}
