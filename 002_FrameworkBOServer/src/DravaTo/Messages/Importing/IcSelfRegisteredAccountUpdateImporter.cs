/*
 * Handles a self-registration payload received as JSON. Import deserializes it and fills
 * PatientMatchTargets from the account's birth date, names and zip. It then asks the
 * self-registered-account service for candidate patients, resolves the first candidate to a
 * Patient, and creates one message linked to that patient's PersonUid or to Guid.Empty. The
 * message is created and saved whether or not a patient matched, so Import returns false only when
 * the payload or its account part is missing.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using Newtonsoft.Json;
using Neo.Core;
using System;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using FrameworkBO.Server.InteliChart.Infrastructure;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util.ServiceUtils;



namespace FrameworkBO.Server.InteliChart.Messages.Importing
{
    /// <summary>
    /// Receives a self registered account in json, looks for a matching active patient
    /// and creates a message that lands in the inbox so that the administrator can review the details in the message.
    /// </summary>
    public class IcSelfRegisteredAccountUpdateImporter : IIcMessageUpdateImporter, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Used only to log deserialization failures.
        /// </summary>
        private readonly IInteliChartLogger _logger;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly INewSelfRegisteredAccountUpdateMessageCreator _selfRegisteredAccountMessageCreator;
        private readonly INewSelfRegisteredAccountService _selfRegisteredAccountService;

        public string InstanceId => "SelfRegistrationUpdateImporter";

        public IcSelfRegisteredAccountUpdateImporter(IAppServerDbContext dbContextProvider, INewSelfRegisteredAccountUpdateMessageCreator selfRegisteredAccountMessageCreator, IInteliChartLogger logger, INewSelfRegisteredAccountService selfRegisteredAccountService)
        {
            this._logger = logger;
            this._dbContextProvider = dbContextProvider;
            this._selfRegisteredAccountMessageCreator = selfRegisteredAccountMessageCreator;
            this._selfRegisteredAccountService = selfRegisteredAccountService;
        }

        public bool Import(string importedJson)
        {
            NewSelfRegistrationDto newSelfRegistrationDto = this.ConvertToDto(importedJson);
            // The null-conditional covers both an unreadable payload and one without
            // InteliChartAccountDto. Either case returns false before any context is opened.
            if (newSelfRegistrationDto?.InteliChartAccountDto == null)
            {
                return false;
            }

            // Filled from the tuple returned by FindPatient inside the context block below.
            IEntityObjectList<ViewFindPatient> viewFindPatient;

            Patient patient = null;

            CommandResult commandResult = null;

            PatientMatchTargets patientMatchTargets = new PatientMatchTargets();

            // Matching uses only these five account fields; the account's other fields play no
            // part in finding a patient.
            patientMatchTargets.KeyValuePairs["BirthDate"] = newSelfRegistrationDto.InteliChartAccountDto.BirthDate;
            patientMatchTargets.KeyValuePairs["LastName"] = newSelfRegistrationDto.InteliChartAccountDto.LastName;
            patientMatchTargets.KeyValuePairs["FirstName"] = newSelfRegistrationDto.InteliChartAccountDto.FirstName;
            patientMatchTargets.KeyValuePairs["MiddleName"] = newSelfRegistrationDto.InteliChartAccountDto.MiddleName;
            patientMatchTargets.KeyValuePairs["Zip"] = newSelfRegistrationDto.InteliChartAccountDto.Zip;

            // Matching, message creation and the save all share this one context, which is
            // disposed on return or on an exception.
            using (ObjectContext oc = (ObjectContext)this._dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {

                // Stays Guid.Empty when no match is found, and the message is then created without
                // a patient.
                Guid id = Guid.Empty;

                (commandResult, viewFindPatient) = this._selfRegisteredAccountService.FindPatient(oc, patientMatchTargets);

                // A failed command result, a null list or an empty list all skip this block and
                // leave id as Guid.Empty. The command result is not inspected any further.
                if (commandResult.IsSuccess && viewFindPatient != null && viewFindPatient.Count > 0)
                {

                    // Only the first match is used; one found only by the soft-deleted search is
                    // still returned here.
                    patient = new PatientFactory(oc).FindFirst("PersonUid = {0}", viewFindPatient[0].PersonUid);

                    // The view row's PersonUid is looked up again through PatientFactory, so a row
                    // whose patient cannot be loaded also leaves id empty.
                    if (patient != null)
                    {
                        id = patient.PersonUid;
                    }
                }

                // Reached on every path out of the lookup, so an unmatched registration still
                // produces a message for review.
                this._selfRegisteredAccountMessageCreator.CreateMessage(oc, null, newSelfRegistrationDto, id, "");
                            
                // Saving commits the new message. An exception from CreateMessage or SaveChanges
                // propagates instead of returning a value.
                oc.SaveChanges(true);

                return true;
            }
        }

        /// <summary>
        /// A null string raises ArgumentNullException and malformed text raises JsonException; both
        /// are logged with the raw JSON and become null. Any other exception propagates to the
        /// caller of Import.
        /// </summary>
        private NewSelfRegistrationDto ConvertToDto(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<NewSelfRegistrationDto>(json);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is JsonException)
            {
                this._logger.Instance().Error($"IcSelfRegisteredAccountUpdateImporter Unable to deserialize received {json}");
            }

            return null;
        }
    }
}
