/*
 * Base asset contract: whether a license is held and how many licenses there are.
 */
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Assets
{
    public interface IDralanoAssetConfig
    {
        bool IsLicensed(ObjectContext oc);

        int GetLicenseCount(ObjectContext oc);
    }
}
