/*
 * Builds a NormalizedProviderDirectory snapshot of a provider for a given organization name and
 * SPI identifier. Create first fills the person-level fields (specialty, emails, SSN, addresses)
 * in the initializer. It then runs three helpers on the same object. Identifiers are looked up as
 * claim format values for the service site that holds the given SPI. Names are copied from the
 * person, and up to four person phones are ranked into work, fax and numbered slots through
 * OrderdPhoneNumbers.
 */
using System;
using FrameworkBO.Values;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.Surescripts
{
    public class NormalizedProviderDirectoryCreator
    {
        public NormalizedProviderDirectory Create(Provider provider, string organizationName, string spi)
        {
            // The specialty name is read only when a specialty is set; an empty Guid gives an
            // empty name and provider.Specialty is not touched.
            var npd = new NormalizedProviderDirectory(provider.PersonUid)
            {
                SpecialtyUid = provider.SpecialtyUid,
                SpecialtyName = provider.SpecialtyUid == Guid.Empty ? string.Empty : provider.Specialty.Name,
                Email1 = provider.Person.Email1,
                Email2 = provider.Person.Email2,
                SocialSecurityNumber = provider.Person.SocialSecurityNumber,
                Address1 = AddressValue.Create(provider.Person.Address1),
                Address2 = AddressValue.Create(provider.Person.Address2),
                OrganizationName = organizationName,
                Identifier = spi
            };
            // This has to run after the initializer, because it reads Identifier and may overwrite
            // the SocialSecurityNumber copied from the person.
            GetIdentifiers(npd, provider);
            GetName(npd, provider);
            GetPhoneNumbers(npd, provider);
            return npd;
        }

        private void GetName(NormalizedProviderDirectory npd, Provider provider)
        {
            npd.FirstName = provider.Person.FirstName;
            npd.MiddleName = provider.Person.MiddleName;
            npd.LastName = provider.Person.LastName;
            npd.Suffix = provider.Person.Suffix;
            npd.Prefix = provider.Person.Prefix;
        }

        /// <summary>
        /// The first work-type phone becomes MainPhone, the first fax becomes Phone2, and the rest
        /// fill Phone3 to Phone6 in their original order. For example, Phone1 work, Phone2 of
        /// another type and Phone3 fax give MainPhone = Phone1, Phone2 = the fax and Phone3 = the
        /// other phone. Slots with no phone are left unset.
        /// </summary>
        private void GetPhoneNumbers(NormalizedProviderDirectory npd, Provider provider)
        {
            var opn = OrderPhoneNumbers(provider);

            var pd = opn.GetOrderedPhoneNumber("work");
            if (pd != null)
            {
                npd.MainPhone = PhoneValue.Create(pd);
            }
            pd = opn.GetOrderedPhoneNumber("fax");
            if (pd != null)
            {
                npd.Phone2 = PhoneValue.Create(pd);
            }
            pd = opn.GetOrderedPhoneNumber("3");
            if (pd != null)
            {
                npd.Phone3 = PhoneValue.Create(pd);
            }
            pd = opn.GetOrderedPhoneNumber("4");
            if (pd != null)
            {
                npd.Phone4 = PhoneValue.Create(pd);
            }
            pd = opn.GetOrderedPhoneNumber("5");
            if (pd != null)
            {
                npd.Phone5 = PhoneValue.Create(pd);
            }
            pd = opn.GetOrderedPhoneNumber("6");
            if (pd != null)
            {
                npd.Phone6 = PhoneValue.Create(pd);
            }
        }

        /// <summary>
        /// Only phones with a non-empty number are added, so gaps close up: if Phone1 is blank,
        /// Phone2 becomes entry 1. The capacity of 4 matches the four person phones, and Order must
        /// run before any slot is read.
        /// </summary>
        private OrderdPhoneNumbers OrderPhoneNumbers(Provider provider)
        {
            var opn = new OrderdPhoneNumbers(4);
            if (!string.IsNullOrEmpty(provider.Person.Phone1.PhoneNumber))
            {
                opn.Add(provider.Person.Phone1);
            }
            if (!string.IsNullOrEmpty(provider.Person.Phone2.PhoneNumber))
            {
                opn.Add(provider.Person.Phone2);
            }
            if (!string.IsNullOrEmpty(provider.Person.Phone3.PhoneNumber))
            {
                opn.Add(provider.Person.Phone3);
            }
            if (!string.IsNullOrEmpty(provider.Person.Phone4.PhoneNumber))
            {
                opn.Add(provider.Person.Phone4);
            }
            opn.Order();
            return opn;
        }

        /// <summary>
        /// Returns the value for one identifier type. It prefers the entry for the given service
        /// site and falls back to the provider-wide entry stored with an empty site Guid. It
        /// returns an empty string when neither exists.
        /// </summary>
        private string GetClaimFormatValue(ClaimFormatValueFactory cfvf, Guid providerUid, Guid serviceSiteUid, Guid claimFormatValueTypeUid)
        {
            var cfv = cfvf.FindFirst("ProviderUid = {0} and ServiceSiteUid = {1} and ClaimFormatValueTypeUid = {2}", providerUid, serviceSiteUid, claimFormatValueTypeUid);
            if (cfv != null)
            {
                return cfv.Value;
            }
            // With an empty site the fallback query would only repeat the first one, so it is
            // skipped.
            if (serviceSiteUid == Guid.Empty)
            {
                return string.Empty;
            }
            cfv = cfvf.FindFirst("ProviderUid = {0} and ServiceSiteUid = {1} and ClaimFormatValueTypeUid = {2}", providerUid, Guid.Empty, claimFormatValueTypeUid);
            if (cfv != null)
            {
                return cfv.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// The service site comes from the claim format value whose Value equals the directory's
        /// SPI. If none matches, every lookup below uses the provider-wide (empty site) entries.
        /// </summary>
        private void GetIdentifiers(NormalizedProviderDirectory npd, Provider provider)
        {
            var cfvf = new ClaimFormatValueFactory(provider.Context);
            var cfv_spi = cfvf.FindFirst("ProviderUid = {0} and Value = {1} and ClaimFormatValueTypeUid = {2}", provider.PersonUid, npd.Identifier, SystemGuid.SPIClaimFormatValueTypeUid);
            var serviceSiteUid = cfv_spi == null ? Guid.Empty : cfv_spi.ServiceSiteUid;

            npd.NPI = GetClaimFormatValue(cfvf, provider.PersonUid, serviceSiteUid, SystemGuid.NPIClaimFormatValueTypeUid);
            npd.DEANumber = GetClaimFormatValue(cfvf, provider.PersonUid, serviceSiteUid, SystemGuid.DEAClaimFormatValueTypeUid);
            npd.StateLicenseNumber = GetClaimFormatValue(cfvf, provider.PersonUid, serviceSiteUid, SystemGuid.SurescriptsStateLicenseNumberClaimFormatValueTypeUid);
            npd.CertificateToPrescribe = GetClaimFormatValue(cfvf, provider.PersonUid, serviceSiteUid, SystemGuid.CTPClaimFormatValueTypeUid);
            npd.UPIN = GetClaimFormatValue(cfvf, provider.PersonUid, serviceSiteUid, SystemGuid.UPINClaimFormatValueTypeUid);
            npd.MedicareNumber = GetClaimFormatValue(cfvf, provider.PersonUid, serviceSiteUid, SystemGuid.MedicareProviderIDClaimFormatValueTypeUid);
            npd.MedicaidNumber = GetClaimFormatValue(cfvf, provider.PersonUid, serviceSiteUid, SystemGuid.MedicaidProviderIDClaimFormatValueTypeUid);

            // A stored SSN replaces the person's SSN only when it is non-empty, so a missing entry
            // keeps the value set in the initializer.
            var ssn = GetClaimFormatValue(cfvf, provider.PersonUid, serviceSiteUid, SystemGuid.SSNClaimFormatValueTypeUid);
            if (!string.IsNullOrEmpty(ssn))
            {
                npd.SocialSecurityNumber = ssn;
            }

            // These identifiers have no source here and are set to empty strings.
            npd.Data2000WaiverID = string.Empty;
            npd.HIN = string.Empty;
            npd.StateControlSubstanceNumber = string.Empty;
            npd.REMSHealthcareProviderEnrollmentID = string.Empty;
            npd.MutuallyDefined = string.Empty;
        }
    }
}
