/*
 * Collects every registered patient menu item and turns them into one combined menu for a user.
 * The constructor keys the items by Name. CreateActionMenuDetailsAsync then builds one shared
 * create context, asks each item in turn for its entries and appends them to a single
 * ActionMenuDetailsDto.
 */
using AppService.Core.Models.AppointmentQueue;
using AppService.Frameworks.Core.Extensions;
using FrameworkBO.Server.Interfaces.PatientMenu;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace FrameworkBO.Server.PatientMenu
{
	public class PatientMenuService : FrameworkBO.Server.Interfaces.PatientMenu.IPatientMenuService
	{
		private readonly Dictionary<string, IPatientMenuItem> patientMenuItems;
		public PatientMenuService(IEnumerable<IPatientMenuItem> menuItems)
		{
			if (menuItems == null) { return; }

			// use displayOrder and Name to order and then add key is name
			patientMenuItems = menuItems
				.OrderBy(o => o.DisplayOrder)
				.ThenBy(n => n.Name)
				.ToDictionary(n=> n.Name);
		}

		public IReadOnlyDictionary<string, IPatientMenuItem> GetReadOnlyMenuItems()
		{
			// The wrapper reads through to the same dictionary rather than copying it.
			return new ReadOnlyDictionary<string, IPatientMenuItem>(patientMenuItems);
		}

		public async Task<ActionMenuDetailsDto> CreateActionMenuDetailsAsync(ObjectContext objectContext, Guid currentUserUid, bool includeWinFormsItems)
		{
			var createContext = new PatientMenuItemCreateContext()
			{
				CurrentUserId = currentUserUid,
				IncludeWinFormsItems = includeWinFormsItems,
				ObjectContext = objectContext,
			};
			var details = new ActionMenuDetailsDto();

			foreach (var kvp in patientMenuItems)
			{
				// Items are awaited one after another, and an item that returns an empty list adds
				// nothing.
				var tasks = await kvp.Value.CreateMenuItemAsync(createContext);
				details.Details.AddRange(tasks);
			}

			return details;
		}
	}
}
