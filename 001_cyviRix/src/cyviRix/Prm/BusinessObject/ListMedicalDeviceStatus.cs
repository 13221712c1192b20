/*
 * Exposes the row's Guid key and a constant holding the property name "Name", for code that refers
 * to properties by string.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMedicalDeviceStatus : EntityObject
    {
        public Guid ListMedicalDeviceStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static class PropertyNames { public const string Name = "Name"; }
    }
}
