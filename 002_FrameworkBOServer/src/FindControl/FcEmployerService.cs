/*
 * Serves employer records to a find control. It reads one employer and its insurance-plan links
 * into a DTO, and creates or updates an employer from a DTO. Create and update both validate the
 * DTO first, copy the employer and corporation fields onto the entity, and then write the
 * insurance-plan link rows. They save, then reload the record through the employer view so the
 * reply has the search-result shape. On the way out, the injected mappers turn corporation, plan
 * and contact entities into DTOs, and the zip service adds a zip key to each address it can.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.FindControl;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcEmployerService : FindControlTypedBase<FcEmployerDto>
    {
        /// <summary>
        /// Builds the corporation part of the DTO in MapToDto; MapToDto then reads its Address, so
        /// it must return a non-null object.
        /// </summary>
        private readonly IAutoTypeMapper<Corporation, FcCorporationDto> _corporationMapper;
        private readonly IAutoTypeMapper<InsurancePayerContact, FcInsuranceContactForEmployerDto> _insuranceContactMapper;
        private readonly IAutoTypeMapper<InsurancePlan, FcInsurancePlanForEmployerDto> _insurancePlanMapper;
        /// <summary>
        /// Turns zip text stored on an entity address into the zip key the DTO carries, in both
        /// MapToDto and MapRelEmployerInsurancePlanToDto.
        /// </summary>
        private readonly FcListZipService _fcListZipService;

        public FcEmployerService(FindControlBaseServiceDependencies dependencies, IAutoTypeMapper<Corporation, FcCorporationDto> corporationMapper, IAutoTypeMapper<InsurancePayerContact, FcInsuranceContactForEmployerDto> insuranceContactMapper, IAutoTypeMapper<InsurancePlan, FcInsurancePlanForEmployerDto> insurancePlanMapper, FcListZipService fcListZipService) : base(dependencies)
        {
            _corporationMapper = corporationMapper;
            _insuranceContactMapper = insuranceContactMapper;
            _insurancePlanMapper = insurancePlanMapper;
            _fcListZipService = fcListZipService;
        }

        /// <summary>
        /// Loads the employer by key and reads its link rows through the named relation property,
        /// then serialises the mapped DTO. The JObject is turned into the CommandResult by implicit
        /// conversion.
        /// </summary>
        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var employerObject = new EmployerFactory(objectContext).FindObject(itemPk);

            return JObject.FromObject(MapToDto(employerObject, employerObject.GetProperty<RelEmployerInsurancePlanRelation>("RelEmployerInsurancePlanCorporation")));
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcEmployerDto modifyItemDto)
        {
            var findControlBehavior = FindControlBehavior;
            // The column configuration is not needed for validation; it only shapes the row
            // returned at the end.
            var columnsConfigDto = GetDefaultColumnsConfigDto();

            // The default Guid is passed as the item key because no record exists yet; UpdateItem
            // passes the real key here instead.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), findControlBehavior, default, null, null);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var employerFactory = new EmployerFactory(objectContext);
            // The new employer must receive its fields before the links are built, because each
            // link copies the employer's CorporationUid.
            var entityItemEmployer = employerFactory.CreateObject();
            MapToEntityItem(entityItemEmployer, modifyItemDto);

            // The new-item overload is used here: every DTO link becomes a new row, even if it
            // carries a RelEmployerInsurancePlanUid.
            MapToEntityItem(objectContext, entityItemEmployer, modifyItemDto.RelEmployerInsurancePlan);
            objectContext.SaveChanges();
            // The record is read back through the view factory after saving, so the reply holds
            // the view's columns rather than the raw entity.
            var newObviewEmployer = new ViewEmployerFactory(objectContext).FindObject(entityItemEmployer.GetPrimaryKeyValue<Guid>());

            return ConvertToSearchResultJObject(newObviewEmployer, columnsConfigDto);
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcEmployerDto modifyItemDto)
        {
            var findControlBehavior = FindControlBehavior;
            var columnsConfigDto = GetDefaultColumnsConfigDto();

            // Passing itemPk lets the validator treat the DTO as a change to that existing record.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), findControlBehavior, itemPk, null, null);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var employerFactory = new EmployerFactory(objectContext);
            var entityItemEmployer = employerFactory.FindObject(itemPk);
            MapToEntityItem(entityItemEmployer, modifyItemDto);

            // The reconciling overload is used here: it deletes, edits or adds link rows to match
            // the DTO list, tied to the employer's existing CorporationUid.
            MapToEntityItem(entityItemEmployer.GetProperty<RelEmployerInsurancePlanRelation>("RelEmployerInsurancePlanCorporation"), modifyItemDto.RelEmployerInsurancePlan, objectContext, entityItemEmployer.CorporationUid);
            // A single save commits the field changes and every link deletion, edit and insertion
            // at once.
            objectContext.SaveChanges();
            var newObviewEmployer = new ViewEmployerFactory(objectContext).FindObject(entityItemEmployer.GetPrimaryKeyValue<Guid>());

            return ConvertToSearchResultJObject(newObviewEmployer, columnsConfigDto);
        }

        /// <summary>
        /// Copies the editable employer and corporation fields. modifyItemDto.Corporation is read
        /// without a null check, so callers must supply it.
        /// </summary>
        private void MapToEntityItem(Employer entityItemEmployer, FcEmployerDto modifyItemDto)
        {
            entityItemEmployer.Inactive = modifyItemDto.Inactive;
            entityItemEmployer.Notes = modifyItemDto.Notes;

            entityItemEmployer.Corporation.ExternalID = modifyItemDto.Corporation.ExternalID;
            entityItemEmployer.Corporation.Name = modifyItemDto.Corporation.Name;
            // Address and phones are replaced with new value objects rather than edited in place;
            // a null DTO part returns null and clears that field.
            entityItemEmployer.Corporation.Address = MapToEntityItem(entityItemEmployer.Corporation, modifyItemDto.Corporation.Address, "Address");
            entityItemEmployer.Corporation.Phone1 = MapToEntityItem(entityItemEmployer.Corporation, modifyItemDto.Corporation.Phone1, "Phone1");
            entityItemEmployer.Corporation.Phone2 = MapToEntityItem(entityItemEmployer.Corporation, modifyItemDto.Corporation.Phone2, "Phone2");
            entityItemEmployer.Corporation.Phone3 = MapToEntityItem(entityItemEmployer.Corporation, modifyItemDto.Corporation.Phone3, "Phone3");
            entityItemEmployer.Corporation.Phone4 = MapToEntityItem(entityItemEmployer.Corporation, modifyItemDto.Corporation.Phone4, "Phone4");
            entityItemEmployer.Corporation.PrimaryContact = modifyItemDto.Corporation.PrimaryContact;
            entityItemEmployer.Corporation.SecondaryContact = modifyItemDto.Corporation.SecondaryContact;
            entityItemEmployer.Corporation.Email1 = modifyItemDto.Corporation.Email1;
            entityItemEmployer.Corporation.Email2 = modifyItemDto.Corporation.Email2;
        }

        /// <summary>
        /// Creates one new link row per DTO item for a newly created employer. A null or empty list
        /// adds nothing.
        /// </summary>
        private void MapToEntityItem(ObjectContext objectContext, Employer entityItemEmployer, List<FcRelEmployerInsurancePlanDto> modifyListRelEmployerDto)
        {
            if (modifyListRelEmployerDto != null)
            {
                foreach (var item in modifyListRelEmployerDto)
                {
                    var relEmployerInsurancePlanFactory = new RelEmployerInsurancePlanFactory(objectContext);
                    var relEmployerInsurancePlan = relEmployerInsurancePlanFactory.CreateObject();

                    relEmployerInsurancePlan.EffectiveDate = item.EffectiveDate;
                    relEmployerInsurancePlan.ExpirationDate = item.ExpirationDate;
                    relEmployerInsurancePlan.CorporationUid = entityItemEmployer.CorporationUid;
                    relEmployerInsurancePlan.InsurancePlanUid = item.InsurancePlanUid;
                    relEmployerInsurancePlan.InsurancePayerContactUid = item.InsuranceContactUid;
                    // Changes are saved after each link, then once more by CreateItem when the
                    // loop ends.
                    objectContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Makes the stored link rows match the DTO list. Rows missing from the list are deleted,
        /// rows with an empty key are added, and rows with a known key are edited. For example,
        /// stored {A, B} and incoming {B, Empty} deletes A, edits B and adds one new row.
        /// </summary>
        private void MapToEntityItem(IEntityObjectList<RelEmployerInsurancePlan> relEmployerInsurancePlan, List<FcRelEmployerInsurancePlanDto> modifyListRelEmployerDto, ObjectContext objectContext, Guid corporationUid)
        {
            if (modifyListRelEmployerDto != null)
            {
                // The existing keys minus the incoming keys gives the rows to delete. An empty
                // incoming list therefore marks every stored row for deletion.
                var itemsGuidToDelete = relEmployerInsurancePlan.Select(x => x.RelEmployerInsurancePlanUid).Except(modifyListRelEmployerDto.Select(x => x.RelEmployerInsurancePlanUid));
                // Удаляем если нет в списке
                relEmployerInsurancePlan.Where(a => a.RelEmployerInsurancePlanUid == itemsGuidToDelete.FirstOrDefault(x => x == a.RelEmployerInsurancePlanUid)).ToList().ForEach(item => item.Delete());

                foreach (var item in modifyListRelEmployerDto)
                {
                    // Guid.Empty marks a link the client has not yet saved, so a new row is made
                    // for it.
                    if (item.RelEmployerInsurancePlanUid.Equals(Guid.Empty))
                    {
                        // добавление нового
                        var relEmployerInsurancePlanFactory = new RelEmployerInsurancePlanFactory(objectContext);
                        var relEmployerInsurancePlanNew = relEmployerInsurancePlanFactory.CreateObject();

                        relEmployerInsurancePlanNew.EffectiveDate = item.EffectiveDate;
                        relEmployerInsurancePlanNew.ExpirationDate = item.ExpirationDate;
                        relEmployerInsurancePlanNew.CorporationUid = corporationUid;
                        relEmployerInsurancePlanNew.InsurancePlanUid = item.InsurancePlanUid;
                        relEmployerInsurancePlanNew.InsurancePayerContactUid = item.InsuranceContactUid;
                    }
                    else
                    {
                        // редактирование существующего item
                        foreach (var itemModify in relEmployerInsurancePlan)
                        {
                            if (item.RelEmployerInsurancePlanUid == itemModify.RelEmployerInsurancePlanUid)
                            {
                                itemModify.EffectiveDate = item.EffectiveDate;
                                itemModify.ExpirationDate = item.ExpirationDate;
                                itemModify.InsurancePayerContactUid = item.InsuranceContactUid;
                                itemModify.InsurancePlanUid = item.InsurancePlanUid;
                            }
                        }
                    }
                }
            }

            // A null list means the client sent no links, so every stored row is deleted. An empty
            // list reaches the same result through the Except above.
            if (modifyListRelEmployerDto == null && relEmployerInsurancePlan != null)
            {
                // Весь список на удаление
                relEmployerInsurancePlan.ToList().ForEach(item => item.Delete());
            }
        }

        /// <summary>
        /// Builds a phone value bound to the corporation under the given property name, which must
        /// match the property it is assigned to. A null DTO yields null.
        /// </summary>
        private Phone MapToEntityItem(Corporation entityObjectCorp, FcPhoneDto itemDto, string name)
        {
            if (itemDto == null)
            {
                return null;
            }

            var entityObject = new Phone(entityObjectCorp, name);

            entityObject.PhoneNumber = itemDto.PhoneNumber;
            entityObject.PhoneType = itemDto.PhoneType;
            entityObject.PhoneTypeUid = itemDto.PhoneTypeUid;

            return entityObject;
        }

        /// <summary>
        /// Builds an address value the same way. Only the zip text is stored; the DTO's ZipUid is
        /// not written back.
        /// </summary>
        private Address MapToEntityItem(Corporation entityObjectCorp, FcAddressDto itemDto, string name)
        {
            if (itemDto == null)
            {
                return null;
            }

            var entityObject = new Address(entityObjectCorp, name);

            entityObject.Address1 = itemDto.Address1;
            entityObject.Address2 = itemDto.Address2;
            entityObject.City = itemDto.City;
            entityObject.State = itemDto.State;
            entityObject.Country = itemDto.Country;
            entityObject.Zip = itemDto.Zip;
            entityObject.CountyName = itemDto.CountyName;
            entityObject.CountyCode = itemDto.CountyCode;

            return entityObject;
        }

        /// <summary>
        /// The employer is keyed by its corporation, so both Id and CorporationUid take
        /// CorporationUid.
        /// </summary>
        private FcEmployerDto MapToDto(Employer entityObject, IEntityObjectList<RelEmployerInsurancePlan> relEmployerInsurancePlan)
        {
            var employerDto = new FcEmployerDto
            {
                Id = entityObject.CorporationUid,
                CorporationUid = entityObject.CorporationUid,
                Inactive = entityObject.Inactive,
                Corporation = _corporationMapper.Map(entityObject.Corporation),
                Notes = entityObject.Notes,
                RelEmployerInsurancePlan = MapRelEmployerInsurancePlanToDto(relEmployerInsurancePlan)
            };

            // The entity stores only zip text, so the zip key is looked up from that text whenever
            // an address is present.
            if (employerDto.Corporation.Address != null)
            {
                employerDto.Corporation.Address.ZipUid = _fcListZipService.GetZipUidByName(employerDto.Corporation.Address.Zip);
            }

            return employerDto;
        }

        /// <summary>
        /// Maps each stored link row to a DTO in iteration order. An empty relation gives an empty
        /// list, not null.
        /// </summary>
        private List<FcRelEmployerInsurancePlanDto> MapRelEmployerInsurancePlanToDto(IEntityObjectList<RelEmployerInsurancePlan> relEmployerInsurancePlan)
        {
            var listRelEmployerInsurancePlan = new List<FcRelEmployerInsurancePlanDto>();

            foreach (var item in relEmployerInsurancePlan)
            {
                var dto = new FcRelEmployerInsurancePlanDto
                {
                    RelEmployerInsurancePlanUid = item.RelEmployerInsurancePlanUid,
                    CorporationUid = item.CorporationUid,
                    EffectiveDate = item.EffectiveDate,
                    ExpirationDate = item.ExpirationDate,
                    InsurancePlanUid = item.InsurancePlanUid,
                    InsuranceContactUid = item.InsurancePayerContactUid,
                    InsurancePlan = _insurancePlanMapper.Map(item.InsurancePlan),
                    InsuranceContact = _insuranceContactMapper.Map(item.InsurancePayerContact)
                };

                // The zip key is filled in only when both the mapped plan and its address exist.
                // The text is read from the entity's address.
                if (dto.InsurancePlan != null && dto.InsurancePlan.Address != null)
                {
                    dto.InsurancePlan.Address.ZipUid = _fcListZipService.GetZipUidByName(item.InsurancePlan.Address.Zip);
                }

                listRelEmployerInsurancePlan.Add(dto);
            }

            return listRelEmployerInsurancePlan;
        }
    }
}
