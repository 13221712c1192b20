/*
 * Declares a contract that, from an object context and a patient id, tells whether a pregnancy
 * case is active and returns the latest case, gestational age and quick-view text.
 */
using System;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Services.Pregnancy.Interfaces
{
	/// <summary>
	/// Interface for Pregnancy Calculator Service
	/// </summary>
	public interface IPregnancyCalculatorService
	{
		bool HasActivePregnancyCase(ObjectContext objContext, Guid patientId);
		PatientCase GetLatestPregnancyCase(ObjectContext objContext, Guid patientId);
		string GetGestationalAge(ObjectContext objContext, Guid patientId);
		string GetPregnancyDataQuickView(ObjectContext objContext, Guid patientId);
	}
}
