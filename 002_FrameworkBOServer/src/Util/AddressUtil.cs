/*
 * Converts an entity's Address subobject into a JObject for output, and builds an Address from an
 * FcAddressDto used as input. GetAddressAsJObject reads the entity's "Address" property and adds a
 * zip Guid looked up through FcListZipService. MapToAddress builds a new Address named by the
 * caller, or returns null when the DTO carries no address text.
 */
using AppService.Core.Models.FindControl;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json.Linq;
using Neo.Core;
using System;
using FrameworkBO.Server.FindControl;

namespace FrameworkBO.Server.Util
{
    public static class AddressUtil
    {
        /// <summary>
        /// If the entity has an Address subobject, then return a JObject containing the address.  If not,
        /// return null.
        /// </summary>
        /// <param name="entityObject"></param>
        /// <returns></returns>
        public static JObject GetAddressAsJObject(IEntityObject entityObject, FcListZipService fcListZipService)
        {
            var address = entityObject.GetProperty<Address>("Address");
            if (address != null)
            {
                JObject addressJson = new JObject();

                // The zip lookup runs before any field is added; a Guid.Empty result means no
                // ZipUid key is written.
                var zipUid = fcListZipService.GetZipUidByName(address.Zip);

                // Only non-null values become keys, so a missing field is absent from the JSON
                // rather than null, and keys appear in this insertion order.
                if (address.Address1 != null) addressJson.Add("Address1", JToken.FromObject(address.Address1));
                if (address.Address2 != null) addressJson.Add("Address2", JToken.FromObject(address.Address2));
                if (address.City != null) addressJson.Add("City", JToken.FromObject(address.City));
                if (address.State != null) addressJson.Add("State", JToken.FromObject(address.State));
                if (zipUid != Guid.Empty) addressJson.Add("ZipUid", JToken.FromObject(zipUid));
                if (address.Zip != null) addressJson.Add("Zip", JToken.FromObject(address.Zip));
                if (address.Country != null) addressJson.Add("Country", JToken.FromObject(address.Country));
                if (address.CountyName != null) addressJson.Add("CountyName", JToken.FromObject(address.CountyName));
                if (address.CountyCode != null) addressJson.Add("CountyCode", JToken.FromObject(address.CountyCode));

                return addressJson;
            }
            return null;

        }

        public static Address MapToAddress(IEntityObject entityObject, FcAddressDto itemDto, string name) {
            if (itemDto == null) return null;
            // An address is created only if one of these seven fields is non-empty. CountyCode is
            // not checked, so a DTO holding only CountyCode yields null.
            if (!String.IsNullOrEmpty(itemDto.Address1) ||
                    !String.IsNullOrEmpty(itemDto.Address2) ||
                    !String.IsNullOrEmpty(itemDto.City) ||
                    !String.IsNullOrEmpty(itemDto.State) ||
                    !String.IsNullOrEmpty(itemDto.Zip) ||
                    !String.IsNullOrEmpty(itemDto.Country) ||
                    !String.IsNullOrEmpty(itemDto.CountyName)) {
                // The entity and name go to the Address constructor; all eight fields, CountyCode
                // included, are then copied.
                var address = new Address(entityObject, name);
                address.Address1 = itemDto.Address1;
                address.Address2 = itemDto.Address2;
                address.City = itemDto.City;
                address.State = itemDto.State;
                address.Country = itemDto.Country;
                address.Zip = itemDto.Zip;
                address.CountyName = itemDto.CountyName;
                address.CountyCode = itemDto.CountyCode;
                return address;
            }
            return null;
        }
    }
}
