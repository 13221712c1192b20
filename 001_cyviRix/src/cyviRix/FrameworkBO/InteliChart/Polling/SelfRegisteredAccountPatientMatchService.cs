using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AppService.Core;
using AppService.Frameworks.Core;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
	/// <summary>
	/// Matches a self-registered portal account to a patient by fetching candidates on birth date,
	/// last name or first name, then keeping only those whose demographic score reaches
	/// MINIMUM_SCORE_FOR_MATCH.
	/// </summary>
	public class SelfRegisteredAccountPatientMatchService : ISelfRegisteredAccountPatientMatchService
	{
		protected log4net.ILog logger = cyviRix.Framework.Util.Logging.MyLogger;

		/// <summary>
		/// Birth date, last, first and middle name and email each add 1 and gender adds 0.5, so 3.5
		/// needs at least three full fields plus gender, or four full fields.
		/// </summary>
		public double MINIMUM_SCORE_FOR_MATCH = 3.5;

		/// <summary>
		/// Returns the single patient when exactly one candidate survives, only the candidate guids
		/// when several do, and neither when none do; the CommandResult is passed through in every
		/// case.
		/// </summary>
		public NewSelfRegisteredAccountPatientMatchingResults GetPatient(Neo.Core.ObjectContext objectContext, cyviRix.FrameworkBO.InteliChart.Models.IcInteliChartAccountDto updateDto)
		{
			CommandResult result = null;
			IEntityObjectList<ViewFindPatient> objFindPatList;
			Patient patient = null;

			var targets = new PatientMatchTargets();
			targets.KeyValuePairs["BirthDate"] = updateDto.BirthDate;
			targets.KeyValuePairs["LastName"] = updateDto.LastName;
			targets.KeyValuePairs["FirstName"] = updateDto.FirstName;
			targets.KeyValuePairs["MiddleName"] = updateDto.MiddleName;
			targets.KeyValuePairs["Zip"] = updateDto.Zip;
			targets.KeyValuePairs["Email"] = updateDto.Email;
			targets.KeyValuePairs["Gender"] = updateDto.Gender;

			(result, objFindPatList) = FindPatient(objectContext, targets);

			// A null list comes back both when no criteria could be built and when neither the
			// active nor the inactive search found anyone.
			if ((object)objFindPatList == null || objFindPatList.Count == 0)
			{
				return new NewSelfRegisteredAccountPatientMatchingResults(result, null, null);
			}

			// If we've narrowed down to one specific patient, return that
			if (objFindPatList.Count == 1)
			{
				// The lookup does not filter on Inactive, so a lone match found only by the
				// soft-deleted search is still returned here.
				patient = new PatientFactory(objectContext).FindFirst("PersonUid = {0}", new object[] { objFindPatList[0].PersonUid });
				return new NewSelfRegisteredAccountPatientMatchingResults(result, patient, null);
			}

			// Optional functionality for returning a set of patient guids
			// if we are still not able to narrow it down to a single patient. Some
			// processes may want to allow a user to choose a patient from the
			// entire list, or at least choose from the values where certain fields
			// are identical... This functionality can be used for that
			if (objFindPatList.Count > 1)
			{
				// Gather only the guids for all of the patients, and return this.
				var patientGuids = new List<Guid>();
				foreach (ViewFindPatient viewFindPatient in objFindPatList)
				{
					patientGuids.Add(viewFindPatient.PersonUid);
				}
				return new NewSelfRegisteredAccountPatientMatchingResults(result, null, patientGuids);
			}

			return new NewSelfRegisteredAccountPatientMatchingResults(result, null, null);
		}

		/// <summary>
		/// Finds patients matching the criteria from a portal message that of interest.
		/// </summary>
		private (CommandResult, IEntityObjectList<ViewFindPatient>) FindPatient(ObjectContext objContext, PatientMatchTargets targets)
		{
			// A missing context fails before any search runs.
			if (objContext == null)
			{
				return (CommandResult.Failure("No object context provided."), null);
			}

			IEntityObjectList<ViewFindPatient> objFindPatList;

			// False means birth date, last name and first name were all empty or unusable, so no
			// query could be built.
			if (!FindPatientByMatchingPair(objContext, targets, out objFindPatList, false))
				return (CommandResult.Failure("No patient data provided in message."), null);

			if (objFindPatList.Count == 1)
				return (CommandResult.Success(), objFindPatList);

			// Returned as soon as the active search finds anything, so soft-deleted records are
			// only searched when no active record scores high enough.
			if (objFindPatList.Count > 1)
				return (CommandResult.Success(), objFindPatList);

			// If we get back no valid patient matches, do another attempt where we
			// include the soft-deleted patients. The user can later elect to undelete
			// the patient record
			if (!FindPatientByMatchingPair(objContext, targets, out objFindPatList, true))
				return (CommandResult.Failure("No patient data provided in message."), null);

			if (objFindPatList.Count == 1)
				return (CommandResult.Success(), objFindPatList);

			if (objFindPatList.Count > 1)
				return (CommandResult.Success(), objFindPatList);

			// Success with a null list means valid criteria were given but nothing matched, which
			// GetPatient treats like an empty list.
			return (CommandResult.Success(), null);
		}

		/// <summary>
		/// Adds checks in for determine pair type behavior for the search.
		/// </summary>
		protected virtual bool FindPatientByMatchingPair(ObjectContext objContext, PatientMatchTargets targets,
			out IEntityObjectList<ViewFindPatient> objFindPatList, bool allowInactive)
		{
			// GetValue trims each value and normalizes the birth date, so empty strings stand for
			// missing fields.
			string lastname = targets.GetValue("LastName");
			string firstname = targets.GetValue("FirstName");
			string middlename = targets.GetValue("MiddleName");
			string birthdate = targets.GetValue("BirthDate");

			//Clear data from previous activity... may or may not be necessary in this service, but set
			//it just in case
			objContext.UnMarkAsLoaded(typeof(ViewFindPatient));

			//Build a fetch spec with the initial qualifier... will add to it below
			var fs = new FetchSpecification();
			var qual = new DynamicQualifier();

			//Keep track of the number of successful qualifiers that were added
			int qualCount = 0;

			// The criteria are OR'd, so any one of birth date, last name or first name brings in a
			// candidate; the scoring filter then narrows the list.
			qual.BeginGroupCondition(DynamicQualifier.ConjunctorType.OR);

			//Build the qualifiers on the birthdate, then the name
			qualCount += BuildQualifier("Birthdate", birthdate, ref qual);
			qualCount += BuildQualifier("LastName", lastname, ref qual);
			qualCount += BuildQualifier("FirstName", firstname, ref qual);

			qual.EndGroupCondition();

			//If we have no qualifiers to use, return failure
			if (qualCount == 0)
			{
				objFindPatList = null;
				return false;
			}

			// Add a check to make sure patient is not inactive.
			if (!allowInactive)
				qual.AppendCondition("Inactive", DynamicQualifier.ComparisonType.EQUALS, false);

			//Now, run the fetch
			FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory
				.GetMap("ViewFindPatient"));
			fetchSpec.Qualifier = qual.Qualifer;
			objFindPatList = new ViewFindPatientFactory(objContext).Find(fetchSpec);

			// The filter removes entries from the fetched list in place.
			MatchingPairFilter(objContext, ref objFindPatList, targets);

			return true;
		}

		/// <summary>
		/// Removes any patients from list that do not create appropriate match scores.
		/// </summary>
		protected virtual int MatchingPairFilter(ObjectContext objContext, ref IEntityObjectList<ViewFindPatient> patList, PatientMatchTargets targets)
		{
			//Remove any persons that do not fulfill all requirements
			//Must iterate in reverse, since removing changes the indexing
			for (int i = patList.Count - 1; i >= 0; i--)
			{
				// Each check loads the Person and Patient again, so large candidate lists cost one
				// lookup per row.
				if (!CheckForMatchingPair(objContext, (patList[i]), targets))
				{
					((System.Collections.IList)patList).RemoveAt(i);
				}
			}

			return patList.Count;
		}

		/// <summary>
		/// Check to see if a person matches given criteria by scoring the demographic fields.
		/// </summary>
		protected virtual bool CheckForMatchingPair(ObjectContext objContext, ViewFindPatient patient, PatientMatchTargets targets)
		{
			var person = new PersonFactory(objContext).FindObject(patient.PersonUid);
			return CheckForMatchingPair(objContext, person, targets);
		}

		/// <summary>
		/// Check to see if a person matches given criteria by scoring the demographic fields.
		/// </summary>
		protected virtual bool CheckForMatchingPair(ObjectContext objContext, Person person, PatientMatchTargets targets)
		{
			var birthdateString = targets.GetValue("BirthDate");
			var lastName = targets.GetValue("LastName");
			var firstName = targets.GetValue("FirstName");
			var middleName = targets.GetValue("MiddleName");
			var email = targets.GetValue("Email");
			var gender = targets.GetValue("Gender");

			// MinValue marks an unparsable or missing birth date, and in that case the birth date
			// adds nothing to the score.
			DateTime birthdate = DateTime.MinValue;
			double score = 0;

			string log = $"Comparing message patient ({firstName} {lastName}) to potential patient from database " +
				$"({person.FirstName} {person.LastName},{person.PersonUid.ToString()})";
			logger.Debug(log);

			if (!string.IsNullOrEmpty(birthdateString))
			{
				DateTime.TryParse(birthdateString, out birthdate);
			}

			logger.Debug(birthdate.ToString());

			var myPatient = new PatientFactory(objContext).FindObject(person.PersonUid);

			if (birthdate != DateTime.MinValue)
			{
				string myLog = string.Format(
					"Comparing message BirthDate={0} to Patient BirthDate={1}",
					ConvertToString(birthdate),
					person.Birthdate == (NeoDate)(DateTime?)null ? "" : ConvertToString(person.Birthdate));
				logger.Debug(myLog);
				if (CompareFields(birthdate, (person.Birthdate)))
					score++;

			}

			// Trailing spaces are trimmed before comparing; CompareFields also ignores case and
			// never counts two empty values as a match.
			if (CompareFields(lastName?.TrimEnd(), (person.LastName)?.TrimEnd()))
				score += 1;
			if (CompareFields(firstName?.TrimEnd(), person.FirstName?.TrimEnd()))
				score += 1;
			if (CompareFields(middleName?.TrimEnd(), person.MiddleName?.TrimEnd()))
				score += 1;
			// Email scores a single point whether it matches Email1 or Email2.
			if (CompareFields(email?.TrimEnd(), person.Email1?.TrimEnd()) ||
				CompareFields(email?.TrimEnd(), person.Email2?.TrimEnd()))
				score += 1;
			// Gender is compared with the person's ANSI code and weighs half as much as the other
			// fields.
			if (CompareFields(gender?.TrimEnd(), person.Gender?.ANSICode.TrimEnd()))
				score += 0.5;

			if (score >= MINIMUM_SCORE_FOR_MATCH)
				log = "Successful Patient Match. Score=" + score.ToString("f1") + "  PatientUid=" + person.PersonUid;


			return score >= MINIMUM_SCORE_FOR_MATCH;
		}

		/// <summary>
		/// Assumes what is getting passed in is the birthdate in yyyymmdd format. Dralano uses this format
		/// when sending the birthdate. Slashes are turned into hyphens and any time component is stripped off.
		/// An undelimited date of more than 7 characters gets hyphens inserted. A date that cannot be parsed,
		/// or is before 1/1/1753, becomes an empty string.
		/// </summary>
		public static void CleanBirthDate(ref string BirthDate)
		{
			// Null and empty both normalize to an empty string, which GetValue then returns as no
			// birth date.
			if (BirthDate == null || BirthDate == "")
			{
				BirthDate = "";
				return;
			}

			string DateToCheck = BirthDate.Replace('/', '-');
			DateToCheck = FormatBirthDate(DateToCheck);
			DateToCheck = DateToCheck.Trim();

			// Find the position of the first space
			int pos = DateToCheck.IndexOf(' ');

			if (pos > 0)
				// strip off the time component... no time necessary for cleaning date.
				DateToCheck = DateToCheck.Substring(0, pos);

			// does this use hyphens to signify birthdate
			pos = DateToCheck.IndexOf('-');

			// An undelimited value such as "19800115" becomes "1980-01-15".
			if ((pos < 0) && (DateToCheck.Length > 7))
			{
				DateToCheck = DateToCheck.Insert(6, "-");
				DateToCheck = DateToCheck.Insert(4, "-");
			}

			// Check to see if we've got a time component
			if (DateToCheck.Length > 10)
				DateToCheck = DateToCheck.Substring(0, 10);

			// Bring it all together.
			BirthDate = DateToCheck + " 12:00:00";
			// An unparsable date or one before 1/1/1753 is replaced with an empty string.
			CheckDateParse(ref BirthDate);

		}

		/// <summary>
		/// Format the device birth date into a universal format (yyyy-mm-dd)
		/// </summary>
		private static string FormatBirthDate(string strDOB)
		{
			// Only strings of fourteen digits, any single character, then four digits, a hyphen
			// and four digits are changed; their hyphens and dots are removed before the later
			// yyyymmdd handling.
			Regex objRegEx = new Regex(@"\d{14}.\d{4}-\d{4}");

			if (objRegEx.IsMatch(strDOB))
			{
				strDOB = strDOB.Replace("-", "");

				strDOB = strDOB.Replace(".", "");
			}

			return strDOB;
		}

		// Common function used to check a birth date to see if it's above the limit.
		public static void CheckDateParse(ref string inDate)
		{
			if (DateTime.TryParse(inDate, out var dt))
			{
				if (dt < DateTime.Parse("1/1/1753"))  //dates to correctly be parsed must be greater than or equal to 1/1/1753 or DateTime.Parse throws an exception
					inDate = "";
			}
			else
				inDate = "";
		}

		/// <summary>
		/// Two values match only when both are non-empty and equal ignoring case; dates compare as
		/// yyyy-MM-dd, so time of day is ignored.
		/// </summary>
		protected bool CompareFields(object o1, object o2)
		{
			string s1, s2;
			s1 = ConvertToString(o1);
			s2 = ConvertToString(o2);

			if (s1 == "" || s2 == "")
				return false;

			if ((string.Compare(s1, s2, true) == 0))
				return true;
			return false;
		}

		protected string ConvertToString(object o1)
		{
			// Make sure it's not null.
			if (o1 == null)
				return "";

			// Common reusable variable
			string strRV;

			// Check and see if it's a string.
			strRV = o1 is string ? (string)o1 : "";

			// An empty string falls through to o1.ToString(), which is also empty, so empty input
			// still yields "".
			if (strRV != "") return strRV;

			// If not, check and see if it's
			// and object of type Neo.Core.NeoDate.
			if (o1 is NeoDate)
				strRV = ((NeoDate)o1).ToString("yyyy-MM-dd");
			else if (o1 is DateTime)
				strRV = ((DateTime)o1).ToString("yyyy-MM-dd");
			else
				strRV = o1.ToString();

			return strRV;
		}

		/// <summary>
		/// Constructs a qualifier to add to the criteria
		/// </summary>
		private int BuildQualifier(string column, string value, ref DynamicQualifier qualifier)
		{
			// Returns 1 when a condition was added and 0 when it was skipped, and the caller
			// counts these to decide whether to search at all.
			if (string.IsNullOrEmpty(value))
			{
				return 0;
			}


			//If the value is a date, add date qualifiers, else if the value is a string add a conditional equals
			if (string.Compare(column, "BirthDate", true) == 0)
			{
				DateTime myDate;
				DateTime.TryParse(value, out myDate);


				// A birth date that does not parse, or falls on or before 1/1/1753, adds no
				// condition.
				if (myDate > DateTime.MinValue && myDate > DateTime.Parse("1/1/1753"))
				{
					// Matches any time on that day: on or after midnight and before the next
					// midnight, for example 1980-01-15 00:00 up to but not including 1980-01-16
					// 00:00.
					DateTime tomorrow = myDate.AddDays(1);

					//Must include the time for the search... begin group of 2 conditions: on or after, < next
					qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.AND);
					qualifier.AppendCondition(column, DynamicQualifier.ComparisonType.GREATER_THAN_OR_EQUAL, myDate);
					qualifier.AppendCondition(column, DynamicQualifier.ComparisonType.LESS_THAN, tomorrow);
					qualifier.EndGroupCondition();
				}
				else
				{
					return 0;
				}
			}
			else
			{
				qualifier.AppendCondition(column, DynamicQualifier.ComparisonType.EQUALS, value);
			}

			return 1;
		}
	}
}
