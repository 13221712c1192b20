/*
 * Supplies one "New Premium Patient Portal Message" entry and passes isWinFormsItem true to the
 * base. It is shown first for the encounter and control-panel filter groups and, unlike most
 * entries, carries no security ids.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class OpenPremiumPatientPortal : SinglePatientMenuItemBase
	{
		public OpenPremiumPatientPortal() : base("mcPremiumPatientPortal"
			, PatientMenuItemDisplayOrder.OpenPremiumPatientPortalDisplayOrder
			, isWinFormsItem: true)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "New Premium Patient Portal Message",
				Name = this.Name
			};
			detail.Filters[(int)ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			// Among these items, only this entry sets the control-panel group.
			detail.Filters[(int)ActionMenuGroupTypes.ShowControlPanelDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			return detail;
		}
	}
}
