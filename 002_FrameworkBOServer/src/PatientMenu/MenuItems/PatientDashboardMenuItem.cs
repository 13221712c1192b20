/*
 * Builds the patient dashboard entries of the patient menu for desktop clients. It first adds one
 * pair of entries per dashboard configuration the current user has, or a default pair if there are
 * none. It then adds a pair per configuration mapped to an appointment type. In each pair, the
 * has-visit and no-visit variants differ in their filters, and both carry the list configuration
 * id as a parameter. Divider flags mark the edges of the user block and of each appointment type's
 * group of mapped items.
 */
using AppService.Core.Models.AppointmentQueue;
using AppService.Core.Models.Users.Settings;
using FrameworkBO.Server.Interfaces.PatientMenu;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.FrameworkBO.PatientMenu;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
    public class PatientDashboardMenuItem : PatientMenuItemBase
    {
        private readonly IFndConfigurationSettings _fndConfigurationSettings;

        public PatientDashboardMenuItem(IFndConfigurationSettings fndConfigurationSettings)
            : base("patientDashboard", PatientMenuItemDisplayOrder.PatientDashboardDisplayOrder)
        {
            _fndConfigurationSettings = fndConfigurationSettings;
        }

        public override Task<List<ActionMenuDetailDto>> CreateMenuItemAsync(PatientMenuItemCreateContext createContext)
        {
            var details = new List<ActionMenuDetailDto>();
            // Non-desktop clients get an empty list, and no settings or map items are read for
            // them.
            if (!createContext.IncludeWinFormsItems)
            {
                return Task.FromResult(details);
            }
            var userId = createContext.CurrentUserId;
            // ToList gives one list, so the Any check and the indexed loop in
            // CreatePatientDashboardMenuItemForEachListItem work on the same items.
            var dashboardListConfigs = _fndConfigurationSettings.GetUserSettings(userId).ToList();
            // A user with no saved configurations still gets the default dashboard pair, so the
            // desktop menu always has at least one dashboard entry.
            if (!dashboardListConfigs.Any())
            {
                details = CreateDefaultPatientDashboardMenuItems();
            }
            else
            {
                details = CreatePatientDashboardMenuItemForEachListItem(dashboardListConfigs);
            }
            var context = createContext.ObjectContext;
            // Loads the map items of this map source, and their entries are appended after the
            // user or default entries. Sorting by DisplayOrder ascending sets both the output
            // order and the order inside each group built below.
            var mapItems = new MapItemFactory(context).Find("MapSourceUid = {0}", SystemGuid.MapSource_AppointmentType_ViewFNDConfiguration);
            mapItems.Sort("DisplayOrder", SortDirection.Ascending);
            // Groups map items by FindTableFromItemUid, which is also sent as AppointmentTypeId.
            // Each list keeps display order, so its first and last elements are the group's lowest
            // and highest ordered items.
            var mapItemByAppointmentTypeSortedByDisplayOrder = new Dictionary<Guid, List<MapItem>>();
            foreach (var mapItem in mapItems)
            {
                var appointmentTypeId = mapItem.FindTableToItemUid;
                // Items with an empty FindTableToItemUid stay out of the groups. The second loop
                // skips the same items, so every item it looks up has a group key.
                if (appointmentTypeId == Guid.Empty)
                {
                    continue;
                }
                if (!mapItemByAppointmentTypeSortedByDisplayOrder.ContainsKey(mapItem.FindTableFromItemUid))
                {
                    mapItemByAppointmentTypeSortedByDisplayOrder.Add(mapItem.FindTableFromItemUid, new List<MapItem>());
                }
                mapItemByAppointmentTypeSortedByDisplayOrder[mapItem.FindTableFromItemUid].Add(mapItem);
            }
            // Entries follow overall display order, so a group's members need not be adjacent in
            // the menu. Example: a type with items ordered 1 and 2 gives the first pair only a
            // divider before and the second only a divider after, and a type with one item gets
            // both.
            foreach (var mapItem in mapItems)
            {
                var configUid = mapItem.FindTableToItemUid;
                // This check matches the skip in the grouping loop, and an item kept here but not
                // grouped would make the dictionary lookup throw KeyNotFoundException.
                if (configUid == Guid.Empty)
                {
                    continue;
                }
                var name = mapItem.MapItemToName;
                // FindTableToItemUid becomes the ListUIConfigurationId of both entries, and
                // MapItemToName the text after "Patient Dashboard: ".
                var hasVisitDetail = CreatePatientDashboardHasVisitMenuItem(name, configUid);
                hasVisitDetail.Parameters.Add("AppointmentTypeId", mapItem.FindTableFromItemUid.ToString());
                hasVisitDetail.ShowDividerBefore = mapItemByAppointmentTypeSortedByDisplayOrder[mapItem.FindTableFromItemUid].First() == mapItem;
                hasVisitDetail.ShowDividerAfter = mapItemByAppointmentTypeSortedByDisplayOrder[mapItem.FindTableFromItemUid].Last() == mapItem;
                details.Add(hasVisitDetail);
                var noVisitDetails = CreatePatientDashboardNoVisitMenuItem(name, configUid);
                noVisitDetails.Parameters.Add("AppointmentTypeId", mapItem.FindTableFromItemUid.ToString());
                noVisitDetails.ShowDividerBefore = mapItemByAppointmentTypeSortedByDisplayOrder[mapItem.FindTableFromItemUid].First() == mapItem;
                noVisitDetails.ShowDividerAfter = mapItemByAppointmentTypeSortedByDisplayOrder[mapItem.FindTableFromItemUid].Last() == mapItem;
                details.Add(noVisitDetails);
            }
            return Task.FromResult(details);
        }

        private List<ActionMenuDetailDto> CreateDefaultPatientDashboardMenuItems()
        {
            var details = new List<ActionMenuDetailDto>();
            var hasVisitDetail = CreateDefaultPatientDashboardHasVisitMenuItem();
            details.Add(hasVisitDetail);
            var noVisitDetails = CreateDefaultPatientDashboardNoVisitMenuItem();
            details.Add(noVisitDetails);
            return details;
        }

        /// <summary>
        /// Emits two entries per configuration in list order, with dividers wrapping the whole
        /// block. Example: configurations A, B, C give six entries; A's pair has a divider before,
        /// C's pair a divider after, and B's pair neither. A single configuration gets both.
        /// </summary>
        private List<ActionMenuDetailDto> CreatePatientDashboardMenuItemForEachListItem(IList<CurrentUserSettingsDto.UserSettingsFndConfigurationDto> configDtos)
        {
            var details = new List<ActionMenuDetailDto>();
            var count = configDtos.Count;
            var isFirst = true;
            var isLast = false;
            for (var i = 0; i < count; i++)
            {
                // isLast is set before building so the final pair carries it, and isFirst is
                // cleared after building so only the first pair carries it.
                if (i + 1 == count) { isLast = true; }
                var hasaVisitDetails = CreatePatientDashboardHasVisitMenuItem(configDtos[i], isFirst, isLast);
                details.Add(hasaVisitDetails);
                var noVisitDetails = CreatePatientDashboardNoVisitMenuItem(configDtos[i], isFirst, isLast);
                details.Add(noVisitDetails);
                isFirst = false;
            }
            return details;
        }

        /// <summary>
        /// Has-visit variant: the visit, ownership and selected-patient filters are all set to
        /// Show.
        /// </summary>
        private ActionMenuDetailDto CreatePatientDashboardHasVisitMenuItem(CurrentUserSettingsDto.UserSettingsFndConfigurationDto configDto, bool isFirst, bool isLast)
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = "Patient Dashboard: " + configDto.Name,
                Name = Name,
                ShowDividerBefore = isFirst,
                ShowDividerAfter = isLast
            };
            detail.Filters[ActionMenuFilterType.HasAVisitFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Filters[ActionMenuFilterType.HasAnOwnershipFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Filters[ActionMenuFilterType.HasASelectedPatientFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Parameters.Add("ListUIConfigurationId", configDto.Id.ToString());
            return detail;
        }

        /// <summary>
        /// No-visit variant: the visit filter is Hide, the selected-patient filter is Show, and no
        /// ownership filter is set.
        /// </summary>
        private ActionMenuDetailDto CreatePatientDashboardNoVisitMenuItem(CurrentUserSettingsDto.UserSettingsFndConfigurationDto configDto, bool isFirst, bool isLast)
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = "Patient Dashboard: " + configDto.Name,
                Name = Name,
                ShowDividerBefore = isFirst,
                ShowDividerAfter = isLast
            };
            detail.Filters[ActionMenuFilterType.HasAVisitFilter] = ActionMenuFilterShowHideTypes.Hide;
            detail.Filters[ActionMenuFilterType.HasASelectedPatientFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Parameters.Add("ListUIConfigurationId", configDto.Id.ToString());
            return detail;
        }

        /// <summary>
        /// Default pair used when the user has no configurations. It points at the system default
        /// list configuration and, as the whole block, has dividers on both sides.
        /// </summary>
        private ActionMenuDetailDto CreateDefaultPatientDashboardHasVisitMenuItem()
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = "Patient Dashboard: Default",
                Name = Name,
                ShowDividerBefore = true,
                ShowDividerAfter = true
            };
            detail.Filters[ActionMenuFilterType.HasAVisitFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Filters[ActionMenuFilterType.HasAnOwnershipFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Filters[ActionMenuFilterType.HasASelectedPatientFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Parameters.Add("ListUIConfigurationId", SystemGuid.Default_ListUIConfigurationUid.ToString());
            return detail;
        }

        private ActionMenuDetailDto CreateDefaultPatientDashboardNoVisitMenuItem()
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = "Patient Dashboard: Default",
                Name = Name,
                ShowDividerBefore = true,
                ShowDividerAfter = true
            };
            detail.Filters[ActionMenuFilterType.HasAVisitFilter] = ActionMenuFilterShowHideTypes.Hide;
            detail.Filters[ActionMenuFilterType.HasASelectedPatientFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Parameters.Add("ListUIConfigurationId", SystemGuid.Default_ListUIConfigurationUid.ToString());
            return detail;
        }
        /// <summary>
        /// Overloads for map items, with the same filters as the configuration-based variants.
        /// Divider flags are left for the caller to set from the item's group position.
        /// </summary>
        private ActionMenuDetailDto CreatePatientDashboardHasVisitMenuItem(string name, Guid configUid)
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = "Patient Dashboard: " + name,
                Name = Name
            };
            detail.Filters[ActionMenuFilterType.HasAVisitFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Filters[ActionMenuFilterType.HasAnOwnershipFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Filters[ActionMenuFilterType.HasASelectedPatientFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Parameters.Add("ListUIConfigurationId", configUid.ToString());
            return detail;
        }

        private ActionMenuDetailDto CreatePatientDashboardNoVisitMenuItem(string name, Guid configUid)
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = "Patient Dashboard: " + name,
                Name = Name
            };
            detail.Filters[ActionMenuFilterType.HasAVisitFilter] = ActionMenuFilterShowHideTypes.Hide;
            detail.Filters[ActionMenuFilterType.HasASelectedPatientFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.Parameters.Add("ListUIConfigurationId", configUid.ToString());
            return detail;
        }
    }
}
