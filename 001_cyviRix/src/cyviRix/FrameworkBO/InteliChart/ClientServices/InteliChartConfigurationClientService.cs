/*
 * Reads and writes InteliChart settings stored as product parameters, checks the customer license
 * XML for the InteliChart asset, reports whether the related jobs, schedules and integration
 * partner records are active, and turns the bill-pay and statement processor groups on or off.
 * Every method takes the caller's ObjectContext and the class keeps no state of its own, so all
 * reads and writes go through that context and the parameter helpers. Some methods share stored
 * values: SetSubscriptionStatus raises the resubscribe flag that GetForceResubscribeStatus reads
 * and SetForceResubscribeStatus overwrites, the statements enable and disable methods write the
 * parameter IsStatementsEnabled reads, and GetInteliChartLicenseKey runs the license check before
 * reading the key.
 */
using System;
using System.Xml;

using Neo.Core;
using Neo.Extensions;

using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.WebServices;
using cyviRix.FrameworkBO.Interfaces.Intelichart;

namespace cyviRix.FrameworkBO.InteliChart.ClientServices
{
    /// <summary>
    /// Stateless implementation of IInteliChartConfigurationClientService, so one instance can
    /// serve any number of contexts; parameter keys are passed as literals mixing underscores, dots
    /// and spaces, and each must match its stored name exactly.
    /// </summary>
    public class InteliChartConfigurationClientService : IInteliChartConfigurationClientService
    {
        #region Authentication

        public string GetAuthenticationAddress(ObjectContext objectContext)
        {
            // Uses the overload without a fallback value, so what comes back for an unset
            // parameter depends on the repository, unlike the ID getters below that pass an
            // explicit default.
            return InteliChartListProductParameterRepository.GetListProductStringParameter(objectContext, "InteliChart_AuthTokenAddress");
        }

        public string GetBaseURL(
            ObjectContext objectContext
        )
        {
            return InteliChartListProductParameterRepository.GetListProductStringParameter(objectContext, "InteliChart_BaseURL");
        }

        public string GetClientID(ObjectContext objectContext)
        {
            // Falls back to an empty string when the parameter is unset, which callers can test
            // with string.IsNullOrEmpty.
            return
                InteliChartListProductParameterRepository.GetListProductStringParameter(objectContext,
                    "InteliChart.ClientId", string.Empty);
        }

        public string GetDralanoClientID(ObjectContext objectContext)
        {
            // Falls back to the literal GUID-format string shown here rather than to an empty
            // string, so an emptiness check on the result never detects an unset value.
            return
                InteliChartListProductParameterRepository.GetListProductStringParameter(objectContext,
                    "InteliChart.DralanoClientId", "00000000-0000-0000-0000-000000000000");
        }

        public string GetVendorID(ObjectContext objectContext)
        {
            // Empty when unset; HasVendorID relies on this fallback to tell whether a vendor ID
            // has already been stored.
            return
                    InteliChartListProductParameterRepository.GetListProductStringParameter(objectContext,
                        "InteliChart_VendorID", string.Empty);
        }

        public void SetVendorID(ObjectContext objectContext, string vendorID)
        {
            // Write-once rule: an empty argument is ignored and an existing value is never
            // replaced. For example, with no stored ID, SetVendorID("A") stores "A", and a later
            // SetVendorID("B") returns without writing, so the value stays "A".
            if(string.IsNullOrEmpty(vendorID) || HasVendorID(objectContext) == true)
            {
                return;
            }
            InteliChartListProductParameterRepository.SetListProductStringParameter(
                                    objectContext,
                                    "InteliChart_VendorID",
                                    vendorID
                                );
        }

        /// <summary>
        /// Reads back through GetVendorID, so an unset parameter yields its empty-string fallback
        /// and counts as having no vendor ID.
        /// </summary>
        private bool HasVendorID(ObjectContext objectContext)
        {
            string vendorID = GetVendorID(objectContext);
            return !string.IsNullOrEmpty(vendorID);
        }

