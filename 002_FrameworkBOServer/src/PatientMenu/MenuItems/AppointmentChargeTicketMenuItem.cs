/*
 * Supplies one fixed "Appointment Charge Ticket" patient menu entry and passes isWinFormsItem true
 * to the base class. The entry is set to ShowFirst for the encounter, charge and charge-ticket
 * filter groups, and it lists two security ids, ClinicalInformation and Hx.
 */
using System.Collections.Generic;
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class AppointmentChargeTicketMenuItem : SinglePatientMenuItemBase
	{
		public AppointmentChargeTicketMenuItem() : base("chargeticket"
			, PatientMenuItemDisplayOrder.AppointmentChargeTicketDisplayOrder
			, isWinFormsItem: true)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "Appointment Charge Ticket",
				Name = this.Name
			};
			// Each Filters slot is indexed by a group type cast to int, so only these three slots
			// are written.
			detail.Filters[(int)ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int) ActionMenuGroupTypes.ShowChargeDependentItems] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int) ActionMenuGroupTypes.ShowChargeTicketDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.SecurityIds = new List<string>()
			{
				"ClinicalInformation",
				"Hx"
			};
			return detail;
		}
	}
}
