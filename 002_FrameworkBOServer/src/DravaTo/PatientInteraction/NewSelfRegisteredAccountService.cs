/*
 * Matches incoming patient demographics against stored people. FindPatient first searches active
 * records only, and only if that finds nothing does it search again with inactive records allowed.
 * It returns Success with the list when matches remain, Success with null when none remain, and
 * Failure when no context or no usable search field is given. Each search fetches candidates with
 * an OR query over birth date, last name and first name. It then scores every candidate on birth
 * date and last, first and middle name, and keeps those at or above MINIMUM_SCORE_FOR_MATCH.
 * PatientMatchTargets supplies trimmed values and normalises BirthDate through CleanBirthDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Qualifier = Neo.Core.Qualifier;
using DynamicQualifier = Neo.Core.Qualifiers.DynamicQualifier;
using Neo.Framework;
using log4net;
using cyviRix.Framework.Util;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class NewSelfRegisteredAccountService : INewSelfRegisteredAccountService
    {
        protected ILog logger = Logging.MyLogger;

        // For a positive indentification we must get this or more matches

        public double MINIMUM_SCORE_FOR_MATCH = 3;
        public NewSelfRegisteredAccountService() { }
        #region Self Reg Creation

        public (CommandResult, IEntityObjectList<ViewFindPatient>) FindPatient(
            ObjectContext objContext,
            PatientMatchTargets targets)
        {
            if (objContext == null)
                return (CommandResult.Failure(message:"No object context provided."), null);

            // A false result means none of birth date, last name or first name produced a query
            // condition, so the second pass would fail the same way.
            if (!FindPatientByMatchingPair(objContext, targets, out var patList, false))
            {
                return (
                    CommandResult.Failure(message:"No patient data provided in message."),
                    null
                );
            }

            // One match and several matches both return Success with the list; choosing among
            // several is left to the caller.
            if (patList.Count == 1)
                return (CommandResult.Success(), patList);
            

            if (patList.Count > 1)
                return (CommandResult.Success(), patList);
                
                
            // try again with Inactive allowed
            if (!FindPatientByMatchingPair(objContext, targets, out patList, true))
            {
                return (
                    CommandResult.Failure(message:"No patient data provided in message."),
                    null
                );
            }
            
            if (patList.Count == 1)
                return (CommandResult.Success(), patList);

            // When neither pass keeps a candidate, the result is still Success, but the list is
            // null.
            if (patList.Count > 1)
                return (CommandResult.Success(), patList);

            else return (CommandResult.Success(), null);

        }

        protected virtual bool FindPatientByMatchingPair(ObjectContext objContext,
            PatientMatchTargets targets,
            out IEntityObjectList<ViewFindPatient> objFindPatList,
            bool allowInactive)
        {
            // middleName is read here, but the query never uses it; middle name counts only in the
            // scoring step.
            var LastName = targets.GetValue("LastName");
            var FirstName = targets.GetValue("FirstName");
            var middleName = targets.GetValue("MiddleName");
            var BirthDate = targets.GetValue("BirthDate");

            objContext.UnMarkAsLoaded(typeof(ViewFindPatient)); // remove cached ViewFindPatients

            FetchSpecification spec = new FetchSpecification();
            DynamicQualifier qual = new DynamicQualifier();
            int condCount = 0;

            // Inside the OR group a candidate needs just one of the day range, last name or first
            // name to be fetched; scoring narrows the list afterwards.
            qual.BeginGroupCondition(DynamicQualifier.ConjunctorType.OR);
            // "Birthdate" passes BuildQualifier's case-insensitive "BirthDate" check, so it
            // becomes a day-range condition rather than an equality.
            condCount += BuildQualifier("Birthdate", BirthDate, ref qual);
            condCount += BuildQualifier("LastName", LastName, ref qual);
            condCount += BuildQualifier("FirstName", FirstName, ref qual);
            qual.EndGroupCondition();
            // has to be at least one of the criteria
            if (condCount == 0)
            {
                objFindPatList = null;
                return false;
            }

            // only look for active people
            if (!allowInactive)
                qual.AppendCondition("Inactive", DynamicQualifier.ComparisonType.EQ, false);

            FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("ViewFindPatient"));
            fetchSpec.Qualifier = qual.Qualifer;
            // This may return a broad set, since a shared first name alone is enough to fetch a
            // row.
            objFindPatList = new ViewFindPatientFactory(objContext).Find(fetchSpec);

            // filter down the list to minimise queries to the db
            MatchingPairFilter(objContext, ref objFindPatList, targets);

            // This returns true even when filtering has emptied the list; FindPatient decides by
            // the count.
            return true;
        }

        protected virtual int MatchingPairFilter(
            ObjectContext objContext,
            ref IEntityObjectList<ViewFindPatient> patList,
            PatientMatchTargets targets)
        {
            // The loop runs backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = patList.Count - 1; i >= 0; i--)
            {
                if (!CheckForMatchingPair(objContext, patList[i], targets))
                {
                    patList.RemoveAt(i);
                }
            }

            return patList.Count;
        }

        protected virtual bool CheckForMatchingPair(
            ObjectContext objContext,
            ViewFindPatient patient,
            PatientMatchTargets targets)
        {
            // Each candidate row costs one Person lookup before it is scored.
            var person = new PersonFactory(objContext).FindObject(patient.PersonUid);
            return CheckForMatchingPair(objContext, person, targets);
        }

        protected virtual bool CheckForMatchingPair(
            ObjectContext objContext,
            Person person,
            PatientMatchTargets targets)
        {
            // Values are read from targets again, so BirthDate goes through CleanBirthDate on
            // every candidate.
            var BirthDate = targets.GetValue("BirthDate");
            var LastName = targets.GetValue("LastName");
            var FirstName = targets.GetValue("FirstName");
            var MiddleName = targets.GetValue("MiddleName");

            // MinValue is the sentinel: if the birth date is empty or does not parse, it stays
            // MinValue and birth date adds no point.
            DateTime BDayParse = DateTime.MinValue;
            double score= 0;

            var msg = "Comparing message patient (" + FirstName + " " + LastName + ") to potential patient from database (" + person.FirstName + " " + person.LastName + "," + person.PersonUid.ToString() + ")";
            logger.Debug(msg);

            if (!string.IsNullOrEmpty(BirthDate))
                DateTime.TryParse(BirthDate, out BDayParse);
            logger.Debug(BDayParse.ToString());
            var patient = new PatientFactory(objContext).FindObject(person.PersonUid);
            
            // compare birthdate first
            if (BDayParse != DateTime.MinValue)
            {
                // Compare sro datetime and not string because the string for the sro in the database could have a funky date format 
                msg = string.Format("Comparing message BirthDate={0} to Patient BirthDate={1}",
                    ConvertToString(BDayParse),
                    person.Birthdate == null ? "" : ConvertToString(person.Birthdate));
                logger.Debug(msg);
                // CompareFields formats both sides as yyyy-MM-dd, so only the date is compared and
                // the noon time from CleanBirthDate does not matter.
                if (CompareFields(BDayParse, person.Birthdate))
                    score++;
            }
            // Increment score if any name matches
            if (CompareFields(LastName?.TrimEnd(), (person.LastName)?.TrimEnd()))
                score++;
            if (CompareFields(FirstName?.TrimEnd(), (person.FirstName)?.TrimEnd()))
                score++;
            if (CompareFields(MiddleName?.TrimEnd(), (person.MiddleName)?.TrimEnd()))
                score++;

            if (score >= MINIMUM_SCORE_FOR_MATCH) msg = "Successful Patient Match. Score=" + score.ToString("f1") + "  PatientUid=" + person.PersonUid.ToString();
            // Four points are possible. With the default of 3, matching birth date, last and first
            // name passes even if the middle name is missing, while matching last and first name
            // alone (score 2) is rejected.
            return score >= MINIMUM_SCORE_FOR_MATCH;
        }

        public static void CleanBirthDate(ref string BirthDate)
        {
            // Null and empty input both become "".
            if (BirthDate == null || BirthDate == "")
            {
                BirthDate = "";
                return;
            }

            // Slashes become dashes so that "1980/02/15" follows the same path as "1980-02-15".
            string strDOB = BirthDate.Replace('/', '-');
            // Format date time 
            strDOB = FormatBirthDate(strDOB);
            strDOB = strDOB.Trim();
            // Everything from the first space on is dropped, which removes any time part.
            int index = strDOB.IndexOf(' ');
            if (index > 0)
                strDOB = strDOB.Substring(0, index);
            index = strDOB.IndexOf('-');
            // A value with no dash and more than 7 characters is treated as compact
            // year-month-day. "19800215" becomes "198002-15" and then "1980-02-15"; inserting at 6
            // first keeps position 4 correct.
            if (index < 0 && strDOB.Length > 7)
            {
                strDOB = strDOB.Insert(6, "-");
                strDOB = strDOB.Insert(4, "-");
            }


            // Cutting to 10 characters drops anything after the date, such as the long digit run
            // FormatBirthDate can leave.
            if (strDOB.Length > 10)
                strDOB = strDOB.Substring(0, 10);
            // A noon time is appended, and CheckDateParse then empties the result if it does not
            // parse or falls before 1753.
            BirthDate = strDOB + " 12:00:00";
            CheckDateParse(ref BirthDate);
        }

        private static string FormatBirthDate(string strDOB)
        {
            // The pattern is 14 digits, any one character, 4 digits, a dash and 4 digits. On a
            // match every dash and dot is removed, so "19800215000000.0000-0500" becomes a
            // 22-digit run that CleanBirthDate turns into "1980-02-15".
            var re1 = new System.Text.RegularExpressions.Regex(@"\d{14}.\d{4}-\d{4}");
            if (re1.IsMatch(strDOB))
            {
                strDOB = strDOB.Replace("-", "");
                strDOB = strDOB.Replace(".", "");
            }

            return strDOB;
        }

        public static void CheckDateParse(ref string inDate)
        {
            if (DateTime.TryParse(inDate, out var date))
            {
                // A date that parses but falls before 1 Jan 1753 is cleared, just like one that
                // does not parse.
                if (date < DateTime.Parse("1/1/1753"))
                {
                    inDate = "";
                }
            }
            else
            {
                inDate = "";
            }
        }

        protected bool CompareFields(object o1, object o2)
        {
            string s1 = ConvertToString(o1);
            string s2 = ConvertToString(o2);
            // A field that is empty on either side never counts as a match, so missing data
            // neither adds to nor takes from the score.
            if (s1 == "" || s2 == "")
                return false;
            // Comparison ignores case, so "SMITH" matches "Smith".
            if (string.Compare(s1, s2, true) == 0)
                return true;
            return false;
        }

        protected string ConvertToString(object o1)
        {
            if (o1 == null)
                return "";
            if (o1 is string)
                return (string)o1;
            string retVal = "";
            // NeoDate and DateTime are both reduced to yyyy-MM-dd so that dates from the database
            // and from the message compare as equal strings.
            if (o1 is NeoDate)
                retVal = ((NeoDate)o1).ToString("yyyy-MM-dd");
            else if (o1 is DateTime)
                retVal = ((DateTime)o1).ToString("yyyy-MM-dd");
            else
                retVal = o1.ToString();
            return retVal;
        }

        private int BuildQualifier(string column,
            string value,
            ref DynamicQualifier qualifier)
        {
            // An empty value adds no condition and returns 0, and this count is what
            // FindPatientByMatchingPair uses to reject empty input.
            if (string.IsNullOrEmpty(value))
                return 0;

            if (string.Compare(column, "BirthDate", true) == 0)
            {
                // compare date part only, fix for customers
                // who didn't bother to set a time
                DateTime dateFrom;
                // A failed parse leaves MinValue, which fails the check below, so a date that
                // cannot be read adds no condition.
                DateTime.TryParse(value, out dateFrom);
                // Check if valid data, if dateFrom is valid, set qualifier; else return 0
                if (dateFrom > DateTime.MinValue && dateFrom > DateTime.Parse("1/1/1753"))
                {
                    // The half-open range from that day up to the next matches any stored time on
                    // the day.
                    var dateTo = dateFrom.AddDays(1);
                    qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.AND);
                    qualifier.AppendCondition(column, DynamicQualifier.ComparisonType.GE, dateFrom);
                    qualifier.AppendCondition(column, DynamicQualifier.ComparisonType.LT, dateTo);
                    qualifier.EndGroupCondition();
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                qualifier.AppendCondition(column, DynamicQualifier.ComparisonType.EQ, value);
            }

            return 1;
        }
        #endregion
    }

    public class PatientMatchTargets
    {
        /// <summary>
        /// The second constructor swaps in the caller's dictionary itself, so later changes to it
        /// are seen here.
        /// </summary>
        public Dictionary<string, string> KeyValuePairs = new Dictionary<string, string>();

        public PatientMatchTargets()
        { }
        public PatientMatchTargets(Dictionary<string,string> incomingValues)
        {
            KeyValuePairs = incomingValues;
        }
        public string GetValue(string key)
        {
            // A missing key gives an empty string rather than null.
            KeyValuePairs.TryGetValue(key, out var value);
            if (value == null)
                value = "";
            value = value.Trim();
            // The key match here is case-sensitive; only "BirthDate" gets cleaned.
            if (key == "BirthDate")
            {
                NewSelfRegisteredAccountService.CleanBirthDate(ref value);
            }

            return value;
        }
    }
}