        #endregion

        #region Message Log

        public int GetMessageLogRetentionDays(ObjectContext objectContext)
        {
            // Returns 90 when the parameter is unset.
            return
                InteliChartListProductParameterRepository.GetListProductIntegerParameter(objectContext,
                    "InteliChart_MessageLog_Retention_Days", 90);
        }

        #endregion

        #region License

        /// <summary>
        /// Licensed means the registration license XML has an Asset element with the Name shown
        /// under License, a Count above zero, and either no UsageEndDate or one that has not yet
        /// passed. A missing registration or an empty license string returns false before any
        /// parsing.
        /// </summary>
        public bool IsInteliChartLicensed(ObjectContext objectContext)
        {
            string license = RegistrationSvc.GetRegistrationInfo(objectContext)?.CustomerLicense;

            if (string.IsNullOrEmpty(license))
                return false;

            XmlDocument licenseDocument = new XmlDocument();
            // LoadXml throws XmlException on malformed license text, and nothing here catches it,
            // so a corrupt license surfaces as an exception instead of false.
            licenseDocument.LoadXml(license);

            XmlElement icLicense = (XmlElement)licenseDocument.SelectSingleNode("//License/Asset[@Name=\"540074\"]");
            if (icLicense == null)
            {
                return false;
            }

            // A missing Count attribute reads as 0 and so counts as unlicensed, as does a zero or
            // negative count.
            int licenseCount = icLicense.GetAttributeValue("Count", 0);
            if (licenseCount <= 0)
            {
                return false;
            }

            string usageEndDateString = icLicense.GetAttributeValue("UsageEndDate", null as string);
            if (string.IsNullOrEmpty(usageEndDateString))
            {
                // Never expires.
                return true;
            }

            DateTime endDate;
            // TryParse uses the current culture, so how the date string is read depends on the
            // server's regional settings.
            if (DateTime.TryParse(usageEndDateString, out endDate))
            {
                // TimeSpan.Days truncates toward zero and DateTime.Today is midnight. With today
                // the 10th, an end date of the 10th gives 0 and passes, and the 9th at 00:00 gives
                // -1 and fails; the 9th at 18:00 gives -6 hours, whose Days is 0, so it still
                // passes.
                return (endDate - DateTime.Today).Days >= 0;
            }

            // Parsing error.  Assume it's never expired
            return true;
        }

        /// <summary>
        /// Returns "" when unlicensed, but null when licensed and the asset has no LicenseKey
        /// attribute, so callers must handle both.
        /// </summary>
        public string GetInteliChartLicenseKey(ObjectContext objectContext)
        {
            if (IsInteliChartLicensed(objectContext) == false) return "";
            // Safe to dereference without checks only because the license check just above has
            // confirmed a registration, a non-empty license and the asset node; the registration
            // is read a second time rather than reused.
            string license = RegistrationSvc.GetRegistrationInfo(objectContext).CustomerLicense;

            XmlDocument licenseDocument = new XmlDocument();
            licenseDocument.LoadXml(license);

            XmlElement icLicense = (XmlElement)licenseDocument.SelectSingleNode("//License/Asset[@Name=\"540074\"]");
            // The asset lookup repeats the one in IsInteliChartLicensed and must keep the same
            // XPath, or the earlier check would no longer guarantee a non-null node here.
            return icLicense.GetAttributeValue("LicenseKey", null as string);
        }

        #endregion

        #region Jobs

        /// <summary>
        /// Every job and schedule check below works the same way: look up the single record by its
        /// system GUID and report active only if it exists and its Inactive flag is false, so a
        /// missing record reads as inactive instead of throwing.
        /// </summary>
        public bool IsInteliChartOutboundJobActive(ObjectContext objectContext)
        {
            // The GUID goes in as a FindFirst format argument in place of {0} rather than being
            // pasted into the query text.
            var job = new ListJobFactory(objectContext)?.FindFirst("JobUid = {0}", SystemGuid.InteliChartJobUid);
            if (job == null)
            {
                return false;
            }
            return job.Inactive == false;
        }

