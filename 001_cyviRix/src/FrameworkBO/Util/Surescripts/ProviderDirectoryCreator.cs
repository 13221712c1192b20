/*
 * Creates and fills a new ProviderDirectory record for a provider and an integration partner.
 * CreateProviderDirectory gets a fresh object from ProviderDirectoryFactory and passes it to
 * InitializeNewProviderDirectory. That method sets ownership and a provisional SPI, resolves the
 * parent organization, builds a NormalizedProviderDirectory and copies its name, address, email
 * and phones onto the record. It then stamps the active window and resets the remaining fields.
 */
using System;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.Surescripts
{
    public class ProviderDirectoryCreator
    {
        /// <summary>
        /// Set as a side effect of SetParentOrganization and read afterwards in
        /// InitializeNewProviderDirectory; it is null when no parent is found.
        /// </summary>
        private string organizationName;

        public ProviderDirectory CreateProviderDirectory(ObjectContext objectContext, Guid integrationPartnerUid, Guid providerUid, string spi)
        {
            var npd = CreateDirectory(objectContext);
            InitializeNewProviderDirectory(objectContext, npd, integrationPartnerUid, providerUid);
            return npd;
        }

        /// <summary>
        /// Derives the SPI root from the provider's other directory records. The first one returned
        /// with an SPI of at least 10 characters supplies its first 10 characters, so a
        /// 13-character SPI yields its 10-character prefix. With no such record it returns an empty
        /// string.
        /// </summary>
        public static string GetRootSPI(ProviderDirectory providerDirectory)
        {
            var directoryFactory = new ProviderDirectoryFactory(providerDirectory.Context);
            var dirs = directoryFactory.Find("ProviderUid = {0} and ProviderDirectoryUid != {1}", providerDirectory.ProviderUid, providerDirectory.ProviderDirectoryUid);
            foreach (var dir in dirs)
            {
                if (dir != null && !string.IsNullOrEmpty(dir.SPI) && dir.SPI.Length >= 10)
                {
                    return dir.SPI.Substring(0, 10);
                }
            }
            return string.Empty;
        }

        public void InitializeNewProviderDirectory(ObjectContext objectContext, ProviderDirectory pd, Guid integrationPartnerUid, Guid providerUid)
        {
            var provider = FindProvider(objectContext, providerUid);
            if (provider == null)
            {
                throw new ArgumentNullException("providerUid", "Unable to find Provider.");
            }

            // ProviderUid must be set before GetRootSPI, which queries the other directories by
            // it.
            pd.ProviderUid = provider.PersonUid;

            pd.Inactive = false;

            pd.PharmacyClearinghouseUid = integrationPartnerUid;

            // Marks the SPI as provisional; with no root found the result is just "(NEW)".
            pd.SPI = GetRootSPI(pd) + "(NEW)";

            // Must run before the normalized build below, which reads the organizationName this
            // call sets.
            SetParentOrganization(objectContext, integrationPartnerUid, pd);

            // The provisional SPI is passed as the identifier, so the builder's service-site
            // lookup matches a claim format value only if one holds that exact string.
            var npd = new NormalizedProviderDirectoryCreator().Create(FindProvider(objectContext, providerUid), organizationName, pd.SPI);

            pd.FirstName = npd.FirstName;
            pd.MiddleName =npd.MiddleName;
            pd.LastName = npd.LastName;
            pd.Suffix = npd.Suffix;
            pd.Prefix = npd.Prefix;

            // Address and phones are assigned only when the normalized value exists; otherwise the
            // record keeps its current values.
            if (npd.Address1 != null)
            {
                pd.Address = npd.Address1.AssignToAddress(pd.Address);
            }

            pd.Email = npd.Email1;

            if (npd.MainPhone != null)
            {
                pd.Phone1 = npd.MainPhone.AssignToPhone(pd.Phone1);
            }
            if (npd.Phone2 != null)
            {
                pd.Phone2 = npd.Phone2.AssignToPhone(pd.Phone2);
            }
            if (npd.Phone3 != null)
            {
                pd.Phone3 = npd.Phone3.AssignToPhone(pd.Phone3);
            }
            if (npd.Phone4 != null)
            {
                pd.Phone4 = npd.Phone4.AssignToPhone(pd.Phone4);
            }
            if (npd.Phone5 != null)
            {
                pd.Phone5 = npd.Phone5.AssignToPhone(pd.Phone5);
            }
            if (npd.Phone6 != null)
            {
                pd.Phone6 = npd.Phone6.AssignToPhone(pd.Phone6);
            }

            // The start time is the current UTC time formatted without a zone suffix, and the end
            // time is a fixed far-future value.
            pd.ActiveStartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss");

            pd.ActiveEndTime = "2099-12-31T00:00:00";
            // Runs last, so the identifier fields it nulls (NPI, DEA number and others) stay null
            // even though the normalized directory computed them. Only name, address, email and
            // phones carry over.
            ClearRemainingFields(pd);
        }

        private ProviderDirectory CreateDirectory(ObjectContext objectContext)
        {
            var factory = new ProviderDirectoryFactory(objectContext);
            return factory.CreateObject();
        }

        /// <summary>
        /// Copies the parent organization's ID onto the record and its name into organizationName.
        /// With no parent, the ID is left as it is and organizationName becomes null, so a name
        /// from an earlier call on this instance is never reused.
        /// </summary>
        private void SetParentOrganization(ObjectContext objectContext, Guid integrationPartnerUid, ProviderDirectory pd)
        {

            var parentOrganizationDirectory = new cyviRix.Prm.BusinessObject.NonEntityObjects.Organization.OrganizationRepository().ParentOrganizationDirectory(objectContext, integrationPartnerUid);
            if (parentOrganizationDirectory == null)
            {
                organizationName = null;
                return;
            }
            pd.OrganizationID = parentOrganizationDirectory.OrganizationID;
                organizationName = parentOrganizationDirectory.OrganizationName;

            }

        /// <summary>
        /// Returns whatever the factory finds for the Guid; InitializeNewProviderDirectory treats
        /// null as a missing provider.
        /// </summary>
        private Provider FindProvider(ObjectContext objectContext, Guid providerUid)
        {
            var pf = new ProviderFactory(objectContext);
            return pf.FindObject(providerUid);
        }

        private void ClearRemainingFields(ProviderDirectory pd)
        {
            pd.PortalID = null;
            pd.AccountID = null;
            pd.BackupPortalID = null;
            pd.FaxPortalName = null;
            pd.ServiceLevelList = null;
            pd.DefaultLocationServiceLevelNull = null;
            
            pd.Testflag = null;
            pd.SpecialtyTypeList = string.Empty;
            pd.InStoreNCPDPID = null;

            pd.Data2000WaiverID = null;
            pd.StateLicenseNumber = null;
            pd.MedicareNumber = null;
            pd.MedicaidNumber = null;
            pd.StateControlSubstanceNumber = null;
            pd.UPIN = null;
            pd.CertificateToPrescribe = null;
            pd.DEANumber = null;
            pd.NPI = null;
            pd.HIN = null;
            pd.MutuallyDefined = null;
            pd.REMSHealthcareProviderEnrollmentID = null;
            pd.DEAAuthorizingName = null;
            pd.FileID = null;
            pd.DentistLicenseNumber = null;
            pd.PPONumber = null;
            pd.PriorAuthorization = null;
            pd.Inactive = false;
            
        }
    }
}
