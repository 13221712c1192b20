/*
 * Holds one named UI configuration as a text Data value, with an external id, notes, an Inactive
 * flag and its key; UIConfigurationHistory rows point at it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class UIConfiguration : EntityObject
    {
        public string Data { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UIConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
