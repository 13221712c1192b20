/*
 * Declares lookup of plug-in settings by claim clearing house UID and name.
 */
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Plugins
{
    public interface IPlugInSettingsService
    {
        PlugInSettingsDto GetPlugInSettings(ObjectContext objectContext, Guid claimClearingHouseUid, string name);
    }
}
