/*
 * Supplies one "Complete Patient Checkout" entry and passes isWinFormsItem true to the base. It is
 * shown first for the encounter and patient-checkout filter groups and carries a single selector
 * id.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class CompletePatientCheckoutMenuItem : SinglePatientMenuItemBase
	{
		/// <summary>
		/// A fixed Guid that becomes the only element of the entry's SelectorIds. It has the same
		/// value on every instance.
		/// </summary>
		private readonly Guid ReadyToDischargeId = new Guid("C8F3CD36-FF13-4088-8181-81ED9B14DBD1");

		public CompletePatientCheckoutMenuItem() : base("completePatientCheckout"
			, PatientMenuItemDisplayOrder.CompletePatientCheckoutDisplayOrder
			, isWinFormsItem: true)
		{
		}

		protected override ActionMenuDetailDto CreateMenuItem(PatientMenuItemCreateContext createContext)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = "Complete Patient Checkout",
				Name = this.Name
			};
			detail.Filters[(int)ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.ShowPatientCheckoutDependent] = ActionMenuFilterShowHideTypes.ShowFirst;

			detail.SelectorIds = new List<Guid>() { ReadyToDischargeId };

			return detail;
		}

	}
}
