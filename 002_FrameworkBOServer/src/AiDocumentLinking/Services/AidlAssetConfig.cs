namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    using AppService.Core.Models.Licenses;
    using cyviRix.FrameworkBO.Interfaces;
    using FrameworkBO.Server.Interfaces.Licenses;
    using Neo.Core;

    /// <summary>
    /// Tells whether AI document linking is licensed: the customer licence's asset of that name must be enabled.
    /// </summary>
    public class AidlAssetConfig : IAidlAssetConfig
    {
        /// <summary>The asset's name in the licence, in the form of the other assets the code names there (TEXTING,
        /// EMAILNOTIFICATION, EPA): the feature's words in capitals, run together.</summary>
        public const string AssetName = "AIDOCUMENTLINKING";

        private readonly ICustomerLicenseAssetService _customerLicenseAssetService;

        public AidlAssetConfig(ICustomerLicenseAssetService customerLicenseAssetService)
        {
            _customerLicenseAssetService = customerLicenseAssetService;
        }

        public bool HasLicensed(ObjectContext objectContext)
        {
            return _customerLicenseAssetService.GetAsset(objectContext, new CustomerLicenseAssetOptions { AssetName = AssetName }).IsEnabled;
        }
    }
}
