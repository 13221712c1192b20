/*
 * Declares a phone type row's columns: a key, a name, an external identifier and a
 * SmsEnabledDefault flag. The concrete ListPhoneType inherits them unchanged.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class ListPhoneTypeBase : EntityObject
    {
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PhoneTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool SmsEnabledDefault { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}
