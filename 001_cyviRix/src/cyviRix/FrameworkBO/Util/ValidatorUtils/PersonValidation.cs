using System;
using System.Linq;

namespace cyviRix.FrameworkBO.Util.ValidatorUtils
{
    /// <summary>
    /// Checks on person demographics sent as text.
    /// </summary>
    public static class PersonValidation
    {
        static readonly string[] genders = { "Male", "M", "Female", "F", "Other", "O" };

        /// <summary>Whether the gender is Male/M, Female/F or Other/O, in any case.</summary>
        public static bool IsValidGender(string gender)
        {
            return gender != null && genders.Any(g => string.Equals(g, gender.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