        public bool IsInteliChartInboundJobActive(ObjectContext objectContext)
        {
            var job = new ListJobFactory(objectContext)?.FindFirst("JobUid = {0}", SystemGuid.InteliChartInboundJobUid);
            if (job == null)
            {
                return false;
            }
            return job.Inactive == false;
        }

        public bool IsInteliChartTaskProcessorJobActive(ObjectContext objectContext)
        {
            var job = new ListJobFactory(objectContext)?.FindFirst("JobUid = {0}", SystemGuid.InteliChartTaskProcessorJobUid);
            if (job == null)
            {
                return false;
            }
            return job.Inactive == false;
        }

        public bool IsInteliChartPriorityTaskProcessorJobActive(ObjectContext objectContext)
        {
            var job = new ListJobFactory(objectContext)?.FindFirst("JobUid = {0}", SystemGuid.InteliChartPriorityTaskProcessorJobUid);
            if (job == null)
            {
                return false;
            }
            return job.Inactive == false;
        }

        public bool IsInteliChartSetupJobActive(ObjectContext objectContext)
        {
            var job = new ListJobFactory(objectContext)?.FindFirst("JobUid = {0}", SystemGuid.InteliChartSetupJobUid);
            if (job == null)
            {
                return false;
            }
            return job.Inactive == false;
        }

        public bool IsInteliChartBillingJobActive(ObjectContext objectContext)
        {
            var job = new ListJobFactory(objectContext)?.FindFirst("JobUid = {0}", SystemGuid.InteliChartBillingJobUid);
            if (job == null)
            {
                return false;
            }
            return job.Inactive == false;
        }

        public bool IsInteliChartOutboundScheduleActive(ObjectContext objectContext)
        {
            // Schedules are matched on JobScheduleUid, not JobUid, so a job can be active while
            // its schedule is inactive; callers needing both must call both checks.
            var schedule = new JobScheduleFactory(objectContext)?.FindFirst("JobScheduleUid = {0}", SystemGuid.InteliChartJobSchedule);
            if (schedule == null)
            {
                return false;
            }
            return schedule.Inactive == false;
        }

        public bool IsInteliChartInboundScheduleActive(ObjectContext objectContext)
        {
            var schedule = new JobScheduleFactory(objectContext)?.FindFirst("JobScheduleUid = {0}", SystemGuid.InteliChartInboundJobSchedule);
            if (schedule == null)
            {
                return false;
            }
            return schedule.Inactive == false;
        }

        public bool IsInteliChartTaskProcessorScheduleActive(ObjectContext objectContext)
        {
            var schedule = new JobScheduleFactory(objectContext)?.FindFirst("JobScheduleUid = {0}", SystemGuid.InteliChartTaskProcessorJobSchedule);
            if (schedule == null)
            {
                return false;
            }
            return schedule.Inactive == false;
        }

        public bool IsInteliChartPriorityTaskProcessorScheduleActive(ObjectContext objectContext)
        {
            var schedule = new JobScheduleFactory(objectContext)?.FindFirst("JobScheduleUid = {0}", SystemGuid.InteliChartPriorityTaskProcesssorJobSchedule);
            if (schedule == null)
            {
                return false;
            }
            return schedule.Inactive == false;
        }

        public bool IsInteliChartSetupScheduleActive(ObjectContext objectContext)
        {
            var schedule = new JobScheduleFactory(objectContext)?.FindFirst("JobScheduleUid = {0}", SystemGuid.InteliChartSetupJobSchedule);
            if (schedule == null)
            {
                return false;
            }
            return schedule.Inactive == false;
        }

        public bool IsInteliChartBillingScheduleActive(ObjectContext objectContext)
        {
            var schedule = new JobScheduleFactory(objectContext)?.FindFirst("JobScheduleUid = {0}", SystemGuid.InteliChartBillingJobSchedule);
            if (schedule == null)
            {
                return false;
            }
            return schedule.Inactive == false;
        }

