/*
 * Imports a demographics update received as JSON. Import deserializes it, opens a default
 * ObjectContext, and has the demographic message creator validate the DTO and supply the person
 * id. On success it creates the message and saves the context. Import returns true only after that
 * save; unreadable JSON, failed validation or a missing person id return false.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using Newtonsoft.Json;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Messages.Importing
{
    public class IcDemographicUpdateImporter : IIcMessageUpdateImporter, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        private readonly IInteliChartLogger _logger;
        private readonly IDemographicUpdateMessageCreator _demographicUpdateMessageCreator;
        private readonly IAppServerDbContext _dbContextProvider;

        /// <summary>
        /// Fixed identifier exposed through IServiceInstanceWithInstanceId.
        /// </summary>
        public string InstanceId => "DemographicUpdateImporter";

        public IcDemographicUpdateImporter(
            IAppServerDbContext dbContextProvider,
            IDemographicUpdateMessageCreator demographicUpdateMessageCreator,
            IInteliChartLogger logger)
        {
            this._demographicUpdateMessageCreator = demographicUpdateMessageCreator;
            this._dbContextProvider = dbContextProvider;
            this._logger = logger;
        }

        public bool Import(string importedJson)
        {
            DemographicsUpdateDto updateDto = this.ConvertToDto(importedJson);
            if (updateDto == null)
            {
                return false;
            }

            // The context is disposed when this block ends, whether or not anything was saved.
            using (ObjectContext oc = (ObjectContext)this._dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                UpdateValidationResult validationResult = this._demographicUpdateMessageCreator.Validate(oc, updateDto);
                // Both conditions are needed: a successful validation that reports no PersonId
                // still counts as a failure and is logged.
                Guid? patientUid = validationResult.GetUpdatedId(VendorUpdateIdType.PersonId);
                if (validationResult.IsSuccess && patientUid.HasValue)
                {
                    this._demographicUpdateMessageCreator.CreateMessage(oc, patientUid.Value, updateDto);
                    // Nothing is written before this save. If CreateMessage throws, the exception
                    // leaves Import and the context is disposed without saving.
                    oc.SaveChanges(true);
                    return true;
                }

                this._logger.Instance().Error($"IcDemographicUpdateImporter.Import Error {validationResult.ResultMessage}");
            }

            return false;
        }

        /// <summary>
        /// A null string raises ArgumentNullException and malformed text raises JsonException; both
        /// are logged with the raw JSON and become null, while any other exception propagates. The
        /// JSON literal null also deserializes to null, and Import then rejects it.
        /// </summary>
        private DemographicsUpdateDto ConvertToDto(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<DemographicsUpdateDto>(json);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is JsonException)
            {
                this._logger.Instance().Error($"IcDemographicUpdateImporter Unable to deserialize received {json}");
            }

            return null;
        }
    }
}
