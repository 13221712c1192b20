/*
 * Keeps phone entries as number and type pairs in a list that skips blank and repeated numbers,
 * and renders one entry, chosen by position, as an XML fragment. Entries go in through the
 * two-argument Add, which checks them before inserting. ToXml maps the stored type text to a Guid
 * with eRxNCPDPUtil.MapPhoneType, looks up that type's Name in the supplied factory, and passes
 * all three values to eRxMessageXML.PhoneToXml.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public class DirectoryServicePhone
    {
        protected String _phoneNumber;
        protected String _phoneType;

        public DirectoryServicePhone(String PhoneNumber, String PhoneType)
        {
            _phoneNumber = PhoneNumber;
            _phoneType = PhoneType;
        }

        public String PhoneNumber
        {
            get { return _phoneNumber; }
        }

        public String PhoneType
        {
            get { return _phoneType; }
        }
    }

    /// <summary>
    /// List of directory service phone number objects
    /// </summary>
    public class DirectoryServicePhones : List<DirectoryServicePhone>
    {
        #region Constructors and Destructors

        public DirectoryServicePhones()
        {
        }

        #endregion

        /// <summary>
        /// Add a directory service phone
        /// </summary>
        public void Add(String PhoneNumber, String PhoneType)
        {
            // A null or empty number is dropped without notice, and duplicates are found by exact,
            // case-sensitive string equality; the single-argument Add inherited from List skips
            // both checks.
            if (!String.IsNullOrEmpty(PhoneNumber))
                if (Exists(s => s.PhoneNumber.Equals(PhoneNumber)) == false)
                    Add(new DirectoryServicePhone(PhoneNumber, PhoneType));
        }


        /// <summary>
        /// Get the directory service phone from the list by index as XML
        /// </summary>
        /// <param name="idx">Index</param>
        /// <returns>Phone Number and Phone Type</returns>
        public String ToXml(int idx, Prm.BusinessObject.ListPhoneTypeFactory ptf)
        {
            String strXml = String.Empty;

            //Phone Numbers
            if (idx < Count)
            {
                //Phone Value
                DirectoryServicePhone dsPhone = this.ElementAt<DirectoryServicePhone>(idx);
                if (dsPhone != null)
                {

                    // Null comes back only when the number is empty and the type also maps to
                    // Guid.Empty, so an entry missing just one of them is still rendered.
                    strXml = String.IsNullOrEmpty(dsPhone.PhoneNumber) && eRxNCPDPUtil.MapPhoneType(dsPhone.PhoneType) == Guid.Empty ? null :
                        Prm.BusinessObject.eRxMessageXML.PhoneToXml(dsPhone.PhoneNumber, ((Prm.BusinessObject.ListPhoneTypeBase)ptf.FindObject(eRxNCPDPUtil.MapPhoneType(dsPhone.PhoneType))).Name, eRxNCPDPUtil.MapPhoneType(dsPhone.PhoneType));
                }
            }

            // The caller gets an empty string when idx is not below Count, null from the case
            // above, and the XML fragment otherwise.
            return strXml;
        }
    }
}
