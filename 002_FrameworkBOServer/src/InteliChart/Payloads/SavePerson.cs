/*
 * Builds demographic save messages for patients that the inherited out-of-date query returns.
 * CreatePayloads fetches the Patient_OutOfDate_DTO list along with the result details, then passes
 * the list to the inherited MapAndAddPayloads. MapAndAddPayload turns one record into a
 * SavePersonDto, reading race and ethnicity rows through an ObjectContext opened for that record.
 * CreateAndAddPayloadFailure instead adds a rejected context that has no payload. Both paths add
 * one PayloadContext per record to srd.PayloadContexts, tagged with the message name, the kind
 * "Patient" and the person uid.
 */
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Extensions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Linq;
using Neo.Framework;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SavePerson
        : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads
    {
        /// <summary>
        /// Supplies the VendorPracticeId set on each payload; it is asked again for every record
        /// and not cached here.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SavePerson(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IVendorPracticeIdService vendorPracticeIdService,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        /// <summary>
        /// Handles a record whose DTO could not be built: it keeps the same object id and
        /// transacted identifier as a normal save, but has a null payload and a local rejection
        /// with fixed text.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(
            IcProcessorDto icProcessorDto,
            IcDeleteProcessorDto icDeleteProcessorDto,
            InteliChartSendResultDetails srd,
            T viewObject)
        {
            Patient_OutOfDate_DTO patient = viewObject as Patient_OutOfDate_DTO;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = patient.PersonUid, // Save exception
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null,
            };

            // The same message name, kind and uid are used on the success path, so a failed record
            // carries the identifier a successful one would have.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", patient.PersonUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(
            IcProcessorDto icProcessorDto,
            IcDeleteProcessorDto icDeleteProcessorDto,
            InteliChartSendResultDetails srd,
            T viewObject)
        {
            Patient_OutOfDate_DTO patient = viewObject as Patient_OutOfDate_DTO;
            // The context is opened for each record and disposed once that record is mapped;
            // GetRaces and GetEthnicities receive it, so they must run inside this using block.
            using (ObjectContext objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                // Dates are formatted only when present, so a missing birth or death date leaves
                // BirthDate or DeceasedDate null. PersonalEmail falls back to Email2 only when
                // Email1 is null, not when it is empty. VendorModifyDate is computed from six
                // timestamps: patient, person and the four phone columns.
                var payload = new SavePersonDto
                {
                    VendorPersonId = patient.PersonUid.ToString(),
                    FirstName = patient.FirstName,
                    MiddleName = patient.MiddleName,
                    LastName = patient.LastName,
                    Suffix = patient.Suffix,
                    PreferredName = patient.AkaFirstName,
                    PreviousLastName = patient.MaidenName,
                    Address = AddressCreator.CreateAddress(patient.Address1),
                    PreviousAddress = AddressCreator.CreateAddress(patient.PreviousAddress),
                    BirthDate = patient.Birthdate.HasValue ? DateHelper.StandardDateFormat(patient.Birthdate.Value) : null,
                    Gender = patient.Gender,
                    MaritalStatus = patient.MaritalStatus,
                    PrimaryLanguage = new TranscodedTerm(patient.LanguageCode, patient.LanguageText),
                    DetailedRaces = GetRaces(objectContext, patient.PersonUid),
                    DetailedEthnicities = GetEthnicities(objectContext, patient.PersonUid),
                    DeceasedDate = patient.DeathDate.HasValue ? DateHelper.StandardDateFormat(patient.DeathDate.Value) : null,
                    PatientIdentifier = patient.ExternalID,
                    BusinessPhone = patient.GetPhoneOffice(),
                    PersonalPhone = patient.GetPhoneHome(),
                    MobilePhone = patient.GetPhoneSms(),
                    PersonalEmail = patient.Email1 ?? patient.Email2,
                    VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                    VendorModifyDate = DateHelper.MostRecentToStandardFormat(
                        patient.PatientLastModifiedDate,
                        patient.PersonLastModifiedDate,
                        patient.Phone1LastModifiedDate,
                        patient.Phone2LastModifiedDate,
                        patient.Phone3LastModifiedDate,
                        patient.Phone4LastModifiedDate),
                };

                // These steps run after the initializer because they read DeceasedDate,
                // DetailedRaces and DetailedEthnicities from the finished payload; IsDeceased is
                // true exactly when a DeceasedDate was produced.
                payload.IsDeceased = (payload.DeceasedDate != null);
                payload.Races = TranscodedTerm.ArrayOfFirstItem(payload.DetailedRaces);
                payload.EthnicGroup = TranscodedTerm.FirstItem(payload.DetailedEthnicities);

                var payloadContext = new PayloadContext(icProcessorDto)
                {
                    MessageObjectId = patient.PersonUid, // Save Person Message
                    DiagnosticMessage = CreateDiagnosticMessage(patient),
                    Payload = payload,
                };

                payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", patient.PersonUid);
                srd.PayloadContexts.Add(payloadContext);
            }
        }

        /// <summary>
        /// Returns srd without calling MapAndAddPayloads when the query gives null or an empty
        /// list.
        /// </summary>
        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            (var patients, InteliChartSendResultDetails srd) = GetOutOfDateList<Patient_OutOfDate_DTO>(icProcessorDto);

            if (patients == null || 0 == patients.Count)
            {
                return srd;
            }

            // The delete DTO is passed as null; none of the overrides in this class read that
            // argument.
            MapAndAddPayloads(icProcessorDto, null, srd, patients);
            return srd;
        }

        private static string CreateDiagnosticMessage(Patient_OutOfDate_DTO patient)
        {
            // A null field leaves its brackets empty, e.g. a null ExternalID gives "PatientID()
            // Name(...)".
            return $"PatientID({patient.ExternalID}) Name({patient.LastName}, {patient.FirstName})";
        }

        /// <summary>
        /// Returns the person's race terms ordered by DisplayOrder, or null rather than an empty
        /// array when there are no race rows. Each relation row costs one more ListRaceFactory
        /// lookup by RaceUid, so a person with three races makes four queries.
        /// </summary>
        private static TranscodedTerm[] GetRaces(ObjectContext objectContext, Guid personUid)
        {
            var relPersonRaces = new RelPersonRaceFactory(objectContext).Find("PersonUid = {0}", personUid);

            if (relPersonRaces == null || relPersonRaces.Count == 0)
            {
                return null;
            }

            var orderedRaces = relPersonRaces
                .OrderBy(r => r.DisplayOrder)
                .ToArray();

            var raceFactory = new ListRaceFactory(objectContext);
            // The array is sized to the relation rows, so slot i holds the term for the i-th race
            // in display order.
            var transcodedTerms = new TranscodedTerm[orderedRaces.Length];

            for (var i = 0; i < orderedRaces.Length; i++)
            {
                var race = raceFactory.FindFirst("RaceUid = {0}", orderedRaces[i].RaceUid);

                // Each term pairs the race's ANSICode with its Name.
                transcodedTerms[i] = new TranscodedTerm(race.ANSICode, race.Name);
            }

            return transcodedTerms;
        }

        /// <summary>
        /// Follows the same shape as GetRaces, over ethnicity relations and ListEthnicityFactory
        /// lookups, and returns null when the person has no ethnicity rows.
        /// </summary>
        private static TranscodedTerm[] GetEthnicities(ObjectContext objectContext, Guid personUid)
        {
            var relPersonEthnicities = new RelPersonEthnicityFactory(objectContext).Find("PersonUid = {0}", personUid);

            if (relPersonEthnicities == null || relPersonEthnicities.Count == 0)
            {
                return null;
            }

            var orderedEthnicities = relPersonEthnicities
                .OrderBy(e => e.DisplayOrder)
                .ToArray();

            var ethnicityFactory = new ListEthnicityFactory(objectContext);
            var transcodedTerms = new TranscodedTerm[orderedEthnicities.Length];

            for (var i = 0; i < orderedEthnicities.Length; i++)
            {
                var ethnicity = ethnicityFactory.FindFirst(
                    "EthnicityUid = {0}",
                    orderedEthnicities[i].EthnicityUid);

                transcodedTerms[i] = new TranscodedTerm(ethnicity.ANSICode, ethnicity.Name);
            }

            return transcodedTerms;
        }
    }
}
