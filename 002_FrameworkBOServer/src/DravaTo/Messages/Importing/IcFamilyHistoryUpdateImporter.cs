/*
 * Imports a family-history update received as JSON. Import deserializes the payload, validates it
 * through the family-history message creator, and takes the person id from the validation result.
 * It creates and saves the message only when validation succeeded and that id is present. Import
 * returns true only after the save, and false for unreadable JSON or any validation outcome
 * without a person.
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
    public class IcFamilyHistoryUpdateImporter : IIcMessageUpdateImporter, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        private readonly IFamilyHistoryUpdateMessageCreator _familyHistoryUpdateMessageCreator;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IInteliChartLogger _logger;

        /// <summary>
        /// Fixed identifier exposed through IServiceInstanceWithInstanceId.
        /// </summary>
        public string InstanceId => "FamilyHistoryUpdateImporter";

        public IcFamilyHistoryUpdateImporter(IAppServerDbContext dbContextProvider, 
            IFamilyHistoryUpdateMessageCreator familyHistoryUpdateMessageCreator,
            IInteliChartLogger logger)
        {
            this._familyHistoryUpdateMessageCreator = familyHistoryUpdateMessageCreator;
            this._dbContextProvider = dbContextProvider;
            this._logger = logger;
        }

        public bool Import(string importedJson)
        {
            FamilyHistoryUpdateDto updateDto = this.ConvertToDto(importedJson);
            if (updateDto == null)
            {
                return false;
            }

            // Disposing the context at the end of this block discards unsaved work on every
            // failure path.
            using (ObjectContext oc = (ObjectContext)this._dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                UpdateValidationResult validationResult = this._familyHistoryUpdateMessageCreator.Validate(oc, updateDto);
                // The person to attach the message to comes from validation, not from the JSON, so
                // a DTO that passes validation without a PersonId update id is still refused.
                Guid? patientUid = validationResult.GetUpdatedId(VendorUpdateIdType.PersonId);
                if (validationResult.IsSuccess && patientUid.HasValue)
                {
                    this._familyHistoryUpdateMessageCreator.CreateMessage(oc, patientUid.Value, updateDto);
                    // The single save here persists whatever CreateMessage added. An exception
                    // from either call propagates out of Import, and nothing is saved.
                    oc.SaveChanges(true);
                    return true;
                }

                this._logger.Instance().Error($"FamilyHistoryUpdateImporter.Import Error {validationResult.ResultMessage}");
            }

            return false;
        }

        /// <summary>
        /// ArgumentException, including the one raised for a null string, and JsonException are
        /// logged with the raw JSON and turned into null. Other exceptions propagate.
        /// </summary>
        private FamilyHistoryUpdateDto ConvertToDto(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<FamilyHistoryUpdateDto>(json);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is JsonException)
            {
                this._logger.Instance().Error($"IcFamilyHistoryUpdateImporter Unable to deserialize received {json}");
            }

            return null;
        }
    }
}
