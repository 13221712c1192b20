/*
 * Gives the shared columns of a user: login, initials, logon count, licences and professional
 * flags, settings text, status and audit values, and keys to the person and to a listed user
 * setting, each with its related object. Being abstract, it is used through a concrete subclass.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class UserPRMBase : EntityObject
    {
        public string DralanoMobileLicense { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ICSSigLicense { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Initials { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid InstantMessageStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool LicensedCPOCCMProfessional { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool LicensedHealthcareProfessional { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Login { get { return GetValue<string>(); } set { SetValue(value); } }
        public int LogonCount { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Settings is free text stored on the user, separate from the UserSetting row reached
        /// through UserSettingUid.
        /// </summary>
        public string Settings { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UserSettingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Reading Person looks up the row by PersonUid, and assigning it writes that key, the same
        /// column that PropertyNames.PersonUid names for queries.
        /// </summary>
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        public static class PropertyNames { public const string PersonUid = "PersonUid"; }
        public ListUserSetting UserSetting { get { return GetRelatedObject<ListUserSetting>("UserSettingUid"); } set { SetRelatedObject("UserSettingUid", value); } }
    }
}
