/*
 * Holds demographic search values by key. GetValue returns the trimmed value, returns an empty
 * string for a missing or null entry, and passes the BirthDate entry through CleanBirthDate.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
	/// <summary>
	/// Consolidated Demographic parameters for patients.
	/// </summary>
	public class PatientMatchTargets
	{
		public Dictionary<string, string> KeyValuePairs = new Dictionary<string, string>();

		public PatientMatchTargets()
		{
		}

		public PatientMatchTargets(Dictionary<string, string> incomingValues)
		{
			// Keeps the caller's dictionary itself rather than a copy, so later changes on either
			// side are shared.
			KeyValuePairs = incomingValues;
		}

		public string GetValue(string key)
		{
			KeyValuePairs.TryGetValue(key, out string results);

			if (results == null)
				results = "";

			results = results.Trim();

			if (key == "BirthDate")
			{
				SelfRegisteredAccountPatientMatchService.CleanBirthDate(ref results);
			}

			return results;
		}
	}
}
