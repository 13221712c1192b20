/*
 * Supplies one "Delete Waiting List Detail" entry and passes isWinFormsItem true to the base. The
 * entry is shown first for the waiting-list filter group and is gated by the schedule security id.
 */
using System.Collections.Generic;
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class DeleteWaitingListDetailMenuItem : SinglePatientMenuItemBase
	{
		public DeleteWaitingListDetailMenuItem() : base("mcDeleteWaitingListDetail"
			, PatientMenuItemDisplayOrder.DeleteWaitingListDisplayOrder
			, isWinFormsItem: true)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			// Event is set to Delete with IsEvent true, and this is the only entry among these
			// items that sets either.
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "Delete Waiting List Detail",
				Name = this.Name,
				Event = "Delete",
				IsEvent = true
			};

			detail.Filters[(int)ActionMenuGroupTypes.ShowWaitingListDependent] = ActionMenuFilterShowHideTypes.ShowFirst;

			detail.SecurityIds = new List<string>
			{
				"schedule"
			};

			return detail;
		}
	}
}
