/*
 * Decides whether a product's concurrent licenses can be taken, and records each use as a
 * ProductConcurrentLicenseUse row. RegisterLicenseUse first asks CanRegisterForLicense. That check
 * compares the licensed count from LicenseVerification with the number of uses a stored procedure
 * counts inside a five-minute window. An application instance that already holds a use is let
 * through regardless. On success the new row's uid is returned, and callers pass it to
 * UpdateLicenseUse and DisposeLicenseUse. Each method opens its own named object context and
 * disposes it before returning.
 */
using FrameworkBO.Util;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;
using System;

namespace cyviRix.FrameworkBO.Util
{
    public class ProductConcurrentLicenseUseService
    {
        /// <summary>
        /// Default window, sent as 300 seconds to dbo.GetNumberOfProductLicensesInUse when
        /// GetNumberOfLicensesInUse gets no override.
        /// </summary>
        private readonly TimeSpan expiredTimeSpan = new TimeSpan(0, 5, 0);

        /// <summary>
        /// RegisterLicenseUse copies the check's value into its response; only LicensesAvaliable
        /// comes with a non-empty uid.
        /// </summary>
        public enum LicenseStatus { NoLicencesAvaliable, DoesNotHaveValidLicense, LicensesAvaliable }

        /// <summary>
        /// Deletes the use row by uid; when no row has that uid nothing is saved and false is
        /// returned, so a second call for the same uid returns false.
        /// </summary>
        public bool DisposeLicenseUse(IDBContext dbContext, Guid licenseUseUid)
        {
            using (var oc = dbContext.GetObjectContext("LicenseDisposal"))
            {
                var licenseUse = oc.GetObjectFromTable<ProductConcurrentLicenseUse>(licenseUseUid);
                if (licenseUse != null)
                {
                    licenseUse.Delete();
                    oc.SaveChanges();
                    return true;
                }
                return false;
            }
        }

        public LicenseUseResponseObject RegisterLicenseUse(IDBContext dbContext, Guid currentUserUid, string machineName, string productCode, Guid applicationInstanceUid)
        {
            var licenseUse = CanRegisterForLicense(dbContext, applicationInstanceUid, productCode);
            LicenseUseResponseObject responseObject = new LicenseUseResponseObject();

            // Any status other than LicensesAvaliable short-circuits with Guid.Empty, so no row is
            // written.
            if (licenseUse != LicenseStatus.LicensesAvaliable)
            {
                responseObject.LicenseStatus = licenseUse;
                responseObject.LicenseUid = Guid.Empty;
            }
            else
            {
                using (var oc = dbContext.GetObjectContext("RegisterLicenseuse"))
                {
                    ProductConcurrentLicenseUse licenseObject = oc.CreateObject<ProductConcurrentLicenseUse>();
                    licenseObject.UserUid = currentUserUid;
                    licenseObject.MachineName = machineName;
                    licenseObject.ProductCode = productCode;
                    licenseObject.ApplicationInstanceUid = applicationInstanceUid;
                    oc.SaveChanges();
                    responseObject.LicenseStatus = LicenseStatus.LicensesAvaliable;
                    // This uid is what callers later hand to UpdateLicenseUse and
                    // DisposeLicenseUse.
                    responseObject.LicenseUid = licenseObject.ProductConcurrentLicenseUseUid;
                }
            }
            return responseObject;

        }

        /// <summary>
        /// Runs dbo.UpdateProductConcurrentLicenseUse for one use and returns true when the scalar
        /// it yields, read as a row count, is above zero.
        /// </summary>
        public bool UpdateLicenseUse(IDBContext dbContext, Guid licenseUseUid)
        {
            using (var oc = dbContext.GetObjectContext("UpdateLicenseUse"))
            {
                DbObjectContextCommand command = new DbObjectContextCommand("dbo.UpdateProductConcurrentLicenseUse");
                command.AddParameter("@productConcurrentLicenseUseUid", licenseUseUid);
                var numberOfRowsAffected = (int)oc.DbDataStore.ExecuteScalar(command);

                return numberOfRowsAffected > 0;
            }
        }

        /// <summary>
        /// Order matters: a license count of zero or less returns DoesNotHaveValidLicense first,
        /// then an instance that already holds a use passes without counting, else a seat is free
        /// only while max exceeds in-use; e.g. max 5 with 5 in use gives NoLicencesAvaliable for a
        /// new instance but LicensesAvaliable for one already registered.
        /// </summary>
        public LicenseStatus CanRegisterForLicense(IDBContext dbContext, Guid applicationInstanceUid, string productCode)
        {
            using (var oc = dbContext.GetObjectContext("CanRegisterForLicense"))
            {
                int maxNumberOfLicences = GetMaxNumberOfLicenses(dbContext, productCode);
                if (maxNumberOfLicences <= 0)
                    return LicenseStatus.DoesNotHaveValidLicense;

                if (HasAnyLicencesUsedBySameApplication(oc, applicationInstanceUid))
                    return LicenseStatus.LicensesAvaliable;

                int licensesInUse = GetNumberOfLicensesInUse(dbContext, productCode);
                if (maxNumberOfLicences > licensesInUse)
                    return LicenseStatus.LicensesAvaliable;

                return LicenseStatus.NoLicencesAvaliable;
            }
        }
        /// <summary>
        /// Returns the stored procedure's count, or -1 when the scalar is null, DBNull or not an
        /// int.
        /// </summary>
        private int GetNumberOfLicensesInUse(IDBContext dbContext, string productCode, int? expiredTimeSpanInSeconds = null)
        {
            using (var oc = dbContext.GetObjectContext("GetNumberOfLicenses"))
            {
                DbObjectContextCommand command = new DbObjectContextCommand("dbo.GetNumberOfProductLicensesInUse");
                command.AddParameter("@productCode", productCode);
                // An explicit seconds value wins; otherwise the five-minute default, 300, is sent.
                command.AddParameter("@timespanInSeconds", expiredTimeSpanInSeconds??expiredTimeSpan.TotalSeconds);
                object returnValue = oc.ExecuteScalar(command);
                if (returnValue != null && returnValue != DBNull.Value && returnValue is int)
                {
                    return (int)returnValue;
                }
                return -1;
            }
        }

        /// <summary>
        /// CanRegisterForLicense treats a result of zero or less as having no valid license.
        /// </summary>
        private int GetMaxNumberOfLicenses(IDBContext dbContext, string productCode)
        {
            LicenseVerification licenseVerification = new LicenseVerification();
            return licenseVerification.GetLicenseCount(dbContext, productCode);
        }

        /// <summary>
        /// Matches rows only on the instance uid, so any use by that instance counts, whatever its
        /// product code.
        /// </summary>
        private bool HasAnyLicencesUsedBySameApplication(ObjectContext oc, Guid applicationInstanceUid)
        {
            FetchSpecification<ProductConcurrentLicenseUse> fetch = new FetchSpecification<ProductConcurrentLicenseUse>(oc);
            fetch.Qualifier = Qualifier.Format("ApplicationInstanceUid = {0}", applicationInstanceUid);
            return oc.CountObjects(fetch) > 0;
        }
    }
}
