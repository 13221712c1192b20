/*
 * Contract for the current user's settings store. It is initialised per user Guid, either
 * unconditionally or only when needed, and can reload the user or the licence. It changes single
 * settings as XmlElements, saves them, returns the consent medication set and has its own Dispose.
 * Most calls return a bool for success, with an optional out message that explains the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AppService.Caching.InMemory;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Services.Users;
using AppService.Frameworks.Core.Extensions;
using FrameworkBO.MobileLogging;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Microsoft.Extensions.Caching.Memory;
using Neo.Core;
using Neo.Extensions;
using LoadRules = Neo.Core.ObjectContext.LoadRules;
using FrameworkBO.Server.UserSettings;

namespace FrameworkBO.Server.Interfaces.UserSettings
{
    public interface IPrmCurrentUserSettingsRepository : ICurrentUserBase
    {
        /// <summary>The user's settings document that Init built.</summary>
        XmlDocument Xml { get; }
        bool ReloadUser();
        bool ReloadUser(out string msg);
        bool InitIfNeeded(Guid userUid);
        bool Init(Guid userUid);
        bool Init(Guid userUid, out string msg);
        /// <summary>
        /// The fullest Init overload: msg and loadedFromCache are out values assigned on return,
        /// ignoreCache has no default, and loginInitialLoad defaults to false.
        /// </summary>
        bool Init(Guid userUid, out string msg, out bool loadedFromCache, bool ignoreCache, bool loginInitialLoad = false);
        /// <summary>
        /// A setting can be addressed by SettingType value or by its name as a string.
        /// </summary>
        void SetSetting(SettingType settingType, XmlElement element);
        void SetSetting(String settingType, XmlElement element);
        void Save();
        HashSet<ConsentMedicationSettingDto> GetConsentMedications();
        void Dispose();
        bool ReloadLicense();
        bool ReloadLicense(out string msg);
    }
}
