/*
 * Reads, creates and updates person records for a find control, turning a Person entity into an
 * FcPersonDto and back. GetItem loads one Person by key and flattens it through MapToDto, which
 * uses the injected address and phone mappers, looks up each phone type's SMS default and resolves
 * each address's zip text to a zip key. CreateItem and UpdateItem follow the same sequence:
 * validate the DTO as JSON, copy its fields with MapToEntityItem, sync the race and ethnicity link
 * rows, save once, then reload the row from the person view. All reads and writes go through the
 * ObjectContext the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Common;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    /// <summary>
    /// Typed find-control service for FcPersonDto; validation, behavior and column configuration
    /// come from the base class built from the shared dependencies.
    /// </summary>
    public class FcPersonService : FindControlTypedBase<FcPersonDto>
    {
        /// <summary>
        /// Turns a Person address into its DTO form in MapToDto; the reverse direction goes through
        /// AddressUtil in MapToEntityItem.
        /// </summary>
        private readonly IAutoTypeMapper<Address, FcAddressDto> _addressMapper;
        /// <summary>
        /// Turns each of the four Person phones into its DTO form; the reverse direction goes
        /// through PhoneUtils.
        /// </summary>
        private readonly IAutoTypeMapper<Phone, FcPhoneDto> _phoneMapper;
        /// <summary>
        /// Resolves an address's zip text to a zip key after mapping, so the DTO carries both the
        /// text and the key.
        /// </summary>
        private readonly FcListZipService _fcListZipService;

        public FcPersonService(FindControlBaseServiceDependencies dependencies, IAutoTypeMapper<Address, FcAddressDto> addressMapper,
            IAutoTypeMapper<Phone, FcPhoneDto> phoneMapper,
            FcListZipService fcListZipService) : base(dependencies)
        {
            this._addressMapper = addressMapper;
            this._phoneMapper = phoneMapper;
            this._fcListZipService = fcListZipService;
        }

        /// <summary>
        /// Loads a Person by primary key and returns it as a JSON object. itemPk must name an
        /// existing Person, because MapToDto reads its members without a null check.
        /// </summary>
        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var factory = new PersonFactory(objectContext);
            var entityPerson = factory.FindObject(itemPk);
            return JObject.FromObject(MapToDto(entityPerson));
        }

        /// <summary>
        /// Copies every scalar field directly and maps the nested address and phone objects through
        /// the injected mappers. Both PersonUid and Id receive the person key. Race and ethnicity
        /// come from the entity's link relations as key arrays.
        /// </summary>
        public FcPersonDto MapToDto(Person entityObject)
        {
            FcPersonDto result = new FcPersonDto
            {
                PersonUid = entityObject.PersonUid,
                Id = entityObject.PersonUid,
                PatientCenterUid = entityObject.PatientCenterUid,
                Inactive = entityObject.Inactive,
                Prefix = entityObject.Prefix,
                FirstName = entityObject.FirstName,
                MiddleName = entityObject.MiddleName,
                LastName = entityObject.LastName,
                Suffix = entityObject.Suffix,
                MaidenName = entityObject.MaidenName,
                PronounUid = entityObject.PronounUid,
                Address1 = _addressMapper.Map(entityObject.Address1),
                Address2 = _addressMapper.Map(entityObject.Address2),
                Phone1 = _phoneMapper.Map(entityObject.Phone1),
                Phone1MessagingAllowed = entityObject.Phone1MessagingAllowed,
                Phone1SmsEnabledDefault = GetPhoneSmsEnabled(entityObject.Phone1),
                Phone2 = _phoneMapper.Map(entityObject.Phone2),
                Phone2MessagingAllowed = entityObject.Phone2MessagingAllowed,
                Phone2SmsEnabledDefault = GetPhoneSmsEnabled(entityObject.Phone2),
                Phone3 = _phoneMapper.Map(entityObject.Phone3),
                Phone3MessagingAllowed = entityObject.Phone3MessagingAllowed,
                Phone3SmsEnabledDefault = GetPhoneSmsEnabled(entityObject.Phone3),
                Phone4 = _phoneMapper.Map(entityObject.Phone4),
                Phone4MessagingAllowed = entityObject.Phone4MessagingAllowed,
                Phone4SmsEnabledDefault = GetPhoneSmsEnabled(entityObject.Phone4),
                Email1 = entityObject.Email1,
                Email1MessagingAllowed = entityObject.Email1MessagingAllowed,
                Email2 = entityObject.Email2,
                Email2MessagingAllowed = entityObject.Email2MessagingAllowed,
                Notes = entityObject.Notes,
                LanguageUid = entityObject.LanguageUid,
                GenderIdentityUid = entityObject.GenderIdentityUid,
                BirthGenderUid = entityObject.BirthGenderUid,
                GenderUid = entityObject.GenderUid,
                SexualOrientationUid = entityObject.SexualOrientationUid,
                Hispanic = entityObject.Hispanic,
                BirthDate = entityObject.Birthdate,
                BirthTime = entityObject.BirthTime,
                DeathDate = entityObject.Deathdate,
                AkaFirstName = entityObject.AkaFirstName,
                AkaLastName = entityObject.AkaLastName,
                SocialSecurityNumber = entityObject.SocialSecurityNumber,
                DriverLicenseNumber = entityObject.DriverLicenseNumber,
                DriverLicenseState = entityObject.DriverLicenseState,
                DriverLicenceAttachmentUid = entityObject.DriverLicenseAttachmentUid,
                PhotoAttachmentUid = entityObject.PhotoAttachmentUid,
                LivesWithPersonUid = entityObject.LivesWithPersonUid,
                MaritalStatusUid = entityObject.MaritalStatusUid,
                RaceUids = GetRaceUids(entityObject),
                EthnicityUids = GetEthnisityUids(entityObject),
                TranslatorRequired = entityObject.TranslatorRequired,
                InterpreterRequired = entityObject.InterpreterRequired,
                DominantHandUid = entityObject.DominantHandUid,
                BadAddress1 = entityObject.BadAddress1,
                NoEmailAddressProvided = entityObject.NoEmailAddressProvided,
                PreferredContactMethod = entityObject.PreferredContactMethod
            };

            // The zip key is looked up by the zip text after mapping, and only for an address that
            // mapped to a non-null DTO, so a person without Address1 or Address2 gets no lookup.
            if (result.Address1 != null)
            {
                result.Address1.ZipUid =
                    _fcListZipService.GetZipUidByName(result.Address1.Zip);
            }
            if (result.Address2 != null)
            {
                result.Address2.ZipUid =
                    _fcListZipService.GetZipUidByName(result.Address2.Zip);
            }

            return result;
        }
        /// <summary>
        /// Creates a Person from the DTO and returns the stored row in search-result form, not as a
        /// full FcPersonDto.
        /// </summary>
        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcPersonDto modifyItemDto)
        {
            var findControlBehavior = this.FindControlBehavior;
            // The default column configuration decides which view columns appear in the returned
            // search row.
            var columnsConfig = this.GetDefaultColumnsConfigDto();

            // Validation receives Guid.Empty as the item key because no record exists yet;
            // UpdateItem passes the real key instead.
            var validationResult = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto)
              , findControlBehavior, Guid.Empty, null, null);
            // A failed validation returns before any entity is created, so nothing is written.
            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult, "");
            }

            var factory = new PersonFactory(objectContext);
            var entityItem = factory.CreateObject();

            // The scalar fields are copied onto the new entity before the link rows are built.
            MapToEntityItem(entityItem, modifyItemDto);
            // The link rows are keyed by the new entity's PersonUid and are created on the same
            // objectContext, so a single SaveChanges below writes the person and its links
            // together.
            UpdateRaces(objectContext, entityItem.PersonUid, modifyItemDto.RaceUids);
            UpdateEthnicity(objectContext, entityItem.PersonUid, modifyItemDto.EthnicityUids);
            // A single save commits the person together with any race and ethnicity link rows
            // created or deleted above.
            objectContext.SaveChanges();

            // Reloads the person through the find view after saving, so the returned row shows the
            // stored state in the shape the search grid uses.
            var createdEntityItemView = new ViewFindPersonFactory(objectContext).FindObject(entityItem.GetPrimaryKeyValue<Guid>());
            return ConvertToSearchResultJObject(createdEntityItemView, columnsConfig);
        }

        /// <summary>
        /// Applies the DTO to an existing Person and returns the stored row in search-result form.
        /// The steps match CreateItem, except that the entity is found by itemPk.
        /// </summary>
        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcPersonDto modifyItemDto)
        {
            var findControlBehavior = this.FindControlBehavior;
            var columnsConfig = this.GetDefaultColumnsConfigDto();

            // Passing itemPk lets validation know which record is being edited.
            var validationResult = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto)
              , findControlBehavior, itemPk, null, null);
            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult, "");
            }

            var factory = new PersonFactory(objectContext);
            // MapToEntityItem reads this entity without a null check, so itemPk must name an
            // existing Person.
            var entityItem = factory.FindObject(itemPk);

            MapToEntityItem(entityItem, modifyItemDto);
            // Links are keyed by itemPk here, while CreateItem uses the new entity's PersonUid.
            UpdateRaces(objectContext, itemPk, modifyItemDto.RaceUids);
            UpdateEthnicity(objectContext, itemPk, modifyItemDto.EthnicityUids);

            objectContext.SaveChanges();

            // The view is queried with the entity's primary key, which for an existing Person is
            // itemPk.
            var createdEntityItemView = new ViewFindPersonFactory(objectContext).FindObject(entityItem.GetPrimaryKeyValue<Guid>());
            return ConvertToSearchResultJObject(createdEntityItemView, columnsConfig);
        }

        /// <summary>
        /// Writes every editable DTO field onto the entity through SetPropertyIfDifferent, keyed by
        /// the Person property name. nameof keeps each key in step with the Person property if it
        /// is renamed. The person key, races and ethnicities are not set here.
        /// </summary>
        private void MapToEntityItem(Person entityItem, FcPersonDto modifyItemDto)
        {
            entityItem.SetPropertyIfDifferent(nameof(Person.PatientCenterUid), modifyItemDto.PatientCenterUid);
            entityItem.SetPropertyIfDifferent(nameof(Person.Inactive), modifyItemDto.Inactive);
            entityItem.SetPropertyIfDifferent(nameof(Person.Prefix), modifyItemDto.Prefix);
            entityItem.SetPropertyIfDifferent(nameof(Person.FirstName), modifyItemDto.FirstName);
            entityItem.SetPropertyIfDifferent(nameof(Person.MiddleName), modifyItemDto.MiddleName);
            entityItem.SetPropertyIfDifferent(nameof(Person.LastName), modifyItemDto.LastName);
            entityItem.SetPropertyIfDifferent(nameof(Person.Suffix), modifyItemDto.Suffix);
            entityItem.SetPropertyIfDifferent(nameof(Person.MaidenName), modifyItemDto.MaidenName);
            entityItem.SetPropertyIfDifferent(nameof(Person.PronounUid), modifyItemDto.PronounUid);
            // AddressUtil builds the Address value from the DTO, receiving the entity and the
            // target property name so it can tie the value to that property.
            entityItem.SetPropertyIfDifferent(nameof(Person.Address1),
                AddressUtil.MapToAddress(entityItem, modifyItemDto.Address1, nameof(Person.Address1)));
            entityItem.SetPropertyIfDifferent(nameof(Person.Address2),
                AddressUtil.MapToAddress(entityItem, modifyItemDto.Address2, nameof(Person.Address2)));
            // Phones work the same way as addresses: PhoneUtils builds each value from the DTO.
            // The messaging flag beside each phone is stored separately.
            entityItem.SetPropertyIfDifferent(nameof(Person.Phone1),
                PhoneUtils.MapToPhone(entityItem, modifyItemDto.Phone1, nameof(Person.Phone1)));
            entityItem.SetPropertyIfDifferent(nameof(Person.Phone1MessagingAllowed), modifyItemDto.Phone1MessagingAllowed);
            entityItem.SetPropertyIfDifferent(nameof(Person.Phone2),
                PhoneUtils.MapToPhone(entityItem, modifyItemDto.Phone2, nameof(Person.Phone2)));
            entityItem.SetPropertyIfDifferent(nameof(Person.Phone2MessagingAllowed), modifyItemDto.Phone2MessagingAllowed);
            entityItem.SetPropertyIfDifferent(nameof(Person.Phone3),
                PhoneUtils.MapToPhone(entityItem, modifyItemDto.Phone3, nameof(Person.Phone3)));
            entityItem.SetPropertyIfDifferent(nameof(Person.Phone3MessagingAllowed), modifyItemDto.Phone3MessagingAllowed);
            entityItem.SetPropertyIfDifferent(nameof(Person.Phone4),
                PhoneUtils.MapToPhone(entityItem, modifyItemDto.Phone4, nameof(Person.Phone4)));
            entityItem.SetPropertyIfDifferent(nameof(Person.Phone4MessagingAllowed), modifyItemDto.Phone4MessagingAllowed);
            entityItem.SetPropertyIfDifferent(nameof(Person.Email1), modifyItemDto.Email1);
            entityItem.SetPropertyIfDifferent(nameof(Person.Email1MessagingAllowed), modifyItemDto.Email1MessagingAllowed);
            entityItem.SetPropertyIfDifferent(nameof(Person.Email2), modifyItemDto.Email2);
            entityItem.SetPropertyIfDifferent(nameof(Person.Email2MessagingAllowed), modifyItemDto.Email2MessagingAllowed);
            entityItem.SetPropertyIfDifferent(nameof(Person.Notes), modifyItemDto.Notes);
            entityItem.SetPropertyIfDifferent(nameof(Person.LanguageUid), modifyItemDto.LanguageUid);
            entityItem.SetPropertyIfDifferent(nameof(Person.GenderIdentityUid), modifyItemDto.GenderIdentityUid);
            entityItem.SetPropertyIfDifferent(nameof(Person.BirthGenderUid), modifyItemDto.BirthGenderUid);
            entityItem.SetPropertyIfDifferent(nameof(Person.GenderUid), modifyItemDto.GenderUid);
            entityItem.SetPropertyIfDifferent(nameof(Person.SexualOrientationUid), modifyItemDto.SexualOrientationUid);
            entityItem.SetPropertyIfDifferent(nameof(Person.Hispanic), modifyItemDto.Hispanic);
            entityItem.SetPropertyIfDifferent(nameof(Person.Birthdate), modifyItemDto.BirthDate);
            entityItem.SetPropertyIfDifferent(nameof(Person.BirthTime), modifyItemDto.BirthTime);
            entityItem.SetPropertyIfDifferent(nameof(Person.Deathdate), modifyItemDto.DeathDate);
            entityItem.SetPropertyIfDifferent(nameof(Person.AkaFirstName), modifyItemDto.AkaFirstName);
            entityItem.SetPropertyIfDifferent(nameof(Person.AkaLastName), modifyItemDto.AkaLastName);
            entityItem.SetPropertyIfDifferent(nameof(Person.SocialSecurityNumber), modifyItemDto.SocialSecurityNumber);
            entityItem.SetPropertyIfDifferent(nameof(Person.DriverLicenseNumber), modifyItemDto.DriverLicenseNumber);
            entityItem.SetPropertyIfDifferent(nameof(Person.DriverLicenseState), modifyItemDto.DriverLicenseState);
            // The DTO spells this member DriverLicence while the entity spells it DriverLicense,
            // so a search for either name finds only one side.
            entityItem.SetPropertyIfDifferent(nameof(Person.DriverLicenseAttachmentUid), modifyItemDto.DriverLicenceAttachmentUid);
            entityItem.SetPropertyIfDifferent(nameof(Person.PhotoAttachmentUid), modifyItemDto.PhotoAttachmentUid);
            entityItem.SetPropertyIfDifferent(nameof(Person.LivesWithPersonUid), modifyItemDto.LivesWithPersonUid);
            entityItem.SetPropertyIfDifferent(nameof(Person.MaritalStatusUid), modifyItemDto.MaritalStatusUid);
            entityItem.SetPropertyIfDifferent(nameof(Person.TranslatorRequired), modifyItemDto.TranslatorRequired);
            entityItem.SetPropertyIfDifferent(nameof(Person.InterpreterRequired), modifyItemDto.InterpreterRequired);
            entityItem.SetPropertyIfDifferent(nameof(Person.DominantHandUid), modifyItemDto.DominantHandUid);
            entityItem.SetPropertyIfDifferent(nameof(Person.BadAddress1), modifyItemDto.BadAddress1);
            entityItem.SetPropertyIfDifferent(nameof(Person.NoEmailAddressProvided), modifyItemDto.NoEmailAddressProvided);
            entityItem.SetPropertyIfDifferent(nameof(Person.PreferredContactMethod), modifyItemDto.PreferredContactMethod);
        }

        /// <summary>
        /// Reads the race link rows through the RelPersonRacePerson relation and returns their
        /// RaceUid values. A missing relation yields an empty array instead of null.
        /// </summary>
        private Guid[] GetRaceUids(Person person)
        {
            RelPersonRaceRelation raceRelation = person.GetProperty<RelPersonRaceRelation>("RelPersonRacePerson");
            return raceRelation?.Select(p => p.RaceUid).ToArray() ?? Array.Empty<Guid>();
        }

        /// <summary>
        /// Reads ethnicity links through the RelPersonEthnicityPerson relation in the same way as
        /// GetRaceUids, yielding an empty array when the relation is absent.
        /// </summary>
        private Guid[] GetEthnisityUids(Person person)
        {
            RelPersonEthnicityRelation ethnicityRelation = person.GetProperty<RelPersonEthnicityRelation>("RelPersonEthnicityPerson");
            return ethnicityRelation?.Select(p => p.EthnicityUid).ToArray() ?? Array.Empty<Guid>();
        }

        /// <summary>
        /// Makes the person's stored race links match selectedIds. For example, with stored links
        /// {A, B} and selection {B, C}, A is deleted, B is kept and a link to C is created. The
        /// changes are only written by the caller's SaveChanges. A null selectedIds throws in
        /// ToList.
        /// </summary>
        private void UpdateRaces(ObjectContext objectContext, Guid targetId, Guid[] selectedIds)
        {
            List<Guid> raceUids = selectedIds.ToList();
            RelPersonRaceFactory raceRelFactory = new RelPersonRaceFactory(objectContext);
            // The link rows are loaded once by person key, and both loops below work against this
            // same list.
            IEntityObjectList<RelPersonRace> raceRelEntityList =
              raceRelFactory.Find("PersonUid = {0}", targetId);

            // The first pass deletes every stored link whose RaceUid is absent from the selection.
            foreach (RelPersonRace raceRel in raceRelEntityList)
            {
                if (!raceUids.Contains(raceRel.GetProperty<Guid>("RaceUid")))
                {
                    raceRel.Delete();
                }
            }

            // The second pass creates a link for each selected race that has no row in the loaded
            // list.
            foreach (Guid raceUid in raceUids)
            {
                if (raceRelEntityList.FindFirst("RaceUid = {0}", raceUid) is null)
                {
                    RelPersonRace raceRel = raceRelFactory.CreateObject();
                    raceRel.SetProperty("PersonUid", targetId);
                    raceRel.SetProperty("RaceUid", raceUid);
                }
            }
        }

        /// <summary>
        /// Makes the stored ethnicity links match selectedIds in the same two passes as
        /// UpdateRaces, removing unselected links and then adding missing ones. A null selectedIds
        /// throws in ToList.
        /// </summary>
        private void UpdateEthnicity(ObjectContext objectContext, Guid targetId, Guid[] selectedIds)
        {
            List<Guid> ethnicityUids = selectedIds.ToList();
            RelPersonEthnicityFactory ethnicityRelFactory = new RelPersonEthnicityFactory(objectContext);
            IEntityObjectList<RelPersonEthnicity> ethnicityRelEntityList =
                ethnicityRelFactory.Find("PersonUid = {0}", targetId);

            foreach (RelPersonEthnicity ethnicityRel in ethnicityRelEntityList)
            {
                if (!ethnicityUids.Contains(ethnicityRel.GetProperty<Guid>("EthnicityUid")))
                {
                    ethnicityRel.Delete();
                }
            }

            foreach (Guid ethnicityUid in ethnicityUids)
            {
                // Only ethnicities without a row in the list loaded above get a new link.
                if (ethnicityRelEntityList.FindFirst("EthnicityUid = {0}", ethnicityUid) is null)
                {
                    RelPersonEthnicity ethnicityRel = ethnicityRelFactory.CreateObject();
                    ethnicityRel.SetProperty("PersonUid", targetId);
                    ethnicityRel.SetProperty("EthnicityUid", ethnicityUid);
                }
            }
        }

        /// <summary>
        /// Returns the SMS default of the phone's type. The result is false when the phone or its
        /// PhoneType is null; otherwise the ListPhoneType is looked up by PhoneTypeUid in the
        /// phone's own context.
        /// </summary>
        private bool GetPhoneSmsEnabled(Phone phone)
        {
            // The && chain short-circuits, so the type lookup runs only for a phone that has a
            // PhoneType.
            return phone != null && phone.PhoneType != null &&
                   new ListPhoneTypeFactory(phone.Context).FindObject(phone.PhoneTypeUid).SmsEnabledDefault;
        }
    }
}
