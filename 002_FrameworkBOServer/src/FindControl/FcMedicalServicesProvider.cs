/*
 * Serves find-control requests for medical services providers. GetItem loads a provider by key and
 * builds its DTO by hand, mapping the corporation and service type and then filling the address's
 * ZipUid by looking up the zip name through FcListZipService. Create and update validate the DTO's
 * JSON form, copy the DTO onto a new or found provider and its corporation, save the context, and
 * reload the row through the view factory to build search-result JSON. Each save replaces the
 * corporation's address and four phones with new objects built from the DTO, and a null part of
 * the DTO sets the matching property to null.
 */
using System;
using Neo.Core;
using Newtonsoft.Json.Linq;
using AppService.Core.Models.Common;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;


namespace FrameworkBO.Server.FindControl
{
    public class FcMedicalServicesProvider : FindControlTypedBase<FcMedicalServicesProviderDto>
    {
        private readonly IAutoTypeMapper<Corporation, FcCorporationDto> _corporationMapper;
        /// <summary>
        /// Used on the read path to turn a stored zip name back into a zip uid.
        /// </summary>
        private readonly FcListZipService _fcListZipService;
        private readonly IAutoTypeMapper<ListMedicalServicesType, FcMedicalServicesTypeDto> _listMedicalServicesTypeMapper;


        public FcMedicalServicesProvider(
            FindControlBaseServiceDependencies dependencies,
            IAutoTypeMapper<Corporation, FcCorporationDto> corporationMapper,
            IAutoTypeMapper<ListMedicalServicesType, FcMedicalServicesTypeDto> listMedicalServicesTypeMapper,
            FcListZipService fcListZipService
        ) : base(dependencies)
        {
            _corporationMapper = corporationMapper;
            _fcListZipService = fcListZipService;
            _listMedicalServicesTypeMapper = listMedicalServicesTypeMapper;
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var resultItem = new MedicalServicesProviderFactory(objectContext).FindObject(itemPk);

            return JObject.FromObject(MapToDto(resultItem));
        }

        /// <summary>
        /// Both Id and CorporationUid are set from the entity's CorporationUid, so the DTO's id is
        /// the corporation's uid.
        /// </summary>
        private FcMedicalServicesProviderDto MapToDto(MedicalServicesProvider entityObject)
        {
            var dto = new FcMedicalServicesProviderDto
            {
                Id = entityObject.CorporationUid,
                CorporationUid = entityObject.CorporationUid,
                Corporation = _corporationMapper.Map(entityObject.Corporation),
                ExternalID = entityObject.ExternalID,
                Inactive = entityObject.Inactive,
                MedicalServicesTypeUid = entityObject.MedicalServicesTypeUid,
                MedicalServicesType = _listMedicalServicesTypeMapper.Map(entityObject.MedicalServicesType),
                Notes = entityObject.Notes
            };

            // ZipUid is not stored on the address entity; it is derived from the zip name each
            // time the item is read, and only when an address exists.
            if (dto.Corporation.Address != null)
            {
                dto.Corporation.Address.ZipUid = _fcListZipService.GetZipUidByName(dto.Corporation.Address.Zip);
            }

            return dto;
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcMedicalServicesProviderDto modifyItemDto)
        {
            var behavior = FindControlBehavior;
            // The column configuration is loaded before validation so the same configuration
            // shapes the returned search result.
            var columnConfigDto = GetDefaultColumnsConfigDto();
            var itemToValidateJson = JObject.FromObject(modifyItemDto);
            
            // The default Guid tells the validation service that the item is new; UpdateItem
            // passes the real key instead.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, itemToValidateJson, behavior, default(Guid), null, null);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }
            
            var factory = new MedicalServicesProviderFactory(objectContext);
            var medicalServicesProvider = factory.CreateObject();
            
            MapToEntityItem(medicalServicesProvider, modifyItemDto);

            // Changes are saved before the view lookup below, which finds the row by the
            // provider's primary key.
            objectContext.SaveChanges();

            var viewFactory = new ViewMedicalServicesProviderFactory(objectContext);
            // The result comes from the view entity rather than the edited provider, so the JSON
            // reflects the view's columns.
            ViewMedicalServicesProvider resultItem = viewFactory.FindObject(medicalServicesProvider.GetPrimaryKeyValue<Guid>());
            
            return ConvertToSearchResultJObject(resultItem, columnConfigDto);
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcMedicalServicesProviderDto modifyItemDto)
        {
            var behavior = FindControlBehavior;
            var columnConfigDto = GetDefaultColumnsConfigDto();
            var itemToValidateJson = JObject.FromObject(modifyItemDto);
            
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, itemToValidateJson, behavior, itemPk, null, null);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var factory = new MedicalServicesProviderFactory(objectContext);
            var medicalServicesProvider = factory.FindObject(itemPk);
            
