/*
 * Serves the find control for account responsible parties as a read-only item service. GetItem
 * loads one AccountResponsibleParty by key, and MapEntityItemToDto copies its own fields into a
 * DTO, then attaches a mapped Corporation or Person when one is present. Zip codes on those
 * addresses are turned into zip keys through FcListZipService, and a person's employer links are
 * flattened into FcPersonEmployerDto rows. Create and update are not supported and return a
 * failure naming the find control. Column configuration for validation always uses the fixed
 * Person and Corporation structure list built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using Neo;
using Neo.Core;
using Newtonsoft.Json.Linq;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.Common;
using FrameworkBO.Server.Util;

namespace FrameworkBO.Server.FindControl
{
    public class FcResponsiblePartyService : FindControlTypedBase<FcAccountResponsiblePartyDto>
    {
        /// <summary>
        /// Maps a related Corporation entity into the nested corporation DTO; used only when the
        /// party has a corporation.
        /// </summary>
        private readonly IAutoTypeMapper<Corporation, FcCorporationDto> _corporationMapper;
        /// <summary>
        /// Converts the fuzzy start and end dates of each employer link.
        /// </summary>
        private readonly IAutoTypeMapper<TimeFrame, TimeFrameTypeDto> _timeFrameMapper;
        /// <summary>
        /// Turns a zip code's text into its zip key for each address copied into the DTO.
        /// </summary>
        private readonly FcListZipService _fcListZipService;
        /// <summary>
        /// Builds the nested person DTO, including its addresses.
        /// </summary>
        private readonly FcPersonService _fcPersonService;
        /// <summary>
        /// Fixed list passed to validation in place of any list a caller supplies; it names the
        /// related business objects and the find control id paired with each.
        /// </summary>
        private readonly List<ObjectIncludedInStructure> _objectIncludedInStructure;

        public FcResponsiblePartyService(
            FindControlBaseServiceDependencies dependencies,
            FcListZipService fcListZipService,
            FcPersonService fcPersonService,
            IAutoTypeMapper<Corporation, FcCorporationDto> corporationMapper,
            IAutoTypeMapper<TimeFrame, TimeFrameTypeDto> timeFrameMapper
            ) : base(dependencies)
        {
            _fcListZipService = fcListZipService;
            _fcPersonService = fcPersonService;

            _corporationMapper = corporationMapper;
            _timeFrameMapper = timeFrameMapper;

            // Person and Corporation match the two navigations that MapEntityItemToDto expands.
            _objectIncludedInStructure =
                new List<ObjectIncludedInStructure>()
                {
                    new ObjectIncludedInStructure{BusinessObjectName = "Person", FindControlId = "ViewFindPerson", UseNameInValidationStructure = true},
                    new ObjectIncludedInStructure{BusinessObjectName = "Corporation", FindControlId = "ViewCorporation", UseNameInValidationStructure = true},
                };
        }

        /// <summary>
        /// Ignores both optional arguments: requiredByDefault is always sent as null, and the
        /// caller's structure list is replaced by the constructor's Person/Corporation list.
        /// </summary>
        public override FindControlValidationConfigDto GetColumnConfigWithValidationRequired(ListFindControlBehavior find, List<string> requiredByDefault = null, List<ObjectIncludedInStructure> objectsIncludedInStructure = null)
        {
            return _findControlValidationService.GetColumnConfigWithValidationRequired(find, null, _objectIncludedInStructure);
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var entityObject = new AccountResponsiblePartyFactory(objectContext).FindObject(itemPk);

            // Relies on the implicit conversion from JObject to CommandResult<JObject> to return
            // the serialized DTO.
            return (JObject.FromObject(MapEntityItemToDto(entityObject)));
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcAccountResponsiblePartyDto itemDto)
        {
            var find = FindControlBehavior;

            // Responsible parties cannot be edited through this service; the failure message
            // carries the find control's Name so the caller can tell which control refused.
            return (CommandResult.Failure<JObject>($"No UpdateItem override created for {find.Name}"));
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcAccountResponsiblePartyDto itemDto)
        {
            var find = FindControlBehavior;

            // Creation is refused the same way as updates.
            return (CommandResult.Failure<JObject>($"No CreateItem override created for {find.Name}"));
        }

        /// <summary>
        /// Builds the DTO in two stages. First it makes a flat copy of the party's own columns,
        /// with Id and AccountResponsiblePartyUid both set to the same key. Then it adds the
        /// optional Corporation and Person subtrees, each filled only when its navigation is not
        /// null.
        /// </summary>
        private FcAccountResponsiblePartyDto MapEntityItemToDto(AccountResponsibleParty entityObject)
        {
            FcAccountResponsiblePartyDto dto = new FcAccountResponsiblePartyDto();

            dto.Id = entityObject.AccountResponsiblePartyUid;
            dto.AccountResponsiblePartyUid = entityObject.AccountResponsiblePartyUid;
            dto.CalculatedPaymentAmount = entityObject.CalculatedPaymentAmount;
            dto.CollectionStatusUid = entityObject.CollectionStatusUid;
            dto.CollectionStatusExpirationDate = entityObject.CollectionStatusExpirationDate;
            dto.CollectionStatusLevelUid = entityObject.CollectionStatusLevelUid;
            dto.CorporationUid = entityObject.CorporationUid;
            dto.CycleTrigger = entityObject.CycleTrigger;
            dto.DateEnteredCollections = entityObject.DateEnteredCollections;
            dto.DateEnteredStatus = entityObject.DateEnteredStatus;
            dto.DateEnteredStatusLevel = entityObject.DateEnteredStatusLevel;
            dto.DunningLevel = entityObject.DunningLevel;
            dto.DunningOn = entityObject.DunningOn;
            dto.ExcludeFromAutomatedCollections = entityObject.ExcludeFromAutomatedCollections;
            dto.ExternalID = entityObject.ExternalID;
            dto.Inactive = entityObject.Inactive;
            dto.IsCollectionExpireDayOfMonth = entityObject.IsCollectionExpireDayOfMonth;
            dto.OverridePaymentAmount = entityObject.OverridePaymentAmount;
            dto.OverrideSufficient = entityObject.OverrideSufficient;
            dto.PaymentsLastProcessed = entityObject.PaymentsLastProcessed;
            dto.PersonUid = entityObject.PersonUid;
            dto.ScheduledPayCardExpirationMonth = entityObject.ScheduledPayCardExpirationMonth;
            dto.ScheduledPayCardExpirationYear = entityObject.ScheduledPayCardExpirationYear;
            dto.ScheduledPayCardholderName = entityObject.ScheduledPayCardholderName;
            dto.ScheduledPayCardNumberMasked = entityObject.ScheduledPayCardNumberMasked;
            dto.ScheduledPayCardTypeUid = entityObject.ScheduledPayCardTypeUid;
            dto.ScheduledPayFieldOne = entityObject.ScheduledPayFieldOne;
            dto.ScheduledPayFieldTwo = entityObject.ScheduledPayFieldTwo;
            dto.ScheduledPaymentAllowed = entityObject.ScheduledPaymentAllowed;
            dto.SendPaperlessStatements = entityObject.SendPaperlessStatements;
            dto.SendStatement = entityObject.SendStatement;

            // Corporation and Person are separate checks, so a party linked to both gets both
            // subtrees.
            if (entityObject.Corporation != null)
            {
                dto.Corporation = _corporationMapper.Map(entityObject.Corporation);

                if (entityObject.Corporation.Address != null)
                {
                    // The zip key is looked up from the entity's Zip text rather than taken from
                    // the mapper output, and it is written into the address object the mapper
                    // produced.
                    dto.Corporation.Address.ZipUid = _fcListZipService.GetZipUidByName(entityObject.Corporation.Address.Zip);
                }
            }

            if (entityObject.Person != null)
            {
                // Person mapping is delegated to FcPersonService so this subtree uses the same
                // mapping as the person find control.
                dto.Person = _fcPersonService.MapToDto(entityObject.Person);

                if (entityObject.Person.Address1 != null)
                {
                    // Address1 and Address2 are resolved separately; either may be null without
                    // affecting the other.
                    dto.Person.Address1.ZipUid = _fcListZipService.GetZipUidByName(entityObject.Person.Address1.Zip);
                }

                if (entityObject.Person.Address2 != null)
                {
                    dto.Person.Address2.ZipUid = _fcListZipService.GetZipUidByName(entityObject.Person.Address2.Zip);
                }

                var personEmployerRelation = entityObject.Person.PersonEmployerPerson;
                // With no employer links, PersonEmployerRelation is left at the DTO's default
                // instead of being set to an empty list.
                if (personEmployerRelation.Count > 0)
                {
                    dto.PersonEmployerRelation = MapPersonEmployerRelationToDto(personEmployerRelation, entityObject.Context);
                }
            }

            return dto;
        }

        /// <summary>
        /// Flattens each PersonEmployer link into one row holding both the keys and the display
        /// names, in the order the relation enumerates them.
        /// </summary>
        private List<FcPersonEmployerDto> MapPersonEmployerRelationToDto(PersonEmployerRelation personEmployerRelation, ObjectContext context)
        {
            var list = new List<FcPersonEmployerDto>();
            foreach (PersonEmployer item in personEmployerRelation)
            {
                // Employer, EmploymentStatus, Industry and Occupation are read with ?. so a
                // missing link gives a null name while its Uid is still copied. Fuzzy dates go
                // through the time-frame mapper.
                var fcPersonEmployerDto = new FcPersonEmployerDto
                {
                    PersonUid = item.PersonUid,
                    PersonName = item.Person.FullName,
                    EmployerUid = item.EmployerUid,
                    EmployerName = item.Employer?.Corporation.Name,
                    EmploymentStatusUid = item.EmploymentStatusUid,
                    EmploymentStatusName = item.EmploymentStatus?.Name,
                    IndustryUid = item.IndustryUid,
                    IndustryName = item.Industry?.Name,
                    OccupationUid = item.OccupationUid,
                    OccupationName = item.Occupation?.Name,
                    Department = item.Department,
                    DisplayOrder = item.DisplayOrder,
                    StartDate = item.StartDate,
                    EndDate = item.EndDate,
                    StartFuzzyDate = _timeFrameMapper.Map(item.StartFuzzyDate),
                    EndFuzzyDate = _timeFrameMapper.Map(item.EndFuzzyDate),
                };

                list.Add(fcPersonEmployerDto);
            }
            return list;
        }
    }
}
