/*
 * Holds one pharmacy entry using the same change tracking as the employer record: each setter
 * raises `modified` when the new value differs. The name setter turns blank text into null, and
 * the address and three phone sub-records track their own changes.
 */
using System;

using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.Survey
{
	public class PharmacyRec
	{
        public bool					modified = false;

        private Guid pharmacyUid;
        public Guid PharmacyUid
        {
            get { return pharmacyUid; }
            set
            {
                if (pharmacyUid != value)
                    modified = true;
                pharmacyUid = value;                
            }
        }

        /// <summary>
        /// Edits inside these sub-records set their own flags, not this record's.
        /// </summary>
        public AddressRec Address = new AddressRec();

        public PhoneRec Phone1 = new PhoneRec();
        public PhoneRec Phone2 = new PhoneRec();
        public PhoneRec Phone3 = new PhoneRec();

        private string name = null;
        public string Name
        {
            get { return name; }
            set
            {
                // An empty or whitespace-only name is stored as null, so blanking a null name is
                // not counted as a change.
                if (value == null || value.TrimEnd(null) == "")
                    value = null;

                if (name != value)
                    modified = true;

                name = value;                
            }
        }

		private bool active;
		public bool Active
		{
			get
			{
				return this.active;
			}
			set
			{
				if (active != value)
					modified = true;

				active = value;
			}
		}

		public bool Marked;

		public PharmacyRec()
		{

		}
	}
}