            MapToEntityItem(medicalServicesProvider, modifyItemDto);

            objectContext.SaveChanges();

            var viewFactory = new ViewMedicalServicesProviderFactory(objectContext);
            ViewMedicalServicesProvider resultItem = viewFactory.FindObject(medicalServicesProvider.GetPrimaryKeyValue<Guid>());
            
            return ConvertToSearchResultJObject(resultItem, columnConfigDto);
        }

        /// <summary>
        /// Overwrites the provider's own fields and its corporation's fields from the DTO; both
        /// modifyItemDto.Corporation and the entity's Corporation must be non-null here.
        /// </summary>
        private void MapToEntityItem(cyviRix.Prm.BusinessObject.MedicalServicesProvider entityItem, FcMedicalServicesProviderDto modifyItemDto)
        {
            entityItem.Inactive = modifyItemDto.Inactive;
            entityItem.ExternalID = modifyItemDto.ExternalID;
            entityItem.MedicalServicesTypeUid = modifyItemDto.MedicalServicesTypeUid;
            entityItem.Notes = modifyItemDto.Notes;
            entityItem.Corporation.ExternalID = modifyItemDto.Corporation.ExternalID;
            entityItem.Corporation.Name = modifyItemDto.Corporation.Name;
            // The string passed with each part matches the corporation property it is assigned to,
            // so each new value object is tied to the right slot.
            entityItem.Corporation.Address = MapToEntityItem(entityItem.Corporation, modifyItemDto.Corporation.Address, "Address");
            entityItem.Corporation.Phone1 = MapToEntityItem(entityItem.Corporation, modifyItemDto.Corporation.Phone1, "Phone1");
            entityItem.Corporation.Phone2 = MapToEntityItem(entityItem.Corporation, modifyItemDto.Corporation.Phone2, "Phone2");
            entityItem.Corporation.Phone3 = MapToEntityItem(entityItem.Corporation, modifyItemDto.Corporation.Phone3, "Phone3");
            entityItem.Corporation.Phone4 = MapToEntityItem(entityItem.Corporation, modifyItemDto.Corporation.Phone4, "Phone4");
            entityItem.Corporation.PrimaryContact = modifyItemDto.Corporation.PrimaryContact;
            entityItem.Corporation.SecondaryContact = modifyItemDto.Corporation.SecondaryContact;
            entityItem.Corporation.Email1 = modifyItemDto.Corporation.Email1;
            entityItem.Corporation.Email2 = modifyItemDto.Corporation.Email2;   
        }

        private ViewMedicalServicesProvider CreateMapItems(ObjectContext objectContext, Guid itemPk)
        {
            var viewFactory = new ViewMedicalServicesProviderFactory(objectContext);
            return viewFactory.FindObject(itemPk);
        }

        /// <summary>
        /// Returns null for a null DTO, which clears that phone on the corporation; otherwise
        /// builds a new Phone bound to the corporation under the given name and copies the number,
        /// type and type uid.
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
        /// Returns null for a null DTO; otherwise builds a new Address bound to the corporation and
        /// copies the text fields, including Zip but not ZipUid, which is rebuilt from Zip by
        /// MapToDto.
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
    }
}