        #endregion

        #region Integration

        public bool IsInteliChartIntegrationActive(ObjectContext objectContext)
        {
            // A missing partner record reads as inactive, just as for jobs.
            var integration = new ListIntegrationPartnerFactory(objectContext)?.FindFirst("IntegrationPartnerUid = {0}", SystemGuid.InteliChartIntegrationPartnerUid);
            if (integration == null)
            {
                return false;
            }
            return integration.Inactive == false;
        }

        public bool IsInteliChartJobPaused(ObjectContext objectContext)
        {
            // Calls the named database command with no parameters and unboxes the scalar straight
            // to bool, so the command must return a non-null bit; a null or DBNull result throws
            // instead of reading as false.
            return (bool)objectContext.ExecuteScalar("GetIsInteliChartPaused", null);
        }

        /// <summary>
        /// Nested helper that builds a literal SQL count of untransmitted message-log rows;
        /// GetErrorCountFromMessageLogOverTimeSpan does not use it and calls a stored command
        /// instead.
        /// </summary>
        public class ErrorMessageCount
        {
            public int Count { get; set; }

            public static string query(TimeSpan span)
            {
                // Only whole days of the span count, so 36 hours becomes 1 day and a 20-hour span
                // gives a cutoff of the current UTC time.
                DateTime start = DateTime.UtcNow.AddDays( -span.Days );
                // The cutoff is formatted into the SQL text with the current culture's DateTime
                // format, so the text the database receives varies with server regional settings.
                string query = string.Format(@"select count(*) from IcMessageLog where SuccessfullyTransmitted = 0 and SentDateTime >= '{0}'", start);
                return query;
            }
        }

        public int GetErrorCountFromMessageLogOverTimeSpan(ObjectContext objectContext, TimeSpan span)
        {
            DateTime now = DateTime.UtcNow;
            // Unlike the nested query helper, the full span is kept, hours and minutes included: a
            // span of 36 hours gives a start 36 hours before now in UTC.
            DateTime start = DateTime.UtcNow.Subtract(span);

            var stmt = new Neo.Database.DbObjectContextCommand("GetIntelichartErrorCount");
            stmt.AddParameter("@start", start);
            // The cast requires the command to return an int; a count returned as another numeric
            // type or as null fails here.
            int errorCount = (int)objectContext.ExecuteScalar(stmt);
            return errorCount;
        }

        public int GetResultLimit(ObjectContext objectContext)
        {
            // Returns 1000 when the parameter is unset.
            return ListProductParameter.GetIntegerValueWithDefault(
                objectContext,
                "InteliChart IcMessageLog Result Limit", 1000
            );
        }
        /// <summary>
        /// Defaults to false when unset; whether it overrides GetResultLimit is up to the caller,
        /// as the two are read separately.
        /// </summary>
        public bool GetResultUnLimit(ObjectContext objectContext)
        {
            return ListProductParameter.GetBoolValueWithDefault(
                objectContext,
                "InteliChart IcMessageLog Result UnLimit", false
            );
        }


        public bool GetSubscriptionStatus(
            ObjectContext objectContext
        )
        {
            // An unset parameter reads as not subscribed.
            return
                ListProductParameter.GetBoolValueWithDefault(objectContext,
                    "InteliChart.IsSubscribed", false);
        }

