/*
 * Builds the visit-note entries of the patient menu, four per clinical note type: new and
 * join-with-new, each in a general and a group form. Note types come from two sources in turn:
 * first the current user's clinical note type settings, then the map items linking appointment
 * types to clinical note types, sorted by DisplayOrder. Entries from the second source also carry
 * the linked AppointmentTypeId. Nothing is built when WinForms items are excluded, and the list is
 * returned as an already completed task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.FrameworkBO.PatientMenu;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	public class NewVisitNoteMenuItem : PatientMenuItemBase
	{
		/// <summary>
		/// The source of the per-user clinical note type settings, read by user id on every call.
		/// </summary>
		private readonly IClinicalNoteTypeSettings _clinicalNoteTypeSettings;
		public NewVisitNoteMenuItem(IClinicalNoteTypeSettings clinicalNoteTypeSettings) : base("newVisitNote"
		    , PatientMenuItemDisplayOrder.NewVisitNoteDisplayOrder)
		{
			_clinicalNoteTypeSettings = clinicalNoteTypeSettings;
		}

		public override Task<List<ActionMenuDetailDto>> CreateMenuItemAsync(PatientMenuItemCreateContext createContext)
		{
			var details = new List<ActionMenuDetailDto>();
			if (createContext.IncludeWinFormsItems == false) { return Task.FromResult(details); }

			var userClinicalNoteTypes = _clinicalNoteTypeSettings.GetUserSettings(createContext.CurrentUserId);
			foreach (var userSettingClinicalNoteType in userClinicalNoteTypes)
			{
				var clinicalNoteTypeUid = userSettingClinicalNoteType.Id;
				// A setting with an empty Guid id, or with IncludeInCreate off, is skipped and
				// adds nothing.
				if (clinicalNoteTypeUid == Guid.Empty || !userSettingClinicalNoteType.IncludeInCreate) { continue; }

				var noteName = userSettingClinicalNoteType.Name;
				// The four builders run in a fixed order, so each type yields general new, general
				// join, group new and group join. For example, two included settings give eight
				// entries before any mapped ones.
				var detail = CreateNewGeneralNoteMenuItem(noteName, clinicalNoteTypeUid);
				details.Add(detail);

				detail = CreateJoinWithNewGeneralNoteMenuItem(noteName, clinicalNoteTypeUid);
				details.Add(detail);

				detail = CreateNewGroupNoteMenuItem(noteName, clinicalNoteTypeUid);
				details.Add(detail);

				detail = CreateJoinWithNewGroupNoteMenuItem(noteName, clinicalNoteTypeUid);
				details.Add(detail);
			}
			
			// Only map items whose MapSourceUid is the appointment-type-to-clinical-note-type
			// source are loaded. FindTableFromItemUid is used as the appointment type and
			// FindTableToItemUid as the note type.
			var mapItems = new MapItemFactory(createContext.ObjectContext).Find("MapSourceUid = {0}", SystemGuid.MapSource_AppointmentType_ClinicalNoteType);
			// Sorting ascending by DisplayOrder fixes the order of the mapped entries, and they
			// always follow the user-setting entries.
			mapItems.Sort("DisplayOrder", SortDirection.Ascending);
			foreach (var mapItem in mapItems)
			{
				var clinicalNoteTypeUid = mapItem.FindTableToItemUid;
				// A map item without a target note type is skipped. The note name here comes from
				// MapItemToName, not from the settings.
				if (clinicalNoteTypeUid == Guid.Empty) continue;
				var noteName = mapItem.MapItemToName;
				var detail = CreateNewGeneralNoteMenuItem(noteName, clinicalNoteTypeUid);

				// Each of the four entries gets its own AppointmentTypeId parameter, because every
				// builder returns a fresh detail.
				detail.Parameters.Add("AppointmentTypeId", mapItem.FindTableFromItemUid.ToString());
				details.Add(detail);

				detail = CreateJoinWithNewGeneralNoteMenuItem(noteName, clinicalNoteTypeUid);
				detail.Parameters.Add("AppointmentTypeId", mapItem.FindTableFromItemUid.ToString());
				details.Add(detail);

				detail = CreateNewGroupNoteMenuItem(noteName, clinicalNoteTypeUid);
				detail.Parameters.Add("AppointmentTypeId", mapItem.FindTableFromItemUid.ToString());
				details.Add(detail);

				detail = CreateJoinWithNewGroupNoteMenuItem(noteName, clinicalNoteTypeUid);
				detail.Parameters.Add("AppointmentTypeId", mapItem.FindTableFromItemUid.ToString());
				details.Add(detail);
			}

			return Task.FromResult(details);
		}

		/// <summary>
		/// The general new-note entry uses ShowFirst for encounter and encounter-with-charges, and
		/// ShowAll for unfinalized charges, notes and the finance panel. It is gated by
		/// ClinicalInformation and FNC and passes the note type id as ClinicalNoteTypeId.
		/// </summary>
		private ActionMenuDetailDto CreateNewGeneralNoteMenuItem(string noteName, Guid clinicalNoteTypeUid)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = $"New {noteName}",
				Name = this.Name,
				ActionName = "newGeneralNote"
			};
			detail.Filters[(int)ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.HasAnyUnfinalizedPatientCharges] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int)ActionMenuGroupTypes.NoteDependent] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int)ActionMenuGroupTypes.HasHealthFinancePanelOpen] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int)ActionMenuGroupTypes.ShowEncounterWithChargesDependent] = ActionMenuFilterShowHideTypes.ShowFirst;

			detail.SecurityIds = new List<string>()
			{
				"ClinicalInformation",
				"FNC"
			};

			detail.Parameters.Add("ClinicalNoteTypeId", clinicalNoteTypeUid.ToString());
			return detail;
		}

		/// <summary>
		/// Same as the general new-note entry, plus ShowFirst for existing call participants, with
		/// a "Join w/New" label and its own ActionName.
		/// </summary>
		private ActionMenuDetailDto CreateJoinWithNewGeneralNoteMenuItem(string noteName, Guid clinicalNoteTypeUid)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = $"Join w/New {noteName}",
				Name = this.Name,
				ActionName = "joinWithNewGeneralNote"
			};
			detail.Filters[(int)ActionMenuGroupTypes.EncounterDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.ExistingCallParticipant] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.HasAnyUnfinalizedPatientCharges] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int)ActionMenuGroupTypes.NoteDependent] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int)ActionMenuGroupTypes.HasHealthFinancePanelOpen] = ActionMenuFilterShowHideTypes.ShowAll;
			detail.Filters[(int)ActionMenuGroupTypes.ShowEncounterWithChargesDependent] = ActionMenuFilterShowHideTypes.ShowFirst;

			detail.SecurityIds = new List<string>()
			{
				"ClinicalInformation",
				"FNC"
			};
			detail.Parameters.Add("ClinicalNoteTypeId", clinicalNoteTypeUid.ToString());
			return detail;
		}

		/// <summary>
		/// The group new-note entry shares the "New" label of the general one and differs only in
		/// ActionName and filters. It has no encounter or finance-panel slot, and it uses ShowFirst
		/// instead of ShowAll for unfinalized charges and notes.
		/// </summary>
		private ActionMenuDetailDto CreateNewGroupNoteMenuItem(string noteName, Guid clinicalNoteTypeUid)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = $"New {noteName}",
				Name = this.Name,
				ActionName = "newGroupNote"
			};

			detail.Filters[(int)ActionMenuGroupTypes.HasAnyUnfinalizedPatientCharges] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.NoteDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.ShowEncounterWithChargesDependent] = ActionMenuFilterShowHideTypes.ShowFirst;

			detail.SecurityIds = new List<string>()
			{
				"ClinicalInformation",
				"FNC"
			};
			detail.Parameters.Add("ClinicalNoteTypeId", clinicalNoteTypeUid.ToString());
			return detail;
		}

		/// <summary>
		/// The group join entry uses the group new-note filters plus ShowFirst for existing call
		/// participants, under the "Join w/New" label.
		/// </summary>
		private ActionMenuDetailDto CreateJoinWithNewGroupNoteMenuItem(string noteName, Guid clinicalNoteTypeUid)
		{
			var detail = new ActionMenuDetailDto()
			{
				MenuText = $"Join w/New {noteName}",
				Name = this.Name,
				ActionName = "joinWithNewGroupNote"
			};
			detail.Filters[(int)ActionMenuGroupTypes.ExistingCallParticipant] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.HasAnyUnfinalizedPatientCharges] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.NoteDependent] = ActionMenuFilterShowHideTypes.ShowFirst;
			detail.Filters[(int)ActionMenuGroupTypes.ShowEncounterWithChargesDependent] = ActionMenuFilterShowHideTypes.ShowFirst;

			detail.SecurityIds = new List<string>()
			{
				"ClinicalInformation",
				"FNC"
			};
			detail.Parameters.Add("ClinicalNoteTypeId", clinicalNoteTypeUid.ToString());
			return detail;
		}
	}
}
