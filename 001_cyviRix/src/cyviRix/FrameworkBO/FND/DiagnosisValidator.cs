/*
 * Decides whether a diagnosis code falls within a comma-separated range specification, comparing
 * both values after trimming and upper-casing. Each comma entry is an exact code, a prefix marked
 * by a dash, or a start-end pair.
 */
using System;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces.FND;
using Neo.Core;

namespace cyviRix.FrameworkBO.FND
{
    public class DiagnosisValidator : IDiagnosisValidator
    {
        public bool IsDiagnosisCodeInRange(string rangeSpecification, string lookFor)
        {
            if (!String.IsNullOrEmpty(lookFor))
            {
                lookFor = lookFor.Trim().ToUpper();
            }
            if (!String.IsNullOrEmpty(rangeSpecification))
            {
                rangeSpecification = rangeSpecification.Trim().ToUpper();
            }
            
            // Null or blank input on either side, including text that is only whitespace, returns
            // false rather than throwing.
            if (String.IsNullOrEmpty(rangeSpecification) || String.IsNullOrEmpty(lookFor))
            {
                return false;
            }
            String[] separators = { "," };

            String[] ranges = rangeSpecification.ToString().Split(separators, StringSplitOptions.RemoveEmptyEntries);

            foreach (string range in ranges)
            {
                bool containsDash = range.Contains("-");
                String[] splittedRange = range.Split(new char[]{'-'}, StringSplitOptions.RemoveEmptyEntries);
                // Entries with more than one dash, such as "A-B-C", and entries made only of
                // dashes are skipped.
                if ((splittedRange.Length < 1) || (splittedRange.Length > 2))
                {
                    continue;
                }

                if (splittedRange.Length == 1)
                {
                    if (containsDash)
                    {
                        // A single part with a dash, such as "E11-", matches any code that starts
                        // with it, for example E119.
                        if (lookFor.StartsWith(splittedRange[0].Trim()))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (splittedRange[0].Trim() == lookFor)
                        {
                            return true;
                        }
                    }
                }
                else if ((splittedRange[0].Trim().CompareTo(lookFor) <= 0) && (splittedRange[1].Trim().CompareTo(lookFor) > 0))
                {
                    // The lower bound is inclusive and the upper bound exclusive under string
                    // comparison, so for "A00-B00" both A00 and A05 match but B00 does not.
                    return true;
                }
            }
            return false;

        }
    }
}
