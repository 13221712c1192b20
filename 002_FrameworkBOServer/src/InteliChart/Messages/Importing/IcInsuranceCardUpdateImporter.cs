/*
 * Imports one insurance card update from JSON text. The text is turned into an
 * IcInsuranceCardInfoDto, a PayloadContext is built with fixed names, and the message creator
 * writes the update on a fresh object context. Changes are saved only when the creator reports
 * success. If deserialization or creation fails, the method logs an error and returns false, and
 * the context is disposed unsaved.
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
    public class IcInsuranceCardUpdateImporter : IIcMessageUpdateImporter
    {
        private readonly IInsuranceCardUpdateMessageCreator _insuranceCardUpdateMessageCreator;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IInteliChartLogger _logger;

        /// <summary>
        /// Fixed identifier of this importer; the factory looks importers up by an instance id
        /// string.
        /// </summary>
        public string InstanceId => "InsuranceCardUpdateImporter";

        public IcInsuranceCardUpdateImporter(
            IAppServerDbContext dbContextProvider,
            IInsuranceCardUpdateMessageCreator insuranceCardUpdateMessageCreator,
            IInteliChartLogger logger)
        {
            _insuranceCardUpdateMessageCreator = insuranceCardUpdateMessageCreator;
            _dbContextProvider = dbContextProvider;
            _logger = logger;
        }

        public bool Import(string importedJson)
        {
            var dto = ConvertToDto(importedJson);

            if (dto == null)
            {
                // Input that could not be deserialized stops here, before any database context is
                // opened.
                return false;
            }

            // All three fields carry this importer's name in place of a directory, category and
            // message name.
            var payloadContext =
                new PayloadContext(new IcProcessorDto
                {
                    WebApiDirectory = "InsuranceCardUpdateImporter",
                    MessageCategory = "InsuranceCardUpdateImporter",
                    MessageName = "InsuranceCardUpdateImporter"
                });

            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                if (_insuranceCardUpdateMessageCreator.Create(objectContext, payloadContext, dto, true))
                {
                    // The save happens only in the success branch, so a failed creation leaves
                    // nothing stored.
                    objectContext.SaveChanges();
                    return true;
                }
                else
                {
                    _logger.Instance().Error("InsuranceCardUpdateImporter.Import failed.");
                    return false;
                }
            }
        }

        private IcInsuranceCardInfoDto ConvertToDto(string json)
        {
            try
            {
                // A null argument raises ArgumentNullException, which is an ArgumentException and
                // so is caught below. The JSON text "null" deserializes to null without throwing.
                // Both cases reach Import as null and give false.
                return JsonConvert.DeserializeObject<IcInsuranceCardInfoDto>(json);
            }
            catch (Exception ex) when(ex is ArgumentException || ex is JsonException)
            {
                // JsonException includes "Unexpected character encountered while parsing"
                _logger.Instance().Error("InsuranceCardUpdateImporter Unable to deserialize received " +
                                         json);
                return null; // If it's not JSON we cant move forward
            }
        }
    }
}
