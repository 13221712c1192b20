/*
 * Declares one licence check against an ObjectContext that returns a bool.
 */
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IAidlAssetConfig
    {
        bool HasLicensed(ObjectContext objectContext);
    }
}
