/*
 * Supplies one "Patient Demographics" entry and passes isWinFormsItem false to the base. The entry
 * is shown first for the encounter filter group and is gated by the demographics security id.
 */
using System.Collections.Generic;
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class OpenDemographicsMenuItem : SinglePatientMenuItemBase
	{
		public OpenDemographicsMenuItem() : base("mcDemographic"
			, PatientMenuItemDisplayOrder.OpenDemographicsDisplayOrder
			, isWinFormsItem: false)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			// Name here is the inherited property, the same value the other items write as
			// this.Name.
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "Patient Demographics",
				Name = Name,
			};

			detail.Filters[(int) ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;

			detail.SecurityIds = new List<string>()
			{
				"demographics",
			};

			return detail;
		}
	}
}
