using System;
using System.Text.RegularExpressions;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Messages
{
    /// <summary>
    /// A helper class to filter only attachment approval message content.
    /// </summary>
    public static class IcMessageContentFilter
    {
        // Regex below created at http://regexstorm.net/tester to match text between "Patient Portal Message<br/>" and "<br/>Patient:"
        private const string GeneralMessageAaRegexTextPattern = "Patient Portal Message<br\\/>(.*?)<br\\/>Patient:";

        /// <summary>
        /// Filters the input to remove unwanted standard text found within the approval message
        /// </summary>
        /// <param name="input">The full message content.</param>
        /// <returns>The filtered message.</returns>
        public static string FilterAttachmentApprovalMessageContent(string input)
        {
            // Lazy match between the fixed header and the "Patient:" marker. Singleline lets the
            // captured text span line breaks.
            var pattern = GeneralMessageAaRegexTextPattern;

            // Null, empty or whitespace input is returned unchanged instead of being passed to
            // Regex.Match, which would throw on null.
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            var regex = Regex.Match(input, pattern, RegexOptions.Singleline);

            // When the markers are absent the full content is returned, so callers always get text
            // back.
            if (!regex.Success)
            {
                return input;
            }

            // Only the first match's captured text is returned. Any later occurrences are ignored.
            var filteredOuput = regex.Groups[1].Value;

            return filteredOuput;
        }

        /// <summary>
        /// Separates the general text found in the Message Body from the remainder of the body.
        /// </summary>
        /// <param name="input">The full message body.</param>
        /// <returns>The filtered message body.</returns>
        public static string SeparateGeneralTextFromBody(string input)
        {
            // The catch returns the original input, so a null input comes back as null instead of
            // throwing.
            try {
                var regexPattern = @"(Patient Portal Message<br/>)(.*?)(<br/>Patient:)";
                // Wraps the text between the markers in strong tags with extra breaks, for example
                // "Patient Portal Message<br/>Hi<br/>Patient:" becomes "Patient Portal
                // Message<br/><br/><strong>Hi</strong><br/><br/>Patient:". Without Singleline the
                // dot does not cross line breaks, so multi-line text is left as is.
                var output = Regex.Replace(input, regexPattern, "$1<br/><strong>$2</strong><br/>$3", RegexOptions.Multiline);

                return !string.IsNullOrWhiteSpace(output) ? output : input;
            }
            catch
            {
                return input;
            }
        }

        /// <summary>
        /// Separates the Medication Text from the body of the message.
        /// </summary>
        /// <param name="input">The full message body</param>
        /// <returns>The filtered message body.</returns>
        public static string SeparateMedicationFromBody(string input)
        {
            try
            {
                // Bolds from "Medication:" up to, but not including, "Prescribed By:". The tag is
                // then written back after the bold section.
                var regexPattern = @"(Medication:.*?)Prescribed By:";
                var regexOutput = @"<br/><strong>$1</strong><br/>Prescribed By:";
                var output = Regex.Replace(input, regexPattern, regexOutput);

                // A whitespace-only result falls back to the input.
                return !string.IsNullOrWhiteSpace(output) ? output : input;
            }
            catch
            {
                return input;
            }
        }

        /// <summary>
        /// Separates the Referral Reason text from the rest of the Message Body.
        /// </summary>
        /// <param name="input">The full Message Body.</param>
        /// <returns>The filtered message body</returns>
        public static string SeparateReferralReasonFromBody(string input)
        {
            // Captures from "<br/>Reason:" to the next "Preferred Appointment" break, which keeps
            // the reason text separate from the appointment section.
            var regexPattern = @"(<br/>Reason:.*?)(<br/>Preferred Appointment)";
            var regexOutput = @"<br/><strong>$1</strong><br/><br/>Preferred Appointment";

            try
            {
                // Any exception, including from null input, returns the input unchanged.
                var output = Regex.Replace(input, regexPattern, regexOutput, RegexOptions.Multiline);

                return !string.IsNullOrWhiteSpace(output) ? output : input;
            }
            catch 
            {
                return input;
            }
        }
    }
}
