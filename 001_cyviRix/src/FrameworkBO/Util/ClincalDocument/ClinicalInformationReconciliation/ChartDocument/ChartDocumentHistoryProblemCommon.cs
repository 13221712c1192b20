/*
 * Wraps a problem parsed from a chart document, together with its document information, so that it
 * can be listed and sorted through the shared comparison interface. GetAsTextString builds the
 * display text that both comparisons use, either as the main key or as the tie-breaker.
 * CompareByName orders by that text and then by start date ascending, while CompareByDate orders
 * by start date descending and then by text.
 */
using System;
using System.Linq;
using System.Text;
using FrameworkBO.Util.ClincalDocument.ClinicalInformationReconciliation.Compare;
using FrameworkBO.Util.ChartDocParsing;

namespace FrameworkBO.Util.ClincalDocument.ClinicalInformationReconciliation.ChartDocument
{
    public class ChartDocumentHistoryProblemCommon : IPrmComparable
    {
        public ChartDocumentHistoryProblemCommon()
        {
        }

        /// <summary>
        /// Each wrapped problem gets a fresh random MyUid, and reconciliation errors carry it to
        /// point back at the source item; the parameterless constructor leaves it as Guid.Empty.
        /// </summary>
        public ChartDocumentHistoryProblemCommon(ChartDocument_Problem problem, ChartDocument_DocumentInformation documentInformation)
        {
            this.Problem = problem;
            this.DocumentInformation = documentInformation;
            this.MyUid = Guid.NewGuid();
        }

        public ChartDocument_Problem Problem { get; protected set; }
        public ChartDocument_DocumentInformation DocumentInformation { get; protected set; }
        public Guid MyUid { get; set; }

        /// <summary>
        /// Joins the name, the description and any start and end dates, each date with its short
        /// date and time, then trims the end. For a problem named Asthma with no description or
        /// dates the result is "Asthma"; when nothing at all is present it returns null rather than
        /// an empty string.
        /// </summary>
        public string GetAsTextString()
        {
            var sb = new StringBuilder();

            if (Problem != null)
            {
                if (!string.IsNullOrEmpty(this.Problem.Name))
                {
                    sb.Append(this.Problem.Name + " ");
                }

                if (!string.IsNullOrEmpty(this.Problem.Description))
                {
                    sb.Append(this.Problem.Description + " ");
                }

                if (this.Problem.StartDate.HasValue)
                {
                    sb.Append(" Start [" + this.Problem.StartDate.Value.ToShortDateString() + " " + this.Problem.StartDate.Value.ToShortTimeString() + "] ");
                }

                if (this.Problem.EndDate.HasValue)
                {
                    sb.Append(" End [" + this.Problem.EndDate.Value.ToShortDateString() + " " + this.Problem.EndDate.Value.ToShortTimeString() + "] ");
                }
            }
            return Normalize(sb.ToString());
        }

        public int CompareByName(IPrmComparable rightSide)
        {
            // A null right side sorts this item after it; any other right side must be a
            // ChartDocumentHistoryProblemCommon, or the cast throws.
            if (rightSide == null) return 1;

            //value of zero indicates both strings are identical
            int result = string.Compare(this.GetAsTextString(), ((ChartDocumentHistoryProblemCommon)rightSide).GetAsTextString(), true);

            //if the strings are the same, now sort by time
            if (result == 0)
            {
                DateTime? startDate1 = this.Problem.StartDate;
                DateTime? startDate2 = ((ChartDocumentHistoryProblemCommon)rightSide).Problem.StartDate;

                #region Null value checks
                //check for null value situations
                if (startDate1 == startDate2) return 0;
                // Among equal texts, an item that lacks a start date sorts before one that has it.
                if (!startDate1.HasValue) return -1;
                if (!startDate2.HasValue) return 1;
                #endregion

                //ascending order
                result = DateTime.Compare(Convert.ToDateTime(startDate1), Convert.ToDateTime(startDate2));
            }
            return result;
        }

        public int CompareByDate(IPrmComparable rightSide)
        {
            if (rightSide == null) return 1;

            DateTime? startDate1 = this.Problem.StartDate;
            DateTime? startDate2 = ((ChartDocumentHistoryProblemCommon)rightSide).Problem.StartDate;

            int result = 0;
            // sort works backwards, so the values are reversed:
            if (startDate1 != null && startDate2 != null)
            {
                result = DateTime.Compare(Convert.ToDateTime(startDate2), Convert.ToDateTime(startDate1));
            }
            else
            {
                // When either date is missing, undated items sort before dated ones, and two
                // undated items tie, which then falls through to the text comparison below.
                if (startDate1 == null && startDate2 == null)
                {
                    result = 0; //neither has a problem date
                }
                if (startDate1 == null && startDate2 != null)
                {
                    result = -1; //the other one has a problem date
                }
                if (startDate1 != null && startDate2 == null)
                {
                    result = 1; //this one has a problem date
                }
            }

            if (result == 0)
            {
                // if all else fails: compare by name, again:
                return string.Compare(this.GetAsTextString(), ((ChartDocumentHistoryProblemCommon)rightSide).GetAsTextString(), true);
            }

            return result;
        }

        /// <summary>
        /// Returns null for null, empty or whitespace-only input, and otherwise the input with
        /// trailing whitespace removed; leading spaces, such as the one before " Start [" when
        /// there is no name or description, are kept.
        /// </summary>
        protected static string Normalize(string s)
        {
            if (s == null) return null;
            return s.TrimEnd() == string.Empty ? null : s.TrimEnd();
        }
    }
}
