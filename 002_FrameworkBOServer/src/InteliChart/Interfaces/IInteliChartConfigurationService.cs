/*
 * Reads and updates InteliChart integration settings. These cover client, vendor and address
 * values, licence and activity flags, job and schedule state, message log retention, error counts
 * and send limits. Vendor id, authentication address, base URL and retention days have setters.
 * IsLastAuthenticationSuccessful returns a nullable bool, and the error count is taken over a
 * caller-given TimeSpan.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IInteliChartConfigurationService
	{
		string GetClientID();
		string GetDralanoClientID();
		string GetVendorID();
		string GetAuthenticationAddress();
		string GetBaseURL();
		int GetMessageLogRetentionDays();
		bool IsInteliChartLicensed();
		string GetInteliChartLicenseKey();
		bool IsInteliChartIntegrationActive();
		InteliChartJobNotification GetInteliChartErrorMessageRecipients();
		bool ResendMessageToPatientWithPriority();
		bool ResendDeleteMessageToPatientWithPriority();
		bool HasVendorID();
		void UpdateSetupJobScheduleToRunImmediately();
		void SetMessageLogRetentionDays(int messageLogRetentionDays);
        bool IsInteliChartJobActive();
        bool IsInteliChartScheduleActive();
        bool? IsLastAuthenticationSuccessful();
        int GetErrorCountFromMessageLogOverTimeSpan(TimeSpan span);
        void SetVendorID(string vendorID);
        void SetAuthenticationAddress(string authenticationAddress);
        void SetBaseURL(string baseURL);
        bool GetUnlimitedFlag();
        int GetLimitCount();
    }
}
