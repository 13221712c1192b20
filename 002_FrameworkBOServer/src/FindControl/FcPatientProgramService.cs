/*
 * Serves the find control for patient programs: it turns ListPatientProgram entities into JSON
 * search rows and detail DTOs, and writes DTO edits back. Create and update both validate the DTO,
 * map its fields onto the entity and save. They then bring the program's person-web relations in
 * line with the DTO list through the facility portal service, and return the item as a search row.
 * Color is the one field converted on the way in and out, through FromHexToInt and FromIntToHex.
 * Reading one program also loads each related person's user name, full name and web access flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.FindControl;
using AppService.Core.Utilities;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces.FacilityPortal;
using Neo.Core;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcPatientProgramService : FindControlTypedBase<FcPatientProgramDto>
    {
        /// <summary>
        /// Does the account and relation work; UpdateListRelPatientProgramPersonWeb only decides
        /// which of its calls to make.
        /// </summary>
        private readonly IFacilityPortalPatientProgramService _facilityPortalPatientProgramService;

        public FcPatientProgramService(FindControlBaseServiceDependencies dependencies,
            IFacilityPortalPatientProgramService facilityPortalPatientProgramService
            ) : base(dependencies)
        {
            _facilityPortalPatientProgramService = facilityPortalPatientProgramService;
        }

        /// <summary>
        /// Builds one row from the configured columns, reading each by name through IGeneralObject.
        /// A null value leaves the column out, and a column whose read or conversion throws is
        /// skipped while the rest go on. Pk is always added last, so with columns Name and Color
        /// the row holds Name, Color in FromIntToHex form, and Pk.
        /// </summary>
        protected override JObject ConvertToSearchResultJObject(IEntityObject eo, FindControlColumnsConfigDto cols)
        {
            var row = new JObject();
            foreach (var col in cols.Columns)
            {
                try
                {
                    var val = ((IGeneralObject)eo).GetProperty(col.ColumnName);
                    if (val == null)
                    {
                        continue;
                    }

                    // Color goes through FromIntToHex so the row carries it in the same form
                    // MapEntityItemToDto gives.
                    if (col.ColumnName == nameof(ListPatientProgram.Color))
                    {
                        val = val.ToString().FromIntToHex();
                    }

                    row[col.ColumnName] = JToken.FromObject(val);
                }
                catch (Exception ex)
                {
                    _ = ex.Message;
                }
            }

            var pk = eo.GetPrimaryKeyValue<Guid>();
            row["Pk"] = JToken.FromObject(pk);
            return row;
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var facility = new ListPatientProgramFactory(objectContext).FindObject(itemPk);
            return JObject.FromObject(MapEntityItemToDto(facility));
        }

        /// <summary>
        /// itemPk goes to validation along with the DTO, and the entity is then looked up by that
        /// same key.
        /// </summary>
        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcPatientProgramDto modifyItemDto)
        {
            var fc = FindControlBehavior;
            var cfg = GetDefaultColumnsConfigDto();
            var validationResult =
                _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), fc, itemPk);
            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult);
            }

            var entityItem = new ListPatientProgramFactory(objectContext).FindObject(itemPk);
            MapToEntityItem(entityItem, modifyItemDto);
            // The program fields are saved before the relation sync, which finds relations by the
            // program's key.
            objectContext.SaveChanges();
            UpdateListRelPatientProgramPersonWeb(objectContext, entityItem.GetPrimaryKeyValue<Guid>(),
                modifyItemDto.RelPatientProgramPersonWeb);

            return ConvertToSearchResultJObject(entityItem, cfg);
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcPatientProgramDto modifyItemDto)
        {
            var fc = FindControlBehavior;
            var cfg = GetDefaultColumnsConfigDto();
            var validationResult =
                _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), fc);
            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult);
            }

            var factory = new ListPatientProgramFactory(objectContext);
            var entityItem = factory.CreateObject();
            MapToEntityItem(entityItem, modifyItemDto);
            // The relation sync runs only after this save and takes the key from the saved new
            // entity.
            objectContext.SaveChanges();
            UpdateListRelPatientProgramPersonWeb(objectContext, entityItem.GetPrimaryKeyValue<Guid>(),
                modifyItemDto.RelPatientProgramPersonWeb);

            return ConvertToSearchResultJObject(entityItem, cfg);
        }

        private void MapToEntityItem(ListPatientProgram entityObject, FcPatientProgramDto modifyItemDto)
        {
            entityObject.ExternalID = modifyItemDto.ExternalID;
            entityObject.Name = modifyItemDto.Name;
            entityObject.Notes = modifyItemDto.Notes;
            entityObject.Inactive = modifyItemDto.Inactive;
            entityObject.ToolbarText = modifyItemDto.ToolbarText;
            entityObject.Color = modifyItemDto.Color.ToString().FromHexToInt();
            entityObject.ToolbarText = modifyItemDto.ToolbarText;

            // UserDefined is set only while it is still 0, so an unmarked row becomes
            // IsPartlyDefined and any other value is kept.
            if (entityObject.UserDefined == 0)
            {
                entityObject.UserDefined = (short)UserDefined.IsPartlyDefined;
            }
        }

        private FcPatientProgramDto MapEntityItemToDto(ListPatientProgram entityItem)
        {
            // Relations are read from the context by program key, so the DTO lists what is stored
            // for the program.
            var dto = new FcPatientProgramDto
            {
                Id = entityItem.GetPrimaryKeyValue<Guid>(),
                PatientProgramUid = entityItem.PatientProgramUid,
                ExternalID = entityItem.ExternalID,
                Name = entityItem.Name,
                Notes = entityItem.Notes,
                Inactive = entityItem.Inactive,

                ToolbarText = entityItem.ToolbarText,

                Color = entityItem.Color.ToString().FromIntToHex(),

                UserDefined = entityItem.IsUserDefined,

                RelPatientProgramPersonWeb = GetListFcRelPatientProgramPersonWebDto(entityItem.Context,
                    entityItem.GetPrimaryKeyValue<Guid>())
            };

            return dto;
        }

        private List<FcRelPatientProgramPersonWebDto> GetListFcRelPatientProgramPersonWebDto(
            ObjectContext objectContext, Guid itemPk)
        {
            // Relations match on PatientProgramUid equal to the program key; no matches give an
            // empty list, never null.
            IEntityObjectList<RelPatientProgramPersonWeb> eoList = new RelPatientProgramPersonWebFactory(objectContext).Find("PatientProgramUid = {0}", itemPk);

            var result = new List<FcRelPatientProgramPersonWebDto>();


            // Add mapped objects to the list
            foreach (var eo in eoList)
            {
                var fcRelPatientProgramPersonWebDto = new FcRelPatientProgramPersonWebDto();
                fcRelPatientProgramPersonWebDto.RelPatientProgramPersonWebUid = eo.RelPatientProgramPersonWebUid;

                fcRelPatientProgramPersonWebDto.PersonUid = eo.PersonUid;

                // Each relation costs further lookups: user name comes through the Person
                // navigation, full name from a PersonFactory lookup and web access from the
                // PersonWeb record keyed by the same PersonUid.
                fcRelPatientProgramPersonWebDto.UserName = eo.Person.UserName;

                var person = new PersonFactory(objectContext).FindObject(eo.PersonUid);
                fcRelPatientProgramPersonWebDto.FullName = person.FullName;

                var relPatientProgramPersonWeb = new PersonWebFactory(objectContext).FindObject(eo.PersonUid);
                fcRelPatientProgramPersonWebDto.PatientWebAccess = relPatientProgramPersonWeb.PatientWebAccess;
                result.Add(fcRelPatientProgramPersonWebDto);
            }

            return result;
        }

        /// <summary>
        /// Syncs stored relations to the DTO list by PersonUid. A null or empty list removes the
        /// whole group with one DeletePatientProgramUserGroup call, and only when relations exist.
        /// Otherwise each DTO person with no relation gets CreateAccount and each relation whose
        /// person is absent gets DeleteRelation: stored {A,B} with DTO {B,C} creates C, deletes A
        /// and leaves B.
        /// </summary>
        private void UpdateListRelPatientProgramPersonWeb(ObjectContext objectContext, Guid itemPk,
            IList<FcRelPatientProgramPersonWebDto> listFcRelPatientProgramPersonWebDto)

        {
            // Read once before any change, so both loops below compare against the relations as
            // they were on entry.
            IEntityObjectList<RelPatientProgramPersonWeb> eoList = new RelPatientProgramPersonWebFactory(objectContext).Find("PatientProgramUid = {0}", itemPk);
            if (listFcRelPatientProgramPersonWebDto == null || listFcRelPatientProgramPersonWebDto.Count == 0)
            {
                if (eoList != null && eoList.Count > 0)
                {
                    _facilityPortalPatientProgramService.DeletePatientProgramUserGroup(objectContext, itemPk);
                }
                return;
            }

            foreach (var item in listFcRelPatientProgramPersonWebDto)
            {
                if (eoList.FirstOrDefault(p => p.PersonUid == item.PersonUid) == null)
                {
                    _facilityPortalPatientProgramService.CreateAccount(objectContext, item.PersonUid, itemPk);
                }
            }

            foreach (var item in eoList)
            {
                if (listFcRelPatientProgramPersonWebDto.FirstOrDefault(p => p.PersonUid == item.PersonUid) == null)
                {
                    _facilityPortalPatientProgramService.DeleteRelation(objectContext, item);
                }
            }
        }
    }
}
