/*
 * Holds one phone entry whose `modified` flag records number changes and type changes. A type
 * change only counts once a number is present.
 */
using System;

using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.Survey
{
    [Serializable()]
    public class PhoneRec
    {
        public bool					modified = false;

        private Guid phoneTypeUid;
        public Guid PhoneTypeUid
        {
            get { return phoneTypeUid; }
            set
            {
                // With no number yet, a new type is stored without raising the flag. Setting a
                // number afterwards raises it.
                if (phoneTypeUid != value)
                    if (phoneNumber != null)
                        modified = true;
                phoneTypeUid = value;
            }
        }

        private string phoneNumber = null;
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                // Blank text becomes null, e.g. " " is stored as null and is not a change from an
                // unset number.
                if (value == null || value.TrimEnd(null) == "")
                    value = null;

                if (phoneNumber != value)
                    modified = true;

                phoneNumber = value;
            }
        }
    }
}
