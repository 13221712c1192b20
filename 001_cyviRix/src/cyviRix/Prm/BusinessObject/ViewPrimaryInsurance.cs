/*
 * Exposes a primary insurance view row whose only typed column is the account type ANSI code
 * string.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewPrimaryInsurance : EntityObject
    {
        public string AccountTypeANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
