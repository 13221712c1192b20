using System.Linq;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// Phone and fax numbers as dialling strings.
    /// </summary>
    public static class PhoneNumberUtil
    {
        /// <summary>
        /// The digits of a fax number as the fax service dials them ("(555) 123-4567" gives "5551234567"); null stays null.
        /// </summary>
        public static string CleanFaxNumber(string faxNumber)
        {
            return faxNumber == null ? null : new string(faxNumber.Where(char.IsDigit).ToArray());
        }
    }
}
