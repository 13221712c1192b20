using System;
using System.Text;

namespace cyviRix.FrameworkBO.Util.Survey
{
	/// <summary>
	/// This is the AddressRec class that supports a data entry pop-up
	/// window for an Address that is recorded with a business object.
	/// </summary>
	/// 
	[Serializable]
	public class AddressRec
	{
		// Set when address data was changed.

		public bool modified;

		private string address1;
		private string address2;
		private string city;
		private string state;
		private string zip;
		private string country;
		/// <summary>
		/// Returns a flattened address into a single formatted line.
		/// Unused data is ignored.
		/// </summary>
		/// 
		#region Getter Functions

		public string Address1
		{
			get
			{
				return address1;
			}
			set
			{
				// Blank or whitespace-only input is stored as null, so FlatAddress skips that
				// part.
				if(value == null || value.TrimEnd() == "")
					value = null;
				// The flag is set only on an actual change, and nothing here resets it.
				if(Address1 != value)
				{
					modified = true;
				}
				address1 = value;
			}
		}

		public string Address2
		{
			get
			{
				return address2;
			}
			set
			{
				if(value == null || value.TrimEnd() == "")
					value = null;
				if(address2 != value)
				{
					modified = true;
				}
				address2 = value;
			}
		}

		public string City
		{
			get
			{
				return city;
			}
			set
			{
				if(value == null || value.TrimEnd() == "")
					value = null;
				if(city != value)
				{
					modified = true;
				}
				city = value;
			}
		}

		public string State
		{
			get
			{
				return state;
			}
			set
			{
				if(value == null || value.TrimEnd() == "")
					value = null;
				if(state != value)
				{
					modified = true;
				}
				state = value;
			}
		}

		public string Zip
		{
			get
			{
				return zip;
			}
			set
			{
				if(value == null || value.TrimEnd() == "")
					value = null;
				if(zip != value)
				{
					modified = true;
				}
				zip = value;
			}
		}

		public string Country
		{
			get
			{
				return country;
			}
			set
			{
				if(value == null || value.TrimEnd() == "")
					value = null;
				if(country != value)
				{
					modified = true;
				}
				country = value;
			}
		}

		

		public string FlatAddress
		{
			get
			{
				StringBuilder s = new StringBuilder("");
				// Each part is preceded by ", " only when something came before it, so leading
				// separators never appear.
				if(Address1 != null)
				{
					s.Append(Address1);
				}
				if(Address2 != null)
				{
					if (s.Length != 0)
					{
						s.Append(", ");
					}
					s.Append(Address2);
				}
				if(City != null)
				{          
					if (s.Length != 0)
					{
                        s.Append(", ");
					} 
					s.Append(City);
				}
				if(State != null)
				{          
					if (s.Length != 0)
					{
                        s.Append(", ");
					} 
					s.Append(State);
				}
				// Country is never included in the flattened line.
				if(Zip != null)
				{          
					if (s.Length != 0)
					{
                        s.Append("  "); // two spaces to distinguish zip and state
					} 
					s.Append(Zip);
				}
				return s.ToString();
			}  // end of get function
		}
		#endregion Getter Functions
	}
}
