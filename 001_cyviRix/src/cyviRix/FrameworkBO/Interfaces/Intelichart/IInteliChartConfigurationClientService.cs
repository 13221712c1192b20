/*
 * Declares read and write access to integration settings, and every call takes the ObjectContext
 * it works through. It covers client and vendor identifiers, endpoint addresses, per-job and
 * per-schedule activity flags, licensing, result limits, subscription state, and the bill-pay and
 * statements feature toggles. Most members are getters, and the void members are the setters and
 * enable/disable switches.
 */
using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Intelichart
{
    /// <summary>
    /// Interface for inteli-chart configuration client interaction
    /// </summary>
    public interface IInteliChartConfigurationClientService
    {
        string GetClientID(ObjectContext objectContext);

        string GetDralanoClientID(ObjectContext objectContext);

        string GetVendorID(ObjectContext objectContext);

        string GetAuthenticationAddress(ObjectContext objectContext);

        string GetBaseURL(ObjectContext objectContext);

        int GetMessageLogRetentionDays(ObjectContext objectContext);

        /// <summary>
        /// Each job has its own activity query, declared apart from the matching schedule query
        /// further down, so the two flags are read through separate calls.
        /// </summary>
        bool IsInteliChartOutboundJobActive(ObjectContext objectContext);

        bool IsInteliChartInboundJobActive(ObjectContext objectContext);

        bool IsInteliChartTaskProcessorJobActive(ObjectContext objectContext);

        bool IsInteliChartPriorityTaskProcessorJobActive(ObjectContext objectContext);

        bool IsInteliChartBillingJobActive(ObjectContext objectContext);

        bool IsInteliChartSetupJobActive(ObjectContext objectContext);

        bool IsInteliChartLicensed(ObjectContext objectContext);

        string GetInteliChartLicenseKey(ObjectContext objectContext);

        bool IsInteliChartOutboundScheduleActive(ObjectContext objectContext);

        bool IsInteliChartInboundScheduleActive(ObjectContext objectContext);

        bool IsInteliChartTaskProcessorScheduleActive(ObjectContext objectContext);

        bool IsInteliChartPriorityTaskProcessorScheduleActive(ObjectContext objectContext);

        bool IsInteliChartSetupScheduleActive(ObjectContext objectContext);

        bool IsInteliChartBillingScheduleActive(ObjectContext objectContext);

        bool IsInteliChartJobPaused(ObjectContext objectContext);

        /// <summary>
        /// Takes a TimeSpan rather than start and end dates, so the window is given as a length,
        /// not as fixed bounds.
        /// </summary>
        int GetErrorCountFromMessageLogOverTimeSpan(ObjectContext objectContext, TimeSpan span);

        /// <summary>
        /// Paired with GetResultUnLimit, which separately reports as a bool whether the limit is
        /// lifted, so the numeric limit alone does not tell the whole story.
        /// </summary>
        int GetResultLimit(ObjectContext objectContext);

        bool GetResultUnLimit(ObjectContext objectContext);

        /// <summary>
        /// One of the seven void members that change state, alongside the subscription,
        /// force-resubscribe, bill-pay and statements-feature setters.
        /// </summary>
        void SetVendorID(ObjectContext objectContext, string vendorID);

        bool IsInteliChartIntegrationActive(ObjectContext objectContext);

        bool GetSubscriptionStatus(ObjectContext objectContext);

        void SetSubscriptionStatus(ObjectContext objectContext, bool isSubscribed);

        bool GetForceResubscribeStatus(ObjectContext objectContext);

        void SetForceResubscribeStatus(ObjectContext objectContext, bool status);

        /// <summary>
        /// Reports whether the bill-pay state may be changed, a separate query from
        /// IsBillPayEnabled and from the EnableBillPay and DisableBillPay switches.
        /// </summary>
        bool CanChangeBillPayStatus(ObjectContext objectContext);

        bool IsBillPayEnabled(ObjectContext objectContext);

        void EnableBillPay(ObjectContext objectContext);

        void DisableBillPay(ObjectContext objectContext);

        /// <summary>
        /// IsStatementsEnabled and IsStatementsFeatureEnabled are two distinct queries, and only
        /// the feature one has matching Enable and Disable calls here.
        /// </summary>
        bool IsStatementsEnabled(ObjectContext objectContext);

        bool IsStatementsFeatureEnabled(ObjectContext objectContext);

        void EnableStatementsFeature(ObjectContext objectContext);

        void DisableStatementsFeature(ObjectContext objectContext);
    }
}
