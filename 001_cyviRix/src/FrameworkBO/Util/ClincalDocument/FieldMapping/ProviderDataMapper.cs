/*
 * Builds the author block of a document header from a provider named by a hint. The hint's uid
 * finds the provider, and the provider's person record supplies the name, work address, phone and
 * email. Missing or unparseable input yields null instead of a partial author. Each contact item
 * is added only when its main value is present.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Util.ClincalDocument.DocumentData;
using FrameworkBO.Util.ClincalDocument.Hint.CcdHint;
using FrameworkBO.Util.ClincalDocument.Interface;
using Neo.Core;

namespace FrameworkBO.Util.ClincalDocument.FieldMapping
{
    /// <summary>
    /// Turns a provider into AuthorData for the document header; the provider is identified by NPI.
    /// </summary>
    public class ProviderDataMapper
    {
        public const string NpiRoot = "2.16.840.1.113883.4.6";
        private readonly IBuilderHelpers helpers;

        public ProviderDataMapper(IBuilderHelpers helpers)
        {
            this.helpers = helpers;
        }

        /// <summary>
        /// Null when the hint names no provider that exists, or the provider has no person record.
        /// </summary>
        public AuthorData CreateAuthorData(ObjectContext objectContext, CcdHintItem providerHint)
        {
            Guid providerUid;
            // The hint's Uid must parse as a Guid. A null hint or an empty Uid returns null before
            // any lookup.
            if (providerHint == null || !Guid.TryParse(providerHint.Uid, out providerUid))
            {
                return null;
            }
            Provider provider = new ProviderFactory(objectContext).FindObject(providerUid);
            if (provider == null || provider.Person == null)
            {
                return null;
            }
            Person person = provider.Person;
            // The identifier pairs the NPI root with the provider's NPI. The single name copies
            // all five name parts and is marked with use L.
            var authorData = new AuthorData
            {
                Id = new IdentifierDataType(NpiRoot, provider.NPI),
                Name = new List<PersonName> { new PersonName { Prefix = person.Prefix, FirstName = person.FirstName, MiddleName = person.MiddleName, LastName = person.LastName, Suffix = person.Suffix, Use = "L" } }
            };
            // An address is added only when its first street line is non-empty, and a phone only
            // when its number is, so these lists may stay empty.
            if (person.Address1 != null && !string.IsNullOrEmpty(person.Address1.Address1))
            {
                authorData.Address.Add(new AddressData { StreetAddress1 = person.Address1.Address1, StreetAddress2 = person.Address1.Address2, City = person.Address1.City, State = person.Address1.State, ZipCode = person.Address1.Zip, Country = person.Address1.Country, Use = "WP" });
            }
            if (person.Phone1 != null && !string.IsNullOrEmpty(person.Phone1.PhoneNumber))
            {
                // The phone's use code comes from the telecom helper's mapping of the stored phone
                // type, a lookup that takes the object context.
                authorData.PhoneNumbers.Add(new PhoneData { Number = person.Phone1.PhoneNumber, Type = person.Phone1.PhoneType, Use = helpers.Telecom.MapFromDralanoPhoneType(objectContext, person.Phone1.PhoneType) });
            }
            if (!string.IsNullOrEmpty(person.Email1))
            {
                authorData.EmailAddresses.Add(new EmailData { Address = person.Email1 });
            }
            return authorData;
        }
    }
}
