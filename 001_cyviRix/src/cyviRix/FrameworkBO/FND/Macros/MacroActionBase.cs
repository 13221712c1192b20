/*
 * Gives macro actions default behaviour and shared loading helpers, so derived actions override
 * only what they need. By default an action offers no content and processes nothing. Protected
 * helpers load a Visit by id with different related records eager-loaded through fetch spans.
 * Another helper gathers patient vitals for a custom observation panel, limited to visits from the
 * chart access utility.
 */
using AppService.Core.Models.Macros;
using System;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Interfaces.FND.Macros;
using cyviRix.FrameworkBO.Interfaces.Patients;
using AppService.Core.Models.FND.FndPatientVitals;
using AppService.Frameworks.Validation;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;
using AppService.Core.Models.FND.Observation;

namespace cyviRix.FrameworkBO.FND.Macros
{
	public abstract class MacroActionBase : IMacroAction
	{
		/// <summary>
		/// Actions that supply no content fall back to this BlockSit action with a fixed message
		/// rather than returning null.
		/// </summary>
		public virtual MacroActionValueDto GetMacroActionValue(ObjectContext objectContext, ActionValueParameters valueParameters)
		{
			var dto = new MacroActionValueDto
			{
				Action = MacroActionValueDto.Actions.BlockSit,
				Value = "There is no macro content to insert"
			};

			return dto;
		}

		/// <summary>
		/// Left empty, so actions that only supply values need not override it.
		/// </summary>
		public virtual void ProcessMacroAction(ObjectContext objectContext, ProcessMacroActionParameters processParameters, MacroExecutionResultDto results)
		{
		}

		/// <summary>
		/// Example: msg "Missing data" and macroName "Vitals" give "Missing data for Vitals!".
		/// </summary>
		protected string CreateErrorText(string msg, string macroName)
		{
			return msg + " for " + macroName + "!";
		}

		/// <summary>
		/// Uses FindObject, unlike the FindFirst call with a fetch limit of one in
		/// GetVisitWithPatient. Its spans also preload the rendering provider and the provider,
		/// each with its Person.
		/// </summary>
		protected Visit GetVisitWithProvider(ObjectContext objectContext, Guid visitUid)
		{
			var spec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(Visit), true));
			spec.Qualifier = Qualifier.Format("VisitUid = {0}", visitUid);
			// Each span entry holds a single path, including the last two for the provider.
			spec.Spans = new string[] { "Patient", "Patient.Person", "RenderingProvider", "RenderingProvider.Person", "Provider", "Provider.Person" };

			var visit = new VisitFactory(objectContext).FindObject(spec);

			return visit;
		}

		protected Visit GetVisitWithPatient(ObjectContext objectContext, Guid visitUid)
		{
			var spec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(Visit), true));
			spec.FetchLimit = 1;
			spec.Qualifier = Qualifier.Format("VisitUid = {0}", visitUid);
			spec.Spans = new string[] { "Patient", "Patient.Person" };

			var visit = new VisitFactory(objectContext).FindFirst(spec);

			return visit;
		}

		/// <summary>
		/// Fetches only the Visit by its key with no spans, so no related objects are preloaded.
		/// </summary>
		protected Visit GetVisit(ObjectContext objectContext, Guid visitUid)
		{
			var visit = new VisitFactory(objectContext).FindObject(visitUid);

			return visit;
		}

		/// <summary>
		/// Starts with an unsuccessful, empty result and returns it unchanged when the observation
		/// list fails or comes back empty. Otherwise the panel's observation item ids become the
		/// vital ids, and vitals are fetched for the patient and visit, limited to the visit ids
		/// taken from the chart access utility.
		/// </summary>
		protected CommandResult<FndPatientVitalsDto> GetVitalsForPanel(IFndRelObservationCustomUserService fndRelObservationCustomUserService, IChartAccessUtility chartAccessUtilities,
			IPatientVitalsService patientVitalsService,
			ObjectContext objectContext,  ActionValueParameters valueParameters, Guid obsCustomId)
		{
			var commandResult = new CommandResult<FndPatientVitalsDto>(false, null);

			var observations = fndRelObservationCustomUserService.GetList(objectContext, obsCustomId);
			if (observations.IsSuccess && observations.Result.Count > 0)
			{
				List<FndRelObservationCustomUserDto> listObservations = observations.Result;
				List<Guid> vitalUids = listObservations.Select(x => x.ObservationItemId).ToList();

				chartAccessUtilities.GetRestrictedPatient(valueParameters.PatientUid);

				List<Guid> visitUids = chartAccessUtilities.GetCopyRestrictedVisitUids;
				commandResult = patientVitalsService.GetPatientVitalsForMacro(objectContext, 10, visitUids, vitalUids, valueParameters.PatientUid, null, valueParameters.VisitUid);
			}
			return commandResult;
		}
	}
}
