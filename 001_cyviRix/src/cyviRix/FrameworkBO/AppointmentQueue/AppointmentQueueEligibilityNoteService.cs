/*
 * Builds an optional eligibility note for a queued appointment. Only the active-coverage status
 * goes on, and all three inputs are blank-normalized and uppercased first. Text is built only when
 * the plan member and subscriber IDs differ or an other-payer type code is present. Otherwise null
 * is returned, so callers must read null as "no note".
 */
using System;
using cyviRix.FrameworkBO.Interfaces.AppointmentQueue;
using static System.Environment;
using static cyviRix.FrameworkBO.Util.InsuranceTypeDescription;

namespace cyviRix.FrameworkBO.AppointmentQueue
{
    public class AppointmentQueueEligibilityNoteService : IAppointmentQueueEligibilityNoteService
    {
        // Capture the singleton/statics for these line endings as they are used more than once if the note needs generated.
        private static readonly string OneLine = NewLine;
        private static readonly string TwoLines = NewLine + NewLine;

        // contants for the note text itself
        public const string EligibilityNote_doesnotmatch = "does not match eligibility Subscriber ID";
        public const string EligibilityNote_indicatescontact = "Eligibility or benefit code indicates contact the following entity for other or additional benefit information.";
        public const string EligibilityNote_preamble = "Eligibility Active Coverage";


        /// <summary>
        /// This is the only status value that produces a note.
        /// </summary>
        private const int ActiveCoverage = 1;

        /// <summary>
        /// Any other status, including null, returns null before any string work; the standardized
        /// values are what the note prints, so IDs appear uppercased.
        /// </summary>
        public string GenerateNote(int? EligibilityStatus, string PlanMemberID, string EligibilitySubscriberID, string OtherPayerTypeCode)
        {
            if (EligibilityStatus != ActiveCoverage)
                return null;

            return GenerateNoteText(Standardized(PlanMemberID), Standardized(EligibilitySubscriberID), Standardized(OtherPayerTypeCode));
        }
        
        private string GenerateNoteText(string planMemberID, string eligibilitySubscriberID, string otherPayerTypeCode)
        {
            // The first check treats a blank ID on either side as no mismatch, while the second
            // counts blank against filled as a mismatch; two blanks are equal in both.
            var AreMismatchedIDs = AreMismatched(planMemberID, eligibilitySubscriberID);
            var AreMismatchedIDsWithBlanks = AreMismatched(planMemberID, eligibilitySubscriberID, false);
            var HasOtherPayer = !string.IsNullOrWhiteSpace(otherPayerTypeCode);

            if (!AreMismatchedIDs && !HasOtherPayer)
                return null;


            var note = new System.Text.StringBuilder();

            note.Append(EligibilityNote_preamble);

            if (AreMismatchedIDs)
                note.Append(TwoLines)
                    .Append($"Plan Member ID ({planMemberID}) {EligibilityNote_doesnotmatch} ({eligibilitySubscriberID}).");


            if (HasOtherPayer) {
                // The ID line skipped because exactly one ID is blank is still written when
                // another payer exists, e.g. member ABC, blank subscriber and code X1 give the
                // preamble, "Plan Member ID (ABC) does not match eligibility Subscriber ID ().",
                // the contact sentence, then X1 and its description.
                if (!AreMismatchedIDs && AreMismatchedIDsWithBlanks)
                    note.Append(TwoLines)
                    .Append($"Plan Member ID ({planMemberID}) {EligibilityNote_doesnotmatch} ({eligibilitySubscriberID}).");

                note.Append(TwoLines)
                   .Append(EligibilityNote_indicatescontact).Append(OneLine);

                // GetDescription comes from the static InsuranceTypeDescription import, and its
                // text follows the code on the line after the contact sentence.
                var insd = GetDescription(otherPayerTypeCode);
                note.Append($"{otherPayerTypeCode} {insd}");
            }


            return note.ToString();
        }

        /// <summary>Passing in a NULL will return an  Empty String</summary>
        /// <returns>Uppercase string, never NULL</returns>
        private string Standardized(string source)
        {
            // Whitespace-only input also becomes empty, so later blank checks and the note text
            // see the same value.
            source = string.IsNullOrWhiteSpace(source) ? string.Empty : source.ToUpper();

            return source;
        }


        private bool AreMismatched(string lh, string rh, bool excludeempties = true)
        {
            if (excludeempties)
            {
                if (string.IsNullOrWhiteSpace(lh) || string.IsNullOrWhiteSpace(rh))
                    return false;
            }
            // With excludeempties false, an empty side against a filled one compares unequal;
            // inputs arriving here were already uppercased by Standardized.
            return lh.ToUpper() != rh.ToUpper();
        }

    }
}
