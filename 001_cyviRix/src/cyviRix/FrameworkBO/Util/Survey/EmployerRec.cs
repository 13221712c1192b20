/*
 * Holds one employer entry with a single `modified` flag that each property setter raises when the
 * assigned value differs from the stored one. String setters turn empty or whitespace-only text
 * into null before comparing, so blank input never counts as a change against a null value. The
 * address and phone sub-records keep their own flags, and a change inside them does not raise this
 * one.
 */
using System;

using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.Survey
{
	[Serializable()]    
	public class EmployerRec
	{
        /// <summary>
        /// Only ever set to true in this class; nothing here clears it, so it stays raised once any
        /// setter sees a different value.
        /// </summary>
        public bool					modified = false;

        private Guid employerUid;
        public Guid EmployerUid
        {
            get { return employerUid; }
            set
            {
                // Assigning the same Guid again leaves the flag untouched; the store happens
                // either way.
                if (employerUid != value)
                    modified = true;
                employerUid = value;                
            }
        }

        private Guid employmentStatusUid;
        public Guid EmploymentStatusUid
        {
            get { return employmentStatusUid; }
            set
            {
                if (employmentStatusUid != value)
                    modified = true;
                employmentStatusUid = value;
            }
        }

        /// <summary>
        /// Each sub-record tracks its own changes in its own `modified` field, and the flag on this
        /// record does not reflect them.
        /// </summary>
        public AddressRec Address = new AddressRec();

        public PhoneRec Phone1 = new PhoneRec();
        public PhoneRec Phone2 = new PhoneRec();
        public PhoneRec Phone3 = new PhoneRec();
        public PhoneRec Phone4 = new PhoneRec();

        private string name = null;
        public string Name
        {
            get { return name; }
            set
            {
                // TrimEnd(null) strips trailing whitespace only for the test: "   " becomes null,
                // while "Acme  " is stored untrimmed.
                if (value == null || value.TrimEnd(null) == "")
                    value = null;

                if (name != value)
                    modified = true;

                name = value;                
            }
        }

        private string occupation = null;
        public string Occupation
        {
            get { return occupation; }
            set
            {
                if (value == null || value.TrimEnd(null) == "")
                    value = null;

                if (occupation != value)
                    modified = true;

                occupation = value;
            }
        }

        /// <summary>
        /// Until it is set, this holds DateTime.MinValue, so assigning that value first does not
        /// raise the flag.
        /// </summary>
        private DateTime startDate;
        public DateTime StartDate
        {
            get { return startDate; }

            set
            {
                if (startDate != value)
                    modified = true;
                
                startDate = value;
            }
        }

        private DateTime endDate;
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                if (endDate != value)
                    modified = true;

                endDate = value;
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

		/// <summary>
		/// A plain field with no setter, so changing it never raises `modified`.
		/// </summary>
		public bool Marked;

		public EmployerRec()
		{

		}
	}
}
