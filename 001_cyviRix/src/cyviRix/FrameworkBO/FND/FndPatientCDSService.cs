/*
 * Builds a patient's health-maintenance rule list, sorted first by DueDate ascending. Only rules
 * active on both the patient rule and the underlying rule are included. Each becomes a DTO with
 * its dates, a past-due flag, the last performer's name and the short descriptions of the
 * procedures linked to the rule. An unknown patient gives an empty list.
 */
using AppService.Core.Models.FND.PatientCDS;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.FND
{
	public class FndPatientCDSService : IFndPatientCDSService
	{
		public IEnumerable<PatientCDSDto> GetPatientCDSRules(ObjectContext oc, Guid patientId)
		{
			var result = new List<PatientCDSDto>();

			var pf = new PatientFactory(oc);
			var patient = pf.FindObject(patientId) as Patient;

			if (patient != null)
			{
				patient.PatientHMRulePatient.Sort("DueDate", SortDirection.ASC);

				foreach (PatientHMRule phmr in patient.PatientHMRulePatient)
				{   
					if (!phmr.Inactive && !phmr.HMRule.Inactive)
					{
						var fs = new FetchSpecification(typeof(RelHMRuleProcedure))
						{
							Qualifier = Qualifier.Format($"HMRuleUid={{0}}", phmr.HMRuleUid)
						};

						var procedures = new List<string>();
						foreach (RelHMRuleProcedure rhmp in phmr.Context.GetObjects(fs))
						{
							procedures.Add(rhmp.Procedure.ShortDescription);
						}

						// IsPastDue is false when PastDueDate is null. Otherwise it is true only
						// when today's date, converted to UTC, is later than PastDueDate.
						PatientCDSDto dto = new()
						{
							Name = phmr.HMRule.Name,
							DueDate = phmr.DueDate,
							PastDueDate = phmr.PastDueDate,
							IsPastDue = phmr.PastDueDate.HasValue && DateTime.Now.Date.ToUniversalTime() > phmr.PastDueDate,
							LastPerformDate = phmr.LastPerformDate,
							LastPerformProvider = phmr.LastPerformProvider != null ? phmr.LastPerformProvider.Person.FullName : null,
							Procedures = procedures
						};

						result.Add(dto);
					}
				}
			}

			return result;
		}
	}
}
