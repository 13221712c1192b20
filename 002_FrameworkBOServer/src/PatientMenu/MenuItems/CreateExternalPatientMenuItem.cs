/*
 * Supplies one "New External Patient" entry and passes isWinFormsItem true to the base. It uses
 * ShowAll for the unfinalized-charges and finance-panel groups and ShowFirst for the encounter and
 * charge groups, and it sets no security ids or parameters.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class CreateExternalPatientMenuItem : SinglePatientMenuItemBase
	{
		public CreateExternalPatientMenuItem() : base("newExternalPatient"
			, PatientMenuItemDisplayOrder.NewExternalPatientDisplayOrder
			, isWinFormsItem: true)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "New External Patient",
				Name = this.Name
			};
			// Four filter slots are set, each indexed by its group type cast to int.
			detail.Filters[(int)ActionMenuGroupTypes.HasAnyUnfinalizedPatientCharges] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int)ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.HasHealthFinancePanelOpen] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int) ActionMenuGroupTypes.ShowChargeDependentItems] = ActionMenuFilterShowHideTypes.ShowFirst;

			return detail;
		}
	}
}
