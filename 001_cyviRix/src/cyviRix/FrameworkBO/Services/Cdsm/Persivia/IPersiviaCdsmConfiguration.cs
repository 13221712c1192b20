/*
 * Reads service settings from a caller's ObjectContext: whether the feature is enabled, whether a
 * provider is licensed, the credentials, the base address, and one EndpointConfig for each request
 * type.
 */
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Cdsm.Persivia {
	public interface IPersiviaCdsmConfiguration {
		bool IsCdsmEnabled(ObjectContext objectContext);     
		bool IsProviderLicensed(ObjectContext objectContext, System.Guid providerUid);     
		string GetCredentials(ObjectContext objectContext);     
		string GetBaseAddress(ObjectContext objectContext);     
		/// <summary>
		/// Each endpoint accessor returns its own EndpointConfig, so every request type is
		/// configured separately.
		/// </summary>
		EndpointConfig LabCodeRequestConfiguration(ObjectContext objectContext);     
		EndpointConfig GetReportsRequestConfiguration(ObjectContext objectContext);     
		EndpointConfig AucRequestConfiguration(ObjectContext objectContext);     
		EndpointConfig AucConfiguration(ObjectContext objectContext);     
	}
}
