/*
 * Declares the contract for the signed-in user's context. It exposes identity, provider, print set
 * and batch values as read-only properties, an Init step that loads them for a given user and
 * reports success as a bool with a message, and typed look-ups of properties, settings, practice
 * settings, list items, clinical note types and licences. Settings have two overloads each, keyed
 * by the SettingType enum or by a string. Getters take a default value. The interface extends
 * IDisposable, so the owner of an implementation disposes it when done.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>The signed-in user's settings document: properties, licence, practice settings, lists and stored settings.</summary>
    public interface ICurrentUserBase : IDisposable
    {
        Guid CurrentUserUid { get; }
        Guid PersonUid { get; }
        string CustomerNumber { get; }
        bool IsProvider { get; }
        Guid UserSettingUid { get; }
        Guid PrintSetUid { get; }
        Guid? KdbConfigurationUid { get; }
        Guid ARBatchUid { get; }
        string ARBatchName { get; }
        bool ARBatchRequired { get; }
        ObjectContext Context { get; }

        bool Init(Guid userUid, out string msg);
        T GetProperty<T>(string name);
        T GetSetting<T>(SettingType settingType, string name, T defaultValue = default(T));
        T GetSetting<T>(string settingType, string name, T defaultValue = default(T));
        void SetSetting<T>(SettingType settingType, string name, T value);
        void SetSetting<T>(string settingType, string name, T value);
        T GetOtherSettings<T>(string name, T defaultValue = default(T));
        T GetOtherSettings<T>(OtherSettings.Setting<T> setting);
        T GetPracticeSetting<T>(string name);
        IEnumerable<XElement> GetItems(string path);
        IEnumerable<ClinicalNoteTypeSetting> GetClinicalNoteTypes();
        bool HasLicense(string productCode);
        int GetLicenseCount(string productCode);
        DateTime GetUsageEndDate(string productCode);
        /// <summary>
        /// Takes its own ObjectContext and FinancialCenter as arguments instead of relying on the
        /// Context property.
        /// </summary>
        ARBatch GetAutoAssignedBatchForNewSuperbillProcedure(ObjectContext objectContext, FinancialCenter financialCenter);
    }
}
