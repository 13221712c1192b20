/*
 * Imports one medical history update from JSON. The text becomes a MedicalHistoryUpdateDto, and
 * the message creator validates it against the database and reports a person id. Only then is the
 * message created and saved. Validation and creation share the one object context opened in
 * Import. A result is accepted only when it succeeds and carries a person id; otherwise its result
 * message is logged and false is returned without saving.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;

namespace FrameworkBO.Server.InteliChart.Messages.Importing
{
    public class IcMedicalHistoryUpdateImporter : IIcMessageUpdateImporter
    {
        private readonly CyviRixlHistoryUpdateMessageCreator _medicalHistoryUpdateMessageCreator;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IInteliChartLogger _logger;

        /// <summary>
        /// Fixed identifier of this importer, used as the lookup key by instance id.
        /// </summary>
        public string InstanceId => "MedicalHistoryUpdateImporter";

        public IcMedicalHistoryUpdateImporter(
            IAppServerDbContext dbContextProvider,
            CyviRixlHistoryUpdateMessageCreator medicalHistoryUpdateMessageCreator,
            IInteliChartLogger logger)
        {
            _medicalHistoryUpdateMessageCreator = medicalHistoryUpdateMessageCreator;
            _dbContextProvider = dbContextProvider;
            _logger = logger;
        }

        public bool Import(string importedJson)
        {
            var dto = ConvertToDto(importedJson);

            if (dto == null)
            {
                // Input that could not be deserialized stops here, before any context is opened.
                return false;
            }

            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                var result = _medicalHistoryUpdateMessageCreator.Validate(objectContext, dto);
                // The person id is read before the success check, but it is used only when
                // IsSuccess also holds.
                var personId = result.GetUpdatedId(VendorUpdateIdType.PersonId);

                // A successful result without a person id still counts as a failure, because
                // CreateMessage takes personId.Value, which requires a value.
                if (result.IsSuccess && personId.HasValue)
                {
                    _medicalHistoryUpdateMessageCreator.CreateMessage(objectContext, personId.Value, dto);

                    // The save follows CreateMessage, so the new message is stored before true is
                    // returned.
                    objectContext.SaveChanges();
                    return true;
                }
                else
                {
                    _logger.Instance().Error("MedicalHistoryUpdateImporter.Import Error " + result.ResultMessage);
                    return false;
                }
            }
        }

        private MedicalHistoryUpdateDto ConvertToDto(string json)
        {
            try
            {
                // A null argument (ArgumentNullException) or text that is not JSON is logged with
                // the raw text and returns null, which Import turns into false.
                return JsonConvert.DeserializeObject<MedicalHistoryUpdateDto>(json);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is JsonException)
            {
                // JsonException includes "Unexpected character encountered while parsing"
                _logger.Instance().Error("IcMedicalHistoryUpdateImporter Unable to deserialize received " + json);
                return null;  // If it's not JSON we cant move forward
            }
        }
    }
}
