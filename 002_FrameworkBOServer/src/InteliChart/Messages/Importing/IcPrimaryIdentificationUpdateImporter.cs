/*
 * Imports one primary identification update from JSON text. The text is turned into an
 * IcPrimaryIdentificationInfoDto and wrapped with a PayloadContext whose names are fixed to this
 * importer. The message creator then writes the update on an object context that this method opens
 * and disposes. True is returned, and the context saved, only when the creator reports success.
 * Both unreadable input and a failed creation are logged and return false.
 */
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
    public class IcPrimaryIdentificationUpdateImporter : IIcMessageUpdateImporter
    {
        private readonly IPrimaryIdentificationUpdateMessageCreator _primaryIdentificationUpdateMessageCreator;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IInteliChartLogger _logger;

        /// <summary>
        /// Fixed identifier of this importer, the string the factory's instance collection is
        /// searched by.
        /// </summary>
        public string InstanceId => "PrimaryIdentificationUpdateImporter";

        public IcPrimaryIdentificationUpdateImporter(
            IAppServerDbContext dbContextProvider,
            IPrimaryIdentificationUpdateMessageCreator primaryIdentificationUpdateMessageCreator,
            IInteliChartLogger logger)
        {
            _primaryIdentificationUpdateMessageCreator = primaryIdentificationUpdateMessageCreator;
            _dbContextProvider = dbContextProvider;
            _logger = logger;
        }

        public bool Import(string importedJson)
        {
            var dto = ConvertToDto(importedJson);

            if (dto == null)
            {
                // No context is opened for input that did not deserialize.
                return false;
            }

            // The payload is tagged with the importer name in all three fields, in place of a
            // directory, category and message name.
            var payloadContext =
                new PayloadContext(new IcProcessorDto
                {
                    WebApiDirectory = "PrimaryIdentificationUpdateImporter",
                    MessageCategory = "PrimaryIdentificationUpdateImporter",
                    MessageName = "PrimaryIdentificationUpdateImporter"
                });

            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                // The final argument is true on every call made from this importer.
                if (_primaryIdentificationUpdateMessageCreator.Create(objectContext, payloadContext, dto, true))
                {
                    // Saving only on success means a failed creation leaves no partial change
                    // stored.
                    objectContext.SaveChanges();
                    return true;
                }
                else
                {
                    _logger.Instance().Error("PrimaryIdentificationUpdateImporter.Import failed.");
                    return false;
                }
            }
        }

        private IcPrimaryIdentificationInfoDto ConvertToDto(string json)
        {
            try
            {
                // A null argument throws ArgumentNullException, which is an ArgumentException and
                // is caught below. JSON text "null" returns null directly. Either way Import
                // receives null and returns false.
                return JsonConvert.DeserializeObject<IcPrimaryIdentificationInfoDto>(json);
            }
            catch (Exception ex) when(ex is ArgumentException || ex is JsonException)
            {
                // JsonException includes "Unexpected character encountered while parsing"
                _logger.Instance().Error("PrimaryIdentificationUpdateImporter Unable to deserialize received " +
                                         json);
                return null; // If it's not JSON we cant move forward
            }
        }
    }
}