        public void SetSubscriptionStatus(ObjectContext objectContext, bool isSubscribed)
        {
             // This read defaults to true while GetSubscriptionStatus defaults to false, so with
             // the parameter unset, passing true finds no change and writes nothing, while passing
             // false stores false and raises the resubscribe flag.
             bool currentSubscirbeStatus =
                ListProductParameter.GetBoolValueWithDefault(objectContext,
                    "InteliChart.IsSubscribed", true);

            // Returning on no change keeps the resubscribe flag from being raised when the status
            // is set to the value it already has.
            if (currentSubscirbeStatus == isSubscribed)
                return;

            // update subscribe and request status
            ListProductParameter.SetParameterValue(objectContext, "InteliChart.IsSubscribed",
                    isSubscribed);

            // Raising this flag after any real change is what GetForceResubscribeStatus later
            // reports; nothing in this method ever clears it.
            ListProductParameter.SetParameterValue(objectContext, "InteliChart.RequiresSubscribeUpdate",
                     true);
        }

        public bool CanChangeBillPayStatus(ObjectContext objectContext)
        {
            // Reads the card-processing parameter with no fallback, so the result for an unset
            // parameter depends on GetParameterValue.
            return ListProductParameter.GetParameterValue<bool>(objectContext, "EasyPay EnableCreditCardProcessing");
        }

        /// <summary>
        /// Marks seven bill-pay processors, the billing job and its schedule active and sets the
        /// bill-pay parameter to true. Every lookup result is dereferenced without a null check, so
        /// each object must already exist in the context, or a NullReferenceException stops the
        /// method with the earlier steps already applied to their objects. Nothing here saves the
        /// context.
        /// </summary>
        public void EnableBillPay(
            ObjectContext objectContext
        )
        {
            // BillPay Processors
            ListIcPollingProcessor getBillPayMessageStatusProcessor =
                objectContext.GetObject<ListIcPollingProcessor>(
                    SystemGuid.PremiumPatientPortalBillPayPollPatientPaymentsProcessor);
            getBillPayMessageStatusProcessor.Inactive = false;

            ListIcRequestProcessor patientBillingAppliedDateProcessor =
                objectContext.GetObject<ListIcRequestProcessor>(
                    SystemGuid.PremiumPatientPortalBillPaySaveIntakeVendorPaymentAppliedDateProcessor);
            patientBillingAppliedDateProcessor.Inactive = false;

            ListIcPollingProcessor intakeTransactionInfo = objectContext.GetObject<ListIcPollingProcessor>(SystemGuid
                .PremiumPatientPortalBillPayPollIntakeTransactionInfoProcessor);
            intakeTransactionInfo.Inactive = false;

            ListIcProcessor savePatientPaymentAccountNumber = objectContext.GetObject<ListIcProcessor>(SystemGuid
                .PremiumPatientPortalBillPaySavePatientPaymentAccountNumberProcessor);
            savePatientPaymentAccountNumber.Inactive = false;

            ListIcProcessor savePatientBillingBalanceProcessor = objectContext.GetObject<ListIcProcessor>(SystemGuid
                .PremiumPatientPortalBillPaySavePatientBillingBalanceProcessor);
            savePatientBillingBalanceProcessor.Inactive = false;

            ListIcProcessor deletePatientBillingBalanceProcessor = objectContext.GetObject<ListIcProcessor>(SystemGuid
                .PremiumPatientPortalBillPayDeletePatientBillingBalanceProcessor);
            deletePatientBillingBalanceProcessor.Inactive = false;

            ListIcProcessor saveAppointmentPaymentDueProcessor = objectContext.GetObject<ListIcProcessor>(SystemGuid
                .PremiumPatientPortalBillPaySaveAppointmentPaymentDueProcessor);
            saveAppointmentPaymentDueProcessor.Inactive = false;

            // Keyed by a SystemGuid constant, while IsBillPayEnabled reads a literal key name.
            ListProductParameter.SetParameterValue(objectContext, SystemGuid.InteliChartBillPay, true);
            // The same job and schedule GUIDs are what IsInteliChartBillingJobActive and
            // IsInteliChartBillingScheduleActive look up, so after this those checks report
            // active.
            ListJob billPayJob = objectContext.GetObject<ListJob>(SystemGuid.InteliChartBillingJobUid);
            billPayJob.Inactive = false;

            JobSchedule jobSchedule = objectContext.GetObject<JobSchedule>(SystemGuid.InteliChartBillingJobSchedule);
            jobSchedule.Inactive = false;
        }
        
