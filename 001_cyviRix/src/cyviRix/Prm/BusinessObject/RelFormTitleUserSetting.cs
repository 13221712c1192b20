/*
 * Per-user settings for a form title, holding Prefix and Columns text and an optional user setting
 * key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelFormTitleUserSetting : EntityObject
    {
        public string Prefix { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Columns { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable, so a row need not belong to any user setting.
        /// </summary>
        public Guid? UserSettingUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
    }
}
