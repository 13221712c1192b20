using System.Linq;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Formatting of person fields shared by business objects.
    /// </summary>
    public static partial class FieldUtilities
    {
        /// <summary>
        /// "Last, Prefix First Middle Suffix" with empty parts left out, e.g. (null, "Ann", "B", "Smith", "Jr")
        /// gives "Smith, Ann B Jr"; without a last name only the other parts.
        /// </summary>
        public static string FullName(string prefix, string firstName, string middleName, string lastName, string suffix)
        {
            string rest = string.Join(" ", new[] { prefix, firstName, middleName, suffix }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
            if (string.IsNullOrWhiteSpace(lastName))
            {
                return rest;
            }
            return rest.Length == 0 ? lastName.Trim() : lastName.Trim() + ", " + rest;
        }
    }
}
