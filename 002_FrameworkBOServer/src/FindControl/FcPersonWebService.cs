/*
 * Serves find-control reads and writes for PersonWeb records, which hold a person's user name,
 * password hash, expiry and web access flags, keyed by the person's uid. GetItem always returns a
 * DTO, building an unsaved placeholder with PersonUid Guid.Empty when no record exists; MapToDto
 * turns that into PersonWebExists false. CreateItem and UpdateItem validate the DTO and copy it
 * onto an entity through MapToEntityItem, which hashes the password with GenerateStringHash. They
 * then save the context and return the row shaped by ConvertToSearchResultJObject.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.FindControl
{
    public class FcPersonWebService : FindControlTypedBase<FcPersonWebDto>
    {
        public FcPersonWebService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            PersonWebFactory PersonWebFactory = new PersonWebFactory(objectContext);
            PersonWeb entityPersonItem = PersonWebFactory.FindObject(itemPk);
            // With no record, a new object is created with itemPk as its key so that its Person
            // can be read. UserName defaults to the person's Email1, or to Name when Email1 is
            // null. PersonUid is then cleared to Guid.Empty to mark the record as not existing.
            // Nothing is saved here.
            if(entityPersonItem is null)
            {
                entityPersonItem = PersonWebFactory.CreateObject(itemPk);
                entityPersonItem.UserName = entityPersonItem.Person.Email1 ?? entityPersonItem.Person.Name;
                entityPersonItem.PersonUid = Guid.Empty;
                entityPersonItem.PatientWebAccess = false;
            }
            return JObject.FromObject(MapToDto(entityPersonItem,itemPk));

        }

        /// <summary>
        /// Id carries the entity's PersonUid, which is Guid.Empty for a placeholder. PersonUid
        /// always carries the requested itemPk.
        /// </summary>
        private FcPersonWebDto MapToDto(PersonWeb entityPersonItem, Guid itemPk)
        {
            return new FcPersonWebDto()
            {
                Id = entityPersonItem.PersonUid,
                PersonWebExists = !(entityPersonItem.PersonUid == Guid.Empty),
                PersonUid = itemPk,
                UserName = entityPersonItem.UserName,
                LimitedTimePassword = entityPersonItem.LimitedTimePassword,
                ExpirationDate = (DateTime)entityPersonItem.ExpirationDate,
                PatientWebAccess = entityPersonItem.PatientWebAccess,
                UserPrmWebAccess = entityPersonItem.UserPRMWebAccess,
                ProviderWebAccess = entityPersonItem.ProviderWebAccess,
                FacilityPortalWebAccess = entityPersonItem.FacilityPortalWebAccess,
                RequireNew = entityPersonItem.RequireNew
            };
        }

        /// <summary>
        /// Returns String.Empty for a null password, caught as the exception from ToCharArray.
        /// Otherwise each char is cast to a byte, keeping its low 8 bits, and the bytes are SHA-1
        /// hashed. Each of the 20 result bytes is written as two uppercase hex digits, giving 40
        /// characters; for example, byte 0x0A becomes "0A".
        /// </summary>
        public string GenerateStringHash(string password)
        {
            char[] data;
            try
            {
                data = password.ToCharArray();
            }
            catch (NullReferenceException)
            {
                return String.Empty;
            }

            byte[] byteArray = new byte[data.Length];
            for (int j = 0; j < data.Length; j++)
            {
                byteArray[j] = (byte)data[j];
            }

            SHA1CryptoServiceProvider cryptoTransformSHA1 =
                new SHA1CryptoServiceProvider();
            byte[] hashStr = cryptoTransformSHA1.ComputeHash(byteArray);
            StringBuilder strBuilder = new StringBuilder(hashStr.Length);
            for (int i = 0; i < hashStr.Length; i++)
            {
                strBuilder.Append(hashStr[i].ToString("X2"));
            }

            return strBuilder.ToString();
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcPersonWebDto modifyItemDto)
        {
            // Validation runs on the DTO as JSON before any entity is created, so an invalid
            // request adds nothing to the context.
            var findControlBehavior = FindControlBehavior;
            var dto = GetDefaultColumnsConfigDto();
            //validate
            var valResult = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto),
                findControlBehavior);
            if (!valResult.IsValid)
            {
                return CommandResult.Failure<JObject>(valResult);
            }

            var factory = new PersonWebFactory(objectContext);
            var newObject = factory.CreateObject();
            
            //Map the Dto object's properties to the new object
            MapToEntityItem(newObject, modifyItemDto);

            objectContext.SaveChanges(true,30);
     
            // The reply is built from the default column set, so it holds Pk plus whichever of
            // those columns have non-null values.
            return ConvertToSearchResultJObject(newObject,dto);
        }

        /// <summary>
        /// Writes each field by name through SetPropertyIfDifferent. Password is rewritten only
        /// when the DTO carries one or the entity has none. On an update with a null DTO password
        /// and a stored hash, the hash is kept; when both are null, the empty string from
        /// GenerateStringHash is stored.
        /// </summary>
        private void MapToEntityItem(PersonWeb entityItem, FcPersonWebDto itemDto)
        {
            entityItem.SetPropertyIfDifferent("PersonUid", itemDto.PersonUid);
            entityItem.SetPropertyIfDifferent("UserName", itemDto.UserName);
            if (itemDto.Password != null || entityItem.GetProperty("Password") == null)
                entityItem.SetPropertyIfDifferent("Password", GenerateStringHash(itemDto.Password));
            entityItem.SetPropertyIfDifferent("LimitedTimePassword", itemDto.LimitedTimePassword);
            entityItem.SetPropertyIfDifferent("ExpirationDate", itemDto.ExpirationDate);
            entityItem.SetPropertyIfDifferent("PatientWebAccess", itemDto.PatientWebAccess);
            entityItem.SetPropertyIfDifferent("UserPRMWebAccess", itemDto.UserPrmWebAccess);
            entityItem.SetPropertyIfDifferent("ProviderWebAccess", itemDto.ProviderWebAccess);
            entityItem.SetPropertyIfDifferent("FacilityPortalWebAccess", itemDto.FacilityPortalWebAccess);
            entityItem.SetPropertyIfDifferent("RequireNew", itemDto.RequireNew);
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcPersonWebDto modifyItemDto)
        {
            var findControlBehavior = FindControlBehavior;
            var dto = GetDefaultColumnsConfigDto();

            //validate
            var valResult = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto),
                findControlBehavior, itemPk);
            // Unlike CreateItem, validation here also receives itemPk, the key of the record being
            // updated.
            if (!valResult.IsValid)
            {
                return CommandResult.Failure<JObject>(valResult);
            }

            var factory = new PersonWebFactory(objectContext);
            var myTable = factory.FindObject(itemPk);

            //Map the Dto object's properties to the existing object
            MapToEntityItem(myTable,modifyItemDto);

            objectContext.SaveChanges(true,30);

            return ConvertToSearchResultJObject(myTable,dto);
        }

        /// <summary>
        /// Pk is always written. The FullName column is read from the ViewPersonWeb row with the
        /// same key, and every other column comes straight from the entity by name. Null values are
        /// left out, and an exception while reading one column skips only that column.
        /// </summary>
        protected override JObject ConvertToSearchResultJObject(IEntityObject eo, FindControlColumnsConfigDto cols)
        {
            JObject jo = new JObject();
            Guid pk =  eo.GetPrimaryKeyValue<Guid>();  
            //returns guid                
            jo["Pk"] = JToken.FromObject(pk);     
            foreach (var col in cols.Columns)
            {
                try
                {
                    object result;
                    if (col.ColumnName == "FullName")
                    {                       
                        var factory = new ViewPersonWebFactory(eo.Context);
                        var obj = factory.FindObject(pk);
                        result = obj.FullName;
                    }
                    else
                    {
                        result = eo.GetProperty(col.ColumnName);
                    }

                    if (result == null)
                        continue;
                    jo[col.ColumnName] = JToken.FromObject(result);
                }
                catch (Exception ex)
                {
                    var message = ex.Message;
                }
            }          
            return jo;
        }
    }

}
