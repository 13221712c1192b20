/*
 * Supplies one "One Page Summary" entry and passes isWinFormsItem true to the base. The entry is
 * shown first for the encounter filter group and is gated by the ClinicalInformation and OPS
 * security ids.
 */
using System.Collections.Generic;
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class OnePageSummaryMenuItem : SinglePatientMenuItemBase
	{
		public OnePageSummaryMenuItem() : base("mcOPS"
			, PatientMenuItemDisplayOrder.OnePageSummaryDisplayOrder
			, isWinFormsItem: true)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "One Page Summary",
				Name = this.Name
			};

			// EncounterDependent is the only filter slot set on this entry.
			detail.Filters[(int)ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;

			detail.SecurityIds = new List<string>()
			{
				"ClinicalInformation",
				"OPS"
			};

			return detail;
		}
	}
}
