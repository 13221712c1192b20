/*
 * Wraps an int of permission bits so that each permission can be read or switched as a bool,
 * without bit arithmetic at the call site. The constructor takes the stored int, and the bool
 * properties test or change one bit of MaskValue through Get and Set. Mask gives the int back for
 * storing.
 */
using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The permission bits of an access control entry (its Permission column) as flags.</summary>
    public class SecurityMask
    {
        /// <summary>
        /// Every member is its own power of two, so values combine: Allow, Select and Modify
        /// together are 1 + 2 + 8 = 11.
        /// </summary>
        [Flags]
        public enum SecurityMaskValues
        {
            None = 0, Allow = 1, Select = 2, New = 4, Modify = 8, Delete = 16, ReadOnly = 32, UserDefined = 64,
            Complete = 128, Override = 256, EveryoneFilters = 512, Warn = 1024, AddToDo = 2048
        }

        public SecurityMask() { }
        /// <summary>
        /// The int is cast with no range check, so bits beyond the named ones are kept and come
        /// back unchanged through Mask.
        /// </summary>
        public SecurityMask(int mask) { MaskValue = (SecurityMaskValues)mask; }

        public SecurityMaskValues MaskValue { get; set; }
        public int Mask { get { return (int)MaskValue; } }

        public bool Allow { get { return Get(SecurityMaskValues.Allow); } set { Set(SecurityMaskValues.Allow, value); } }
        public bool Select { get { return Get(SecurityMaskValues.Select); } set { Set(SecurityMaskValues.Select, value); } }
        public bool New { get { return Get(SecurityMaskValues.New); } set { Set(SecurityMaskValues.New, value); } }
        public bool Modify { get { return Get(SecurityMaskValues.Modify); } set { Set(SecurityMaskValues.Modify, value); } }
        public bool Delete { get { return Get(SecurityMaskValues.Delete); } set { Set(SecurityMaskValues.Delete, value); } }
        public bool ReadOnly { get { return Get(SecurityMaskValues.ReadOnly); } set { Set(SecurityMaskValues.ReadOnly, value); } }
        public bool UserDefined { get { return Get(SecurityMaskValues.UserDefined); } set { Set(SecurityMaskValues.UserDefined, value); } }
        public bool Complete { get { return Get(SecurityMaskValues.Complete); } set { Set(SecurityMaskValues.Complete, value); } }
        public bool Override { get { return Get(SecurityMaskValues.Override); } set { Set(SecurityMaskValues.Override, value); } }
        public bool EveryoneFilters { get { return Get(SecurityMaskValues.EveryoneFilters); } set { Set(SecurityMaskValues.EveryoneFilters, value); } }
        public bool Warn { get { return Get(SecurityMaskValues.Warn); } set { Set(SecurityMaskValues.Warn, value); } }

        bool Get(SecurityMaskValues flag) { return (MaskValue & flag) != 0; }
        /// <summary>
        /// Setting ORs the bit in and clearing ANDs with its complement, leaving the other bits
        /// alone: from 11, clearing Select (2) gives 11 &amp; ~2 = 9.
        /// </summary>
        void Set(SecurityMaskValues flag, bool on) { MaskValue = on ? MaskValue | flag : MaskValue & ~flag; }
    }
}
