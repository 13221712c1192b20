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
        public const string AssetName = "AiDocumentLinking";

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
