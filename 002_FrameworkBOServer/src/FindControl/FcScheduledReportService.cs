/*
 * Handles scheduled reports, which are stored as JobSchedule rows but listed through a stored
 * procedure. Because the base is StoredProcedureFindControlService, create and update receive a
 * raw JObject and convert it to FcScheduledReportDto. They validate it, map it onto a new or found
 * JobSchedule, and save. They then reload the listing row through GetScheduledReport by the
 * schedule uid and return it as a search result. GetItem and UpdateItem return a failure naming
 * the service type when no JobSchedule has the key.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json.Linq;
using System;

namespace FrameworkBO.Server.FindControl
{
    public class FcScheduledReportService : StoredProcedureFindControlService
    {
        /// <summary>
        /// Writes DTO values onto an existing JobSchedule on both create and update.
        /// </summary>
        private readonly IAutoTypeMapper<FcScheduledReportDto, JobSchedule> _dtoToEntityJobScheduleMapper;
        /// <summary>
        /// Used only by GetItem to return the stored schedule as a DTO.
        /// </summary>
        private readonly IAutoTypeMapper<JobSchedule, FcScheduledReportDto> _entityToDtoJobScheduleMapper;

        public FcScheduledReportService(FindControlBaseServiceDependencies dependencies,
            IAutoTypeMapper<FcScheduledReportDto, JobSchedule> dtoToEntityJobScheduleMapper,
            IAutoTypeMapper<JobSchedule, FcScheduledReportDto> entityToDtoJobScheduleMapper) : base(dependencies)
        {
            _dtoToEntityJobScheduleMapper = dtoToEntityJobScheduleMapper;
            _entityToDtoJobScheduleMapper = entityToDtoJobScheduleMapper;
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var jobScheduleFactory = new JobScheduleFactory(objectContext);
            var scheduledReportFactory = new FindScheduledReportFactory(objectContext);

            var jobSchedule = jobScheduleFactory.FindObject(itemPk);
            if (jobSchedule == null)
            {
                // The message uses the runtime type name, so from this class it reads
                // "FcScheduledReportService not found".
                return CommandResult.Failure<JObject>($"{GetType().Name} not found");
            }

            return JObject.FromObject(_entityToDtoJobScheduleMapper.Map(jobSchedule));
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, JObject modifyItemDto)
        {
            // The typed DTO is used for mapping, while validation below checks the JObject form of
            // the request.
            var createItemDto = modifyItemDto.ToObject<FcScheduledReportDto>();
            // An empty Guid is the key during validation because no schedule exists yet; failures
            // return before any entity is created.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), FindControlBehavior, new Guid());
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var defaultColumnsConfigDto = GetDefaultColumnsConfigDto();

            var factory = new JobScheduleFactory(objectContext);
            var jobSchedule = factory.CreateObject();

            // The mapper fills the created schedule and returns the entity whose JobScheduleUid is
            // used for the reload.
            var entityItem = _dtoToEntityJobScheduleMapper.Map(createItemDto, jobSchedule);

            objectContext.SaveChanges();

            // After create the row is reloaded through the stored procedure, as update does.
            var scheduledReport = objectContext.GetObject<FindScheduledReport>("GetScheduledReport", entityItem.JobScheduleUid.ToString());

            return ConvertToSearchResultJObject(scheduledReport, defaultColumnsConfigDto);
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, JObject modifyItemDto)
        {
            var updateItemDto = modifyItemDto.ToObject<FcScheduledReportDto>();
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), FindControlBehavior, itemPk);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var defaultColumnsConfigDto = GetDefaultColumnsConfigDto();

            var factory = new JobScheduleFactory(objectContext);
            // A missing schedule is reported as a failure here instead of reaching the mapper with
            // null.
            var jobSchedule = factory.FindObject(itemPk);
            if (jobSchedule == null)
            {
                return CommandResult.Failure<JObject>($"{GetType().Name} not found");
            }

            var entityItem = _dtoToEntityJobScheduleMapper.Map(updateItemDto, jobSchedule);

            // SaveChanges runs before the stored procedure reads the row by uid, so the reply
            // shows the values just mapped.
            objectContext.SaveChanges();

            var scheduledReport = objectContext.GetObject<FindScheduledReport>("GetScheduledReport", entityItem.JobScheduleUid.ToString());

            return ConvertToSearchResultJObject(scheduledReport, defaultColumnsConfigDto);
        }
    }
}
