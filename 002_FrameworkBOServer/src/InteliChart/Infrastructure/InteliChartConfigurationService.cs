/*
 * Reads and writes the integration's settings, which are stored as list product parameters, and
 * answers status questions about it: whether the customer license covers it, whether its job,
 * schedule and integration partner records are active, and what the message log says about recent
 * authentication and errors. Each status method opens its own object context, queries, and
 * disposes the context before returning, so the calls share no state and can run in any order. Raw
 * SQL lookups go through SqlHelper with the database name and schema taken from the same context
 * provider. The license key lookup reuses the license check and returns an empty string when that
 * check fails.
 */
using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
using System;
using System.Xml;

using cyviRix.FrameworkBO.Interfaces;

using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using cyviRix.Framework.Xml;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Util;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public class InteliChartConfigurationService : InteliChartRepositoryBase, IInteliChartConfigurationService
    {
        /// <summary>
        /// The context provider is passed to the base class, and GetNames later reads its DBContext
        /// for the raw SQL queries.
        /// </summary>
        public InteliChartConfigurationService(IAppServerDbContext dbContextProvider)
            : base(dbContextProvider)
        {
        }

        #region Authentication Url parameter

        /// <summary>
        /// Gets the authentication address.
        /// </summary>
        /// <returns></returns>
        public string GetAuthenticationAddress()
        {
            return GetListProductStringParameter("InteliChart_AuthTokenAddress");
        }

        public void SetAuthenticationAddress(string authenticationAddress)
        {
            SetListProductStringParameter("InteliChart_AuthTokenAddress", authenticationAddress);
        }

        #endregion

        #region Base Url parameter

        /// <summary>
        /// Gets the base URL.
        /// </summary>
        /// <returns></returns>
        public string GetBaseURL()
        {
            return GetListProductStringParameter("InteliChart_BaseURL");
        }

        public void SetBaseURL(string baseURL)
        {
            SetListProductStringParameter("InteliChart_BaseURL", baseURL);
        }        
        #endregion

        #region Vendor ID Parameter

        /// <summary>
        /// Passes an empty string as the fallback value, so an unset client id comes back as empty
        /// rather than null.
        /// </summary>
        public string GetClientID() => GetListProductStringParameter("InteliChart.ClientId", string.Empty);

        /// <summary>
        /// Passes a fixed identifier as the fallback value, so a value is returned even when this
        /// parameter has never been set.
        /// </summary>
        public string GetDralanoClientID() => GetListProductStringParameter("InteliChart.DralanoClientId", "1059d65e-121d-4fa3-a262-c6f4d4999640");

        /// <summary>
        /// Gets the vendor ID.
        /// </summary>
        /// <returns></returns>
        public string GetVendorID()
        {
            return GetListProductStringParameter("InteliChart_VendorID", string.Empty);
        }

        /// <summary>
        /// Sets the vendor ID. (Will only set when not already set).
        /// </summary>
        /// <returns></returns>
        public void SetVendorID(string vendorID)
        {
            // Write-once: an empty input is ignored, and an existing non-empty value is never
            // overwritten, so a second call with a different id has no effect.
            if (string.IsNullOrEmpty(vendorID) || HasVendorID())
                return;

            SetListProductStringParameter("InteliChart_VendorID", vendorID);
        }

        /// <summary>
        /// Determines whether [is vendor ID set].
        /// </summary>
        /// <returns></returns>
        public bool HasVendorID()
        {
            // Null and empty both count as unset, so a stored empty string can still be replaced
            // through SetVendorID.
            return !String.IsNullOrEmpty(GetVendorID());
        }

        #endregion

        #region Message Retention Days

        public int GetMessageLogRetentionDays()
        {
            // 90 days is the fallback when the parameter is absent.
            return GetListProductIntegerParameter("InteliChart_MessageLog_Retention_Days", 90);
        }

        public void SetMessageLogRetentionDays(int messageLogRetentionDays)
        {
            SetListProductIntegerParameter("InteliChart_MessageLog_Retention_Days", messageLogRetentionDays);
        }
        #endregion

        /// <summary>
        /// Determines whether the customer has an Inteli Chart license.
        /// </summary>
        /// <returns></returns>
        public bool IsInteliChartLicensed()
        {
            string licenseXml;
            // The context is only needed to fetch the registration info, and it is disposed before
            // the XML is parsed.
            using (var objectContext = GetContext(TraceLocation()))
            {
                // A missing registration record or license gives null here, which leads to a false
                // result below.
                licenseXml = FrameworkBO.WebServices.RegistrationSvc.GetRegistrationInfo(objectContext)?.CustomerLicense;
            }

            if (string.IsNullOrEmpty(licenseXml)) return false;

            var doc = new XmlDocument();
            // LoadXml throws on malformed license text, and the exception is not caught here.
            doc.LoadXml(licenseXml);

            // Finds the asset element by its Name attribute anywhere under a License element; if
            // there is no match, the customer is not licensed.
            var asset = ((XmlElement)doc.SelectSingleNode("//License/Asset[@Name=\"540074\"]"));
            if (asset == null) return false;

            // Check number of instances
            var quantity = asset.GetAttributeValue<int>("Count", 0);
            // 0 is passed as the fallback for Count, so a missing count is handled like zero and
            // means not licensed.
            if (quantity <= 0) return false;

            // If no end date found in licensing, then assume a perpetual license
            var endString = asset.GetAttributeValue<string>("UsageEndDate", null);
            // A missing end date is treated as a perpetual license.
            if(string.IsNullOrEmpty(endString))
                return true;
            
            // Handle the expired case
            if (DateTime.TryParse(endString, out var endDate))
            {
                // Days is the whole-day part of the difference, truncated toward zero. An end date
                // of today gives 0 and passes, and yesterday at midnight gives -1 and fails.
                // Yesterday at noon gives -0.5 days, whose Days is 0, so it still passes.
                var res = (endDate - DateTime.Today).Days;
                return res >= 0;
            }

            // if the end license date couldn't be parsed to what we expect, assume perpetual license
            return true;
        }

        /// <summary>
        /// Retrieves the inteli chart license key.
        /// </summary>
        /// <returns></returns>
        public string GetInteliChartLicenseKey()
        {
            // Runs the license check first, so an unlicensed or expired customer gets an empty
            // string rather than a key.
            if (!IsInteliChartLicensed())
                return "";

            string licenseXml;

            using (var objectContext = GetContext(TraceLocation()))
            {
                // Fetches the registration info again in a fresh context. The check above returned
                // true only when this license text was non-empty and contained the asset.
                licenseXml = FrameworkBO.WebServices.RegistrationSvc.GetRegistrationInfo(objectContext).CustomerLicense;

            }

            var doc = new XmlDocument();
            doc.LoadXml(licenseXml);

            // Null is the fallback, so an asset without a LicenseKey attribute returns null.
            var result = ((XmlElement)doc.SelectSingleNode("//License/Asset[@Name=\"540074\"]")).GetAttributeValue<string>("LicenseKey", null);
            return result;
        }


        public bool IsInteliChartJobActive()
        {
            using (var objectContext = GetContext(TraceLocation()))
            {
                // Finds the job record by its fixed system id, and reports a missing record as
                // inactive.
                var job = new ListJobFactory(objectContext)?.FindFirst("JobUid = {0}", SystemGuid.InteliChartJobUid);
                if (job == null)
                {
                    return false;
                }
                // A job counts as active only when the record exists and its Inactive flag is
                // false.
                return !job.Inactive;
            }
        }

        public bool IsInteliChartScheduleActive()
        {
            using (var objectContext = GetContext(TraceLocation()))
            {
                // Applies the same rule as the job check, here to the job schedule record.
                var job = new JobScheduleFactory(objectContext)?.FindFirst("JobScheduleUid = {0}", SystemGuid.InteliChartJobSchedule);
                if (job == null)
                {
                    return false;
                }
                return !job.Inactive;
            }
        }
        public bool IsInteliChartIntegrationActive()
        {
            using (var objectContext = GetContext(TraceLocation()))
            {
                // Applies the same rule again, here to the integration partner record.
                var job = new ListIntegrationPartnerFactory(objectContext)?.FindFirst("IntegrationPartnerUid = {0}", SystemGuid.InteliChartIntegrationPartnerUid);
                if (job == null)
                {
                    return false;
                }
                return !job.Inactive;
            }
        }

        /// <summary>
        /// Retrieves only the most recent authentication result from MessageLog table
        /// </summary>
        /// <returns></returns>
        public bool? IsLastAuthenticationSuccessful()
        {
            IEntityObjectList<IcMessageLog> messageLogs;

            using (var objectContext = GetContext(TraceLocation()))
            {
                var messageLogFactory = new IcMessageLogFactory(objectContext);
                    // Loads only authentication messages that have a reply time.
                    messageLogs = messageLogFactory.Find(
                    "MessageName = 'Authentication' AND RepliedDateTime != {0}", null);

                // Null means no authentication has been recorded, which is different from false
                // for a failed one.
                if ((messageLogs == null) || (messageLogs.Count == 0) )
                {
                    //There are no messages associated with this request type: The default value (no info available ) will be returned
                    return null;
                }

                DateTime latestTime = DateTime.MinValue;
                bool? latestMsgResult = null;
                foreach (IcMessageLog msg in messageLogs)
                {
                    // Keeps the result of the latest reply. Because the comparison is strict, a
                    // tie keeps the earlier-listed message, and if every reply time is MinValue
                    // the result stays null.
                    if (msg.RepliedDateTime > latestTime)
                    {
                        latestTime = msg.RepliedDateTime;
                        latestMsgResult = msg.SuccessfullyTransmitted;
                    }
                }
                return latestMsgResult;
            }
        }

        /// <summary>
        /// Retrieves the number of errors from MessageLog that are above a time span from current time.
        /// </summary>
        /// <returns></returns>
        public int GetErrorCountFromMessageLogOverTimeSpan(TimeSpan span)
        {
            // The window is measured back from local time. At 10:00 with a one-hour span, failed
            // messages sent at or after 09:00 are counted.
            var currentDateTime = DateTime.Now;
            var backDateTime = currentDateTime.Subtract(span);
            using (var objectContext = GetContext(TraceLocation()))
            {
                // Counts only failed sends that have a message object id.
                var messageLogs = new IcMessageLogFactory(objectContext).Find(
                    "SuccessfullyTransmitted = 0 AND SentDateTime >= {0} AND MessageObjectId != {1}", backDateTime, null);

                return messageLogs == null ? 0 : messageLogs.Count;
            }
        }

        /// <summary>
        /// Gets the inteli chart error message recipients.
        /// </summary>
        public InteliChartJobNotification GetInteliChartErrorMessageRecipients()
        {
            // Runs a raw SQL query against the database and schema from GetNames. The notification
            // constructor then collapses the rows into one settings object.
            return new InteliChartJobNotification(SqlHelper.SelectSingleResultSet<JobNotificationRecipientDto>(JobNotificationDbAccess.GetRecipientsQuery(), this.GetNames()));
        }

        public bool ResendMessageToPatientWithPriority()
        {
            return GetListProductBoolParameter("InteliChart_ResendMessageToPatientWithPriority");
        }

        public bool ResendDeleteMessageToPatientWithPriority()
        {
            return GetListProductBoolParameter("InteliChart_ResendDeleteMessageWithPriority");
        }

        [Serializable]
        private class GetResultSetLimitValue
        {
            /// <summary>
            /// The column is aliased to Maximum so that it matches this class's property name.
            /// </summary>
            public static string Query() => "select Maximum = IntegerValue from ListProductParameter where ParameterName = 'InteliChart IcMessageLog Result Limit'";

            public int Maximum { get; set; }
        }

        [Serializable]
        private class GetResultSetUnlimitedFlag
        {
            /// <summary>
            /// The column is aliased to IsUnlimited so that it matches this class's property name.
            /// </summary>
            public static string Query() => "select IsUnlimited = BoolValue from ListProductParameter where ParameterName = 'InteliChart IcMessageLog Result UnLimit'";

            public bool IsUnlimited { get; set; }
        }


        public bool GetUnlimitedFlag()
        {
            var resultSet = SqlHelper.SelectSingleResultSet<GetResultSetUnlimitedFlag>(GetResultSetUnlimitedFlag.Query(), GetNames());
            // Only the first row is used, and if there is no row the result is false.
            return resultSet != null && resultSet.Count != 0 ? resultSet[0].IsUnlimited : false;
        }

        public int GetLimitCount()
        {
            var resultSet = SqlHelper.SelectSingleResultSet<GetResultSetLimitValue>(GetResultSetLimitValue.Query(), GetNames());
            // With no row, the limit falls back to 1000.
            return resultSet != null && resultSet.Count != 0 ? resultSet[0].Maximum : 1000;
        }

        /// <summary>
        /// updates the setup JS (on startup) to run immediately.  use only on startup.
        /// </summary>
        public void UpdateSetupJobScheduleToRunImmediately()
        {
            using (var objectContext = GetContext(TraceLocation()))
            {
                // The flag change reaches the database only through the SaveChanges call that
                // follows, made on the same context.
                objectContext.GetObject<JobSchedule>(SystemGuid.InteliChartSetupJobSchedule).RunImmediately = true;
                objectContext.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the database name and schema for raw SQL, taken from the same context provider
        /// that was passed to the constructor.
        /// </summary>
        private (string DbName, string DbSchema) GetNames() => SqlHelper.GetNames(DbContextProvider.DBContext);
    }
}
