using System;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Values
{
    /// <summary>
    /// A phone number held apart from any entity (number, type name and type key), copied from a person's
    /// phone and copied back onto another entity's phone.
    /// </summary>
    [Serializable]
    public class PhoneValue
    {
        public string PhoneNumber { get; set; }
        public string PhoneType { get; set; }
        public Guid PhoneTypeUid { get; set; }
        public bool IsEmpty { get { return string.IsNullOrWhiteSpace(PhoneNumber); } }

        public static PhoneValue Create(Phone phone)
        {
            return phone == null ? new PhoneValue() : new PhoneValue { PhoneNumber = phone.PhoneNumber, PhoneType = phone.PhoneType, PhoneTypeUid = phone.PhoneTypeUid };
        }

        /// <summary>Writes this value into <paramref name="target"/> and returns it.</summary>
        public Phone AssignToPhone(Phone target)
        {
            target.PhoneNumber = PhoneNumber;
            target.PhoneType = PhoneType;
            target.PhoneTypeUid = PhoneTypeUid;
            return target;
        }
    }
}