        /// <summary>
        /// Exact mirror of EnableBillPay with every flag set to inactive and the parameter set to
        /// false; the two lists must stay in step so that enabling and then disabling leaves no
        /// processor active. The same rule holds: every object must exist, since none of the
        /// lookups is null-checked.
        /// </summary>
        public void DisableBillPay(
            ObjectContext objectContext
        )
        {
            // BillPay Processors
            ListIcPollingProcessor getBillPayMessageStatusProcessor =
                objectContext.GetObject<ListIcPollingProcessor>(
                    SystemGuid.PremiumPatientPortalBillPayPollPatientPaymentsProcessor);
            getBillPayMessageStatusProcessor.Inactive = true;

            ListIcRequestProcessor patientBillingAppliedDateProcessor =
                objectContext.GetObject<ListIcRequestProcessor>(
                    SystemGuid.PremiumPatientPortalBillPaySaveIntakeVendorPaymentAppliedDateProcessor);
            patientBillingAppliedDateProcessor.Inactive = true;

            ListIcPollingProcessor intakeTransactionInfo = objectContext.GetObject<ListIcPollingProcessor>(SystemGuid
                .PremiumPatientPortalBillPayPollIntakeTransactionInfoProcessor);
            intakeTransactionInfo.Inactive = true;

            ListIcProcessor savePatientPaymentAccountNumber = objectContext.GetObject<ListIcProcessor>(SystemGuid
                .PremiumPatientPortalBillPaySavePatientPaymentAccountNumberProcessor);
            savePatientPaymentAccountNumber.Inactive = true;

            ListIcProcessor savePatientBillingBalanceProcessor = objectContext.GetObject<ListIcProcessor>(SystemGuid
                .PremiumPatientPortalBillPaySavePatientBillingBalanceProcessor);
            savePatientBillingBalanceProcessor.Inactive = true;

            ListIcProcessor deletePatientBillingBalanceProcessor = objectContext.GetObject<ListIcProcessor>(SystemGuid
                .PremiumPatientPortalBillPayDeletePatientBillingBalanceProcessor);
            deletePatientBillingBalanceProcessor.Inactive = true;

            ListIcProcessor saveAppointmentPaymentDueProcessor = objectContext.GetObject<ListIcProcessor>(SystemGuid
                .PremiumPatientPortalBillPaySaveAppointmentPaymentDueProcessor);
            saveAppointmentPaymentDueProcessor.Inactive = true;

            ListProductParameter.SetParameterValue(objectContext, SystemGuid.InteliChartBillPay, false);

            ListJob billPayJob = objectContext.GetObject<ListJob>(SystemGuid.InteliChartBillingJobUid);
            billPayJob.Inactive = true;

            JobSchedule jobSchedule = objectContext.GetObject<JobSchedule>(SystemGuid.InteliChartBillingJobSchedule);
            jobSchedule.Inactive = true;
        }

        public bool IsBillPayEnabled(
            ObjectContext objectContext
        )
        {
            // Reads its literal key with no fallback, so the result for an unset parameter depends
            // on GetParameterValue.
            return ListProductParameter.GetParameterValue<bool>(objectContext, "Intelichart.BillPay");
        }

        public bool GetForceResubscribeStatus(
            ObjectContext objectContext
        )
        {
            // An unset flag reads as false.
            return
                ListProductParameter.GetBoolValueWithDefault(objectContext,
                    "InteliChart.RequiresSubscribeUpdate", false);
        }

        public void SetForceResubscribeStatus(
            ObjectContext objectContext,
            bool status
        )
        {
            // Unlike SetSubscriptionStatus, this writes unconditionally and passes an extra true
            // argument to SetParameterValue.
            ListProductParameter.SetParameterValue(objectContext, "InteliChart.RequiresSubscribeUpdate", status, true);
        }

