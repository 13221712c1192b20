/*
 * Answers telehealth licensing questions from the customer-license XML in the registration info,
 * and reads or writes telehealth product parameters. IsTelehealthLicensed and IsLicenseAvailable
 * both build on the license count. Availability also counts the providers already flagged as
 * licensed. The API key is written under a process-wide lock held in a static semaphore.
 */
using Neo.Core;
using FrameworkBO.WebServices;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using System;
using System.Threading;
using System.Xml;

namespace cyviRix.FrameworkBO.Util {
	public class DralerexTelehealthConfigService : cyviRix.FrameworkBO.Interfaces.IDralerexTelehealthConfigService {
		private const string _telehealthLicensingProductCode = "550027";
		private const string _telehealthProductParameterApiKeyName = "TelehealthApiKey";
		private static readonly SemaphoreSlim saveTelehealthApiKeyGuard = new SemaphoreSlim(1);

		public bool IsTelehealthLicensed(ObjectContext oc) {
			return GetTelehealthLicenseCount(oc) > 0;
		}

		public int GetTelehealthLicenseCount(ObjectContext oc) {
			var customerLicense = RegistrationSvc.GetRegistrationInfo(oc).CustomerLicense;
			var xdCustomerLicense = new XmlDocument();
			xdCustomerLicense.LoadXml(customerLicense);

			// Only the first Asset under a License element whose Name equals the telehealth
			// product code is used.
			var itemLicense = (XmlElement)xdCustomerLicense.SelectSingleNode($"//License/Asset[@Name=\"{_telehealthLicensingProductCode}\"]");
			if (itemLicense != null) {
				// A missing Count attribute reads as 0, and a zero or negative count falls through
				// to return 0.
				var count = itemLicense.GetAttributeValue<int>("Count", 0);
				if (count > 0) {
					return count;
				}
			}

			return 0;
		}

		public bool IsLicenseAvailable(ObjectContext oc, Guid CurrentProviderUid) {
			var count = GetTelehealthLicenseCount(oc);
			if (count <= 0) {
				return false;
			}

			var (providerInUse, licensesInUseCount) = GetLicnesesInUse(oc, CurrentProviderUid);
			// A provider who is already flagged keeps access even when every license is taken. For
			// example, with 3 licenses and 3 flagged providers, a flagged provider gets true and
			// an unflagged one gets false.
			if (providerInUse || count > licensesInUseCount) {
				return true;
			}

			return false;
		}

		private (bool, int) GetLicnesesInUse(ObjectContext oc, Guid CurrentProviderUid) {
			// The lookups run in a sibling context, which is disposed once the counts are read.
			using (var ocTemp = oc.CreateSiblingContext()) {
				var providerFactory = new cyviRix.Prm.BusinessObject.ProviderFactory(ocTemp);
				// Counts every provider whose IsLicensedForTelehealth is 1, including the current
				// provider if that provider is flagged.
				var licensesInUse = providerFactory.Find("IsLicensedForTelehealth = {0}", 1);
				var currentProvider = providerFactory.FindObject(CurrentProviderUid);

				return (currentProvider.IsLicensedForTelehealth, licensesInUse.Count);
			}
		}

		#region API Stub

		public string GetTelehealthServerUrl(ObjectContext objectContext) {
			if (objectContext == null) {
				throw new ArgumentException($"GetTelehealthServerUrl called with null object context.");
			}

			// A missing row or an empty value both throw, so callers never receive an empty server
			// URL.
			var serverUrl = new ListProductParameterFactory(objectContext).FindFirst("ParameterName = {0}", "TelehealthServerUrl");
			if (serverUrl == null || string.IsNullOrEmpty(serverUrl.StringValue)) {
				throw new System.InvalidOperationException("TelehealthServerUrl missing from ListProductParameter.");
			}

			return serverUrl.StringValue;
		}

		public string GetSalesforceClientId(ObjectContext objectContext) {
			// Unknown is kept only when no RegistrationCustomerNumber row is found. Otherwise the
			// row's value is returned as stored.
			var clientId = "Unknown";

			var customerNumber = new ListProductParameterFactory(objectContext).FindFirst("ParameterName = 'RegistrationCustomerNumber'");
			if (customerNumber != null) {
				clientId = customerNumber.StringValue;
			}

			return clientId;
		}

		#endregion

		#region API Key

		/// <summary>
		/// Save the API Key in a thread safe way.
		/// </summary>
		public void SaveTelehealthApiKey(ObjectContext oc, string apiKey) {
			// The static semaphore has one slot, so it serializes saves across all instances in
			// this process. The finally block releases it even when the write throws.
			saveTelehealthApiKeyGuard.Wait();
			try {
				ListProductParameter.SetParameterValue<string>(oc, _telehealthProductParameterApiKeyName, apiKey, true);
			}
			finally {
				saveTelehealthApiKeyGuard.Release();
			}
		}

		public string GetTelehealthApiKey(ObjectContext oc) {
			// Reads take no lock, so they can run while a save is in progress.
			return ListProductParameter.GetParameterValue<string>(oc, _telehealthProductParameterApiKeyName);
		}

		#endregion
	}
}
