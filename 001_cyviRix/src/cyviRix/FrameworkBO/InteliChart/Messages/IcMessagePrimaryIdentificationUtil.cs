using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    /// <summary>
    /// Utility functions for <see cref="IcMessageUpdatePrimaryIdentification"/> and
    /// <see cref="IcHtmlGeneratorPrimaryIdentification"/> since the logic contained within them is nearly identical.
    /// </summary>
    internal static class IcMessagePrimaryIdentificationUtil
    {
        /// <summary>
        /// Determines if a new, non-empty, value has been passed in.
        /// <para/>Null values will return false, since we are updating the Person record with the <see cref="IcPrimaryIdentificationInfoDto"/> values.
        /// <para/>Empty values will return false, since we don't want to clear out a primary identification.
        /// <para/>A new value needs to be passed in to return true.
        /// </summary>
        public static bool IsNewNonEmptyValue(string localValue, string incomingValue)
        {
            if (string.IsNullOrWhiteSpace(incomingValue))
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(localValue))
            {
                // Both sides are trimmed, so " Smith " and "Smith" count as the same value and
                // cause no update.
                return !localValue.Trim().Equals(incomingValue?.Trim());
            }

            return true;
        }

        /// <summary>
        /// Determines the <see cref="ListGender"/> to update the given Person.
        /// <para/>If the incoming gender string is null or empty, null is returned,
        /// since we don't want to potentially clear the gender of a person.
        /// </summary>
        public static ListGender GetNewGender(ObjectContext objectContext, IcPrimaryIdentificationInfoDto updateDto)
        {
            if (string.IsNullOrEmpty(updateDto.Gender))
            {
                return null;
            }

            var listGenderFactory = new ListGenderFactory(objectContext);
            // Only the first character is matched against ANSICode, so "Female" and "F" look up
            // the same entry; FindFirst may return null when no entry matches.
            return listGenderFactory.FindFirst("ANSICode={0}", updateDto.Gender.Substring(0, 1));
        }
    }
}