        /// <summary>
        /// Turns on the four statement processors and records the change in the parameter that
        /// IsStatementsEnabled reads. Only the metadata and data processors are null-checked and
        /// skipped when absent; the subscribe and unsubscribe processors must exist, or a
        /// NullReferenceException stops the method before the parameter is written.
        /// </summary>
        public void EnableStatementsFeature(
            ObjectContext objectContext
        )
        {
            ListIcProcessor saveStatementMetaData =
                objectContext.GetObject<ListIcProcessor>(SystemGuid
                .PremiumPatientPortalBillPaySaveStatementMetaDataProcessor);
            if (saveStatementMetaData != null)
            {
                saveStatementMetaData.Inactive = false;
            }

            ListIcRequestProcessor saveStatementData =
                objectContext.GetObject<ListIcRequestProcessor>(SystemGuid
                .PremiumPatientPortalBillPaySaveStatementDataProcessor);
            if (saveStatementData != null)
            {
                saveStatementData.Inactive = false;
            }

            ListIcProcessor saveStatementSubscribeRequest =
                objectContext.GetObject<ListIcProcessor>(SystemGuid
                    .PremiumPatientPortalBillPaySubscribeStatementRequestProcessor);
            saveStatementSubscribeRequest.Inactive = false;

            ListIcProcessor saveStatementUnsubscribeRequest =
                objectContext.GetObject<ListIcProcessor>(SystemGuid
                    .PremiumPatientPortalBillPayUnsubscribeStatementRequestProcessor);
            saveStatementUnsubscribeRequest.Inactive = false;

            ListProductParameter.SetParameterValue(objectContext, SystemGuid.InteliChartStatementsProcessors, true);
        }

        /// <summary>
        /// Mirror of EnableStatementsFeature with the same null-check pattern: the metadata and
        /// data processors may be absent, while the subscribe and unsubscribe processors must exist
        /// before the parameter is set to false.
        /// </summary>
        public void DisableStatementsFeature(
            ObjectContext objectContext
        )
        {
            ListIcProcessor saveStatementMetaData =
                objectContext.GetObject<ListIcProcessor>(SystemGuid
                    .PremiumPatientPortalBillPaySaveStatementMetaDataProcessor);

            if (saveStatementMetaData != null)
            {
                saveStatementMetaData.Inactive = true;
            }

            ListIcRequestProcessor saveStatementData =
                objectContext.GetObject<ListIcRequestProcessor>(SystemGuid
                    .PremiumPatientPortalBillPaySaveStatementDataProcessor);

            if (saveStatementData != null)
            {
                saveStatementData.Inactive = true;
            }

            ListIcProcessor saveStatementSubscribeRequest =
                objectContext.GetObject<ListIcProcessor>(SystemGuid
                    .PremiumPatientPortalBillPaySubscribeStatementRequestProcessor);
            saveStatementSubscribeRequest.Inactive = true;

            ListIcProcessor saveStatementUnsubscribeRequest =
                objectContext.GetObject<ListIcProcessor>(SystemGuid
                    .PremiumPatientPortalBillPayUnsubscribeStatementRequestProcessor);
            saveStatementUnsubscribeRequest.Inactive = true;

            ListProductParameter.SetParameterValue(objectContext, SystemGuid.InteliChartStatementsProcessors, false);
        }

        public bool IsStatementsEnabled(
            ObjectContext objectContext
        )
        {
            // Reflects the last statements enable or disable call, since both write this
            // parameter.
            return ListProductParameter.GetParameterValue<bool>(objectContext, SystemGuid.InteliChartStatementsProcessors);
        }

        public bool IsStatementsFeatureEnabled(
            ObjectContext objectContext
        )
        {
            // Reads a different parameter from IsStatementsEnabled, one that the enable and
            // disable methods here never write, so the two checks can disagree.
            return ListProductParameter.GetParameterValue<bool>(objectContext, SystemGuid.InteliChartFeatureStatements);
        }

        #endregion
    }
}
