/*
 * Supplies one "Invite/Remove Call Participants" entry and passes isWinFormsItem false to the
 * base. The entry opens locally and is shown first for the encounter and existing-call-participant
 * filter groups.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class InviteToCallMenuItem : SinglePatientMenuItemBase
	{
		public InviteToCallMenuItem() : base("invitetocall"
			, PatientMenuItemDisplayOrder.InviteToCallDisplayOrder
			, isWinFormsItem: false)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "Invite/Remove Call Participants",
				Name = this.Name,
				IsOpenLocally = true
			};
			// No security ids are set on this entry.
			detail.Filters[(int)ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.ExistingCallParticipant] = ActionMenuFilterShowHideTypes.ShowFirst;
			return detail;
		}
	}
}
