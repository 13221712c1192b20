/*
 * Builds an on-demand save of one active person record for a remote portal and turns the portal's
 * reply into a success or error result. CreatePayload parses a JSON parameter string into a
 * request that carries a person id. Using one database context, it loads the person, a previous
 * address, races and ethnicities, and maps them into an outbound payload wrapped in a
 * PayloadContext. Send and SendOnDemand both call the base Send and read the SendResult and
 * RawReturn on the context it returns. They then pass that context to ProcessSendSuccess or
 * ProcessSendError, and only SendOnDemand hands the resulting result object back to its caller.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Payloads;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveIndividualPersonOnDemand : IcRequestProcessorBase, ISaveIndividualPersonOnDemand
    {
        /// <summary>
        /// Supplies the VendorPracticeId stamped on every payload built here.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;
        /// <summary>
        /// Provides the object context that CreatePayload opens and disposes for each call.
        /// </summary>
        private readonly IAppServerDbContext _dbContextProvider;

        public SaveIndividualPersonOnDemand(
            IAppServerDbContext dbContextProvider,
            IInteliChartWebClient inteliChartWebClient,
            IInteliChartLogger logger,
            IVendorPracticeIdService vendorPracticeIdService,
            IIcReviewDateService reviewDateService)
            : base(inteliChartWebClient, logger, reviewDateService)
        {
            _dbContextProvider = dbContextProvider;
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        /// <summary>
        /// Returns null when the processor DTO is missing or the parameter string is null or empty;
        /// otherwise the JSON is deserialized into the request type. Malformed JSON is not caught
        /// here, so the Newtonsoft exception reaches the caller.
        /// </summary>
        public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
        {
            if (icProcessorDto == null || string.IsNullOrEmpty(parameters))
                return default;

            var request = Newtonsoft.Json.JsonConvert.DeserializeObject<IcSaveIndividualPersonOnDemandRequest>(parameters);

            return CreatePayload(icProcessorDto, request);
        }

        /// <summary>
        /// Returns null when the DTO or the PersonId is null, or when no active person matches.
        /// Otherwise it returns a context whose Payload, MessageObjectId and DiagnosticMessage all
        /// come from the same person row.
        /// </summary>
        public PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcSaveIndividualPersonOnDemandRequest request)
        {
            if (icProcessorDto == null || request.PersonId == null)
                return default;

            PayloadContext result;

            // The using block disposes the context on every path, including the early return for a
            // missing person. GetRaces and GetEthnicities query through this same context before
            // it is disposed.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                // Matches on the person uid with Inactive false, so a person flagged inactive is
                // treated the same as a missing one.
                var person = new PersonFactory(objectContext).FindFirst("PersonUid = {0} AND Inactive = {1}", request.PersonId, false);
                if (person == null)
                    return default;
                // A row counts as a previous address only when it has both an EndDate and an
                // Address1. No ordering is given, so with several matching rows the choice is
                // whatever FindFirst returns.
                var previousAddress = new AddressHistoryFactory(objectContext).FindFirst("PersonUid = {0} AND EndDate != NULL AND Address1 != NULL", person.PersonUid);

                AddressDefinitionDto previousIcAddress = previousAddress?.Address1 != null ? AddressCreator.CreateAddress(previousAddress.Address1) : null;
                TranscodedTerm primaryLanguage = person.Language != null ? new TranscodedTerm(person.Language.Code, person.Language.Name) : null;
                // Deathdate is compared against a NeoDate built from a null DateTime. A real date
                // becomes a formatted string, and an unset date leaves deceasedDate null, which
                // also drives IsDeceased below.
                var deceasedDate = person.Deathdate != (NeoDate)(DateTime?)null ? DateHelper.StandardDateFormat(person.Deathdate) : null;

                // PersonalEmail uses Email2 only when Email1 is null, not when it is empty.
                // VendorModifyDate is the server's local current time at build, not the record's
                // change time.
                var payload = new SaveIndividualPersonOnDemandRequest
                {
                    VendorPersonId = person.PersonUid.ToString(),
                    FirstName = person.FirstName,
                    MiddleName = person.MiddleName,
                    LastName = person.LastName,
                    Suffix = person.Suffix ?? null,
                    PreferredName = person.AkaFirstName ?? null,
                    PreviousLastName = person.MaidenName ?? null,
                    Address = AddressCreator.CreateAddress(person.Address1),
                    PreviousAddress = previousIcAddress,
                    BirthDate = DateHelper.StandardDateFormat(person.Birthdate),
                    Gender = person.Gender?.Name ?? null,
                    MaritalStatus = person.MaritalStatus?.Name ?? null,
                    PrimaryLanguage = primaryLanguage,
                    DetailedRaces = GetRaces(objectContext, person.PersonUid),
                    DetailedEthnicities = GetEthnicities(objectContext, person.PersonUid),
                    DeceasedDate = deceasedDate,
                    PatientIdentifier = person.PatientPerson?.ExternalID,
                    BusinessPhone = FieldUtilities.GetPhoneOffice(person)?.PhoneNumber?.ToString(),
                    PersonalPhone = FieldUtilities.GetPhoneHome(person)?.PhoneNumber?.ToString(),
                    MobilePhone = FieldUtilities.GetPhoneSms(person)?.PhoneNumber?.ToString(),
                    PersonalEmail = person.Email1 ?? person.Email2,
                    VendorModifyDate = DateHelper.StandardDateFormat(DateTime.Now),
                    VendorPracticeId = _vendorPracticeIdService.VendorPracticeId()
                };

                // These three fields are derived from values already set in the initializer, so
                // they must run after it. When the person has no race or ethnicity links,
                // DetailedRaces and DetailedEthnicities are null.
                payload.IsDeceased = deceasedDate != null;
                payload.Races = TranscodedTerm.ArrayOfFirstItem(payload.DetailedRaces);
                payload.EthnicGroup = TranscodedTerm.FirstItem(payload.DetailedEthnicities);

                result = new PayloadContext(icProcessorDto)
                {
                    MessageObjectId = person.PersonUid,
                    DiagnosticMessage = CreateDiagnosticMessage(person),
                    Payload = payload
                };

                // Registers the person uid under this message name with the "Patient" label on the
                // context.
                result.AddTransactedIdentifier(result.MessageName, "Patient", person.PersonUid);
            }

            return result;
        }

        /// <summary>
        /// Returns null on empty input or when the base Send returns null. Otherwise it returns the
        /// base context unchanged. The result objects built by the handlers are discarded here, so
        /// only their logging affects anything.
        /// </summary>
        public override PayloadContext Send(IcProcessorDto processorDto, string parameters, bool updateTransactedRow = false)
        {
            if(processorDto == null || string.IsNullOrEmpty(parameters))
                return default;

            var result = base.Send(processorDto, parameters, updateTransactedRow);
            if (result == null)
                return default;

            if(result.SendResult != SendResponseResultType.Success)
                ProcessSendError(result);
            else
                ProcessSendSuccess(result);

            return result;
        }

        /// <summary>
        /// Unlike Send, this passes true for updateTransactedRow and returns the handler's result
        /// together with the context. Empty input or a null context yields a failed result with a
        /// null context.
        /// </summary>
        public (PayloadContext context, IcSaveIndividualPersonOnDemandResult result) SendOnDemand(
            IcProcessorDto icProcessorDto,
            string parameters)
            {
            if (icProcessorDto == null || string.IsNullOrEmpty(parameters))
                return (null, new IcSaveIndividualPersonOnDemandResult
                {
                    IsSuccess = false,
                    TryAgainLater = false,
                    ErrorMessage = "SaveIndividualPerson call failed due to empty processor or parameters."
                });

            var context = base.Send(icProcessorDto, parameters, true);
            if (context == null)
                return (null, new IcSaveIndividualPersonOnDemandResult { IsSuccess = false, ErrorMessage = "SaveIndividualPerson call failed, no active person found." });

            // Any SendResult other than Success, such as TryAgainLater or NotAuthorized, goes to
            // ProcessSendError.
            var result = context.SendResult == SendResponseResultType.Success
                ? ProcessSendSuccess(context)
                : ProcessSendError(context);

            return (context, result);
        }

        /// <summary>
        /// Produces text such as "PatientID(E1) Name(Last, First)". When the person has no linked
        /// patient, the id part is empty: "PatientID() Name(Last, First)".
        /// </summary>
        private static string CreateDiagnosticMessage(Person person)
        {
            return $"PatientID({person.PatientPerson?.ExternalID}) Name({person.LastName}, {person.FirstName})";
        }

        /// <summary>
        /// Deserializes RawReturn into the portal's response. A true Success returns immediately. A
        /// false Success is logged and returned as a failure that carries the portal's own error
        /// message in ErrorDetails.
        /// </summary>
        private IcSaveIndividualPersonOnDemandResult ProcessSendSuccess(PayloadContext payloadContext)
        {
            try
            {
                var response = ConvertToDto<SaveIndividualPersonOnDemandResponse>(payloadContext.RawReturn);

                if (response.Success)
                    return new IcSaveIndividualPersonOnDemandResult
                    {
                        IsSuccess = response.Success
                    };

                Logger.Instance().ErrorFormat("{0} Failed {1} IsSuccess: {2} {3}",  InstanceId, payloadContext.DiagnosticMessage, response.Success, response.ErrorMessage);

                return new IcSaveIndividualPersonOnDemandResult
                {
                    IsSuccess = response.Success,
                    ErrorMessage = "New Dralano patient did not save successfully to Premium Portal.",
                    ErrorDetails = response.ErrorMessage
                };
            }
            catch(Exception ex) when (ex is ArgumentException || ex is JsonException)
            {
                Logger.Instance().Error(InstanceId + " SaveIndividualPersonOnDemandResponse Error", ex);

                return new IcSaveIndividualPersonOnDemandResult
                {
                    IsSuccess = false,
                    ErrorMessage = "New Dralano patient did not save successfully to Premium Portal.",
                    ErrorDetails = "Exception: " + ex.Message
                };
            }
        }
        /// <summary>
        /// Maps a non-success send outcome to a result. Only TryAgainLater is marked retryable and
        /// reaches the log call. NotAuthorized and every other outcome return directly from the
        /// switch with the raw reply as ErrorDetails, and so skip the log.
        /// </summary>
        private IcSaveIndividualPersonOnDemandResult ProcessSendError(PayloadContext payloadContext)
        {
            IcSaveIndividualPersonOnDemandResult response;

            switch (payloadContext.SendResult)
            {
                case SendResponseResultType.TryAgainLater:
                {
                    response = new IcSaveIndividualPersonOnDemandResult
                    {
                        IsSuccess = false,
                        TryAgainLater = true,
                        ErrorMessage = "Portal not available, try again later."
                    };

                    break;
                }
                case SendResponseResultType.NotAuthorized:
                {
                    return new IcSaveIndividualPersonOnDemandResult
                    {
                        IsSuccess = false,
                        TryAgainLater = false,
                        ErrorMessage = "Not authorized, unable to validate that new Dralano patient was saved by Premium Portal.",
                        ErrorDetails = payloadContext.RawReturn
                    };
                }
                default:
                {
                    return new IcSaveIndividualPersonOnDemandResult
                    {
                        IsSuccess = false,
                        TryAgainLater = false,
                        ErrorMessage = "Unable to validate that new Dralano patient was saved by Premium Portal.",
                        ErrorDetails = payloadContext.RawReturn
                    };
                }
            }

            // Reached only through the break in the TryAgainLater case.
            Logger.Instance().ErrorFormat("{0} Failed {1} TryAgainLater: {2} ErrorMessage: {3}",  InstanceId, payloadContext.DiagnosticMessage, response.TryAgainLater, response.ErrorMessage);

            return response;
        }
        /// <summary>
        /// Returns null rather than an empty array when the person has no race links. Otherwise the
        /// links are sorted by DisplayOrder and each race row is looked up by uid, one query per
        /// link. For example, links with DisplayOrder 2 and 1 produce a result whose first element
        /// is the race linked at order 1.
        /// </summary>
        private static TranscodedTerm[] GetRaces(ObjectContext objectContext, Guid personUid)
        {
            var personRaceMap = new RelPersonRaceFactory(objectContext).Find("PersonUid = {0}", personUid);

            if (personRaceMap == null || personRaceMap.Count == 0)
                return default;

            var personRaces = personRaceMap.OrderBy(r => r.DisplayOrder).ToArray();
            var raceFactory = new ListRaceFactory(objectContext);

            var result = new TranscodedTerm[personRaces.Length];

            for (var i = 0; i < personRaces.Length; i++)
            {
                var race = raceFactory.FindFirst("RaceUid = {0}", personRaces[i].RaceUid);
                // Each term pairs the race's ANSI code with its display name, keeping the sorted
                // link order.
                result[i] = new TranscodedTerm(race.ANSICode, race.Name);
            }

            return result;
        }
        /// <summary>
        /// Same scheme as GetRaces: null when there are no links, otherwise ethnicities sorted by
        /// DisplayOrder, one lookup per link, each mapped to its ANSI code and name.
        /// </summary>
        private static TranscodedTerm[] GetEthnicities(ObjectContext objectContext, Guid personUid)
        {
            var personEthnicityMap = new RelPersonEthnicityFactory(objectContext).Find("PersonUid = {0}", personUid);

            if (personEthnicityMap == null || personEthnicityMap.Count == 0)
                return default;

            var personEthnicity = personEthnicityMap.OrderBy(e => e.DisplayOrder).ToArray();
            var ethnicityFactory = new ListEthnicityFactory(objectContext);

            var result = new TranscodedTerm[personEthnicity.Length];

            for (var i = 0; i < personEthnicity.Length; i++)
            {
                var ethnicity = ethnicityFactory.FindFirst("EthnicityUid = {0}", personEthnicity[i].EthnicityUid);
                result[i] = new TranscodedTerm(ethnicity.ANSICode, ethnicity.Name);
            }

            return result;
        }
    }
}
