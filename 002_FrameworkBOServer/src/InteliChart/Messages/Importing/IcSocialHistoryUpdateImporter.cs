/*
 * Imports one social history update from JSON. The text becomes a SocialHistoryUpdateDto, and the
 * creator's Validate call checks it on a fresh object context and reports the person it applies
 * to. The message is created and the context saved only when validation succeeds and a person id
 * is present. Any other outcome logs the result message and returns false, leaving the context
 * unsaved when it is disposed.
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
    public class IcSocialHistoryUpdateImporter : IIcMessageUpdateImporter
    {
        private readonly ISocialHistoryUpdateMessageCreator _socialHistoryUpdateMessageCreator;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IInteliChartLogger _logger;

        /// <summary>
        /// Fixed identifier of this importer, matched against the requested instance id.
        /// </summary>
        public string InstanceId => "SocialHistoryUpdateImporter";

        public IcSocialHistoryUpdateImporter(
            IAppServerDbContext dbContextProvider,
            ISocialHistoryUpdateMessageCreator socialHistoryUpdateMessageCreator,
            IInteliChartLogger logger)
        {
            _socialHistoryUpdateMessageCreator = socialHistoryUpdateMessageCreator;
            _dbContextProvider = dbContextProvider;
            _logger = logger;
        }

        public bool Import(string importedJson)
        {
            var dto = ConvertToDto(importedJson);

            if (dto == null)
            {
                // Input that could not be deserialized returns false before any context is opened.
                return false;
            }

            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                var result = _socialHistoryUpdateMessageCreator.Validate(objectContext, dto);
                // The person id is fetched before the success check; it only matters when
                // IsSuccess is also true.
                var personId = result.GetUpdatedId(VendorUpdateIdType.PersonId);

                // Both conditions are needed because CreateMessage is given personId.Value, which
                // requires a value.
                if (result.IsSuccess && personId.HasValue)
                {
                    _socialHistoryUpdateMessageCreator.CreateMessage(objectContext, personId.Value, dto);

                    // The save comes after CreateMessage, so the message is stored before success
                    // is reported.
                    objectContext.SaveChanges();
                    return true;
                }
                else
                {
                    _logger.Instance().Error("SocialHistoryUpdateImporter.Import Error " + result.ResultMessage);
                    return false;
                }
            }
        }

        private SocialHistoryUpdateDto ConvertToDto(string json)
        {
            try
            {
                // Null input (ArgumentNullException) and text that is not JSON are logged with the
                // raw text and return null, which makes Import return false.
                return JsonConvert.DeserializeObject<SocialHistoryUpdateDto>(json);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is JsonException)
            {
                // JsonException includes "Unexpected character encountered while parsing"
                _logger.Instance().Error("IcSocialHistoryUpdateImporter Unable to deserialize received " + json);
                return null;  // If it's not JSON we cant move forward
            }
        }
    }
}
