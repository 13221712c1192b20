/*
 * Carries the result of matching a self-registered account to patients. GetPatient sets Patient
 * when exactly one patient matches and MatchedPatientGuids when several match, and leaves both
 * null when none match.
 */
using System;
using System.Collections.Generic;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
	public class NewSelfRegisteredAccountPatientMatchingResults
	{
		public Patient Patient;
		public CommandResult Result;
		public List<Guid> MatchedPatientGuids;

		public NewSelfRegisteredAccountPatientMatchingResults(CommandResult result, Patient patient, List<Guid> matchedPatientGuids)
		{
			Patient = patient;
			Result = result;
			MatchedPatientGuids = matchedPatientGuids;
		}
	}
}
