/*
 * Declares the two EMR-provider tests shared by delegate security: one on a whole Provider and one
 * on a single provider license entry.
 */
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IDelegateSecurityServiceBase
    {
        bool IsEmrProvider(Provider provider);
        bool IsEmrProviderLicense(ProviderBase.ProviderLicenses providerLicense);
    }

}
