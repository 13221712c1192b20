/*
 * Rebuilds the column configuration of a find control behavior for one user and writes it back to
 * the behavior as JSON. UpdateColumnConfigs first looks for the user's saved column settings in
 * the XML from the settings repository or, failing that, in the user's stored PRM settings. When
 * those hold no usable column elements, it falls back to the columns of the active find table
 * whose Id equals the behavior Id. Both XML sources go through the same BuildColumnConfigs. Type,
 * filter, select and additional-info values are then copied from the behavior's own columns, and
 * the result replaces its ColumnsConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;

using cyviRix.Prm.BusinessObject;

using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Core.Mappers;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using cyviRix.Prm.BusinessObject.Interfaces;
using FrameworkBO.Server.Interfaces.UserSettings;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlBehaviorUpdater 
    {
        /// <summary>
        /// This object is both input and output: its Context is used for the database lookups, and
        /// its ColumnsConfig is overwritten on success.
        /// </summary>
        private ListFindControlBehavior listFindControlBehavior;
        private IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper;
        private readonly IPrmCurrentUserSettingsRepository prmUserSettingsRepository;

        public FindControlBehaviorUpdater(ListFindControlBehavior listFindControlBehavior, IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper, IPrmCurrentUserSettingsRepository prmCurrentUserSettingsRepository)
        {
            this.listFindControlBehavior = listFindControlBehavior;
            this.uiBehaviorMapper = uiBehaviorMapper;
            this.prmUserSettingsRepository = prmCurrentUserSettingsRepository;
        }

        public void UpdateColumnConfigs(Guid userId)
        {
            // Nothing is changed when the behavior or the mapper is missing, or when the user id
            // is empty.
            if (listFindControlBehavior == null || uiBehaviorMapper == null || userId == Guid.Empty) return;
            List<FindControlColumnConfigItemDto> columnConfigs = null;
            IEnumerable<XElement> columnsUserSettings = null;

            // get UI Behavior configurations
            var uiBehavior = uiBehaviorMapper.Map(listFindControlBehavior);
            var userPrmSettings = GetUserPrmSettings(userId);
            if (!string.IsNullOrEmpty(userPrmSettings))
            {
                // Saved settings hold an element named after the behavior Id, whose children are
                // column elements plus an optional sort element. If no such element exists, the
                // result is null and the defaults below are used.
                columnsUserSettings = XDocument.Parse(userPrmSettings)?
                                        .Descendants(uiBehavior.Id)?.FirstOrDefault()?
                                        .Elements();
            }

            // get default UI settings if settings does not exist in UserSetting
            if (!HasColumnConfigs(columnsUserSettings))
            {
                // If no active find table has this Id, BuildColumnConfigs gets null and returns
                // null.
                var findTable = new ListFindTableFactory(listFindControlBehavior.Context)
                                        .FindFirst("Inactive = 0 and Id = {0}", uiBehavior.Id );

                columnConfigs = BuildColumnConfigs(findTable);
            }
            else
            {
                columnConfigs = BuildColumnConfigs(columnsUserSettings);
            }

            // When neither source yields a column, the behavior's existing ColumnsConfig is left
            // as it is.
            if (columnConfigs == null || !columnConfigs.Any()) return;

            // update column configs from ui behavior
            ApplyAttributesFromFindControlBehavior(columnConfigs, uiBehavior.ColumnsConfig?.Columns?.ToList());

            // set to FindControlColumnSetting
            if (uiBehavior.ColumnsConfig == null) return;
            // The built list fully replaces the columns, so behavior columns absent from the XML
            // are dropped.
            uiBehavior.ColumnsConfig.Columns =  columnConfigs.ToArray();
            listFindControlBehavior.ColumnsConfig = JsonConvert.SerializeObject(uiBehavior.ColumnsConfig);
            return;
        }

        private string GetUserPrmSettings(Guid userId)
        {
            // The repository is used only if it exists and Init succeeds. Empty XML there also
            // counts as missing and moves on to the UserPRM lookup.
            var findPrmUserSettings = prmUserSettingsRepository != null && prmUserSettingsRepository.Init(userId) ? prmUserSettingsRepository.Xml?.InnerXml : "";
            if (!string.IsNullOrEmpty(findPrmUserSettings) ) return findPrmUserSettings;

            var currentUserPrm = new UserPRMFactory(this.listFindControlBehavior.Context)
                                        .FindFirst(new FetchSpecification<UserPRM>()
                                        {
                                            Qualifier = Qualifier.Format("PersonUid = {0}", userId),
                                            IncludeLargeProperties = new string[] { nameof(UserPRMBase.Settings) }
                                        });

            // Returns null when the user has no UserPRM record.
            return currentUserPrm?.Settings;
        }

        private List<FindControlColumnConfigItemDto> BuildColumnConfigs(ListFindTable findTable)
        {
            if (string.IsNullOrEmpty(findTable?.Columns)) return null;

            // Columns holds an XML fragment that may have several top-level elements, so it is
            // wrapped in a root before parsing. For example, two column elements and a sort
            // element become three children of root.
            var columns = "<root>" + findTable.Columns + "</root>";
            var listFindTableSettings = XDocument.Parse( columns );
            return BuildColumnConfigs(listFindTableSettings?.Root.Elements() );
        }

        private List<FindControlColumnConfigItemDto> BuildColumnConfigs(IEnumerable<XElement> columnConfigs)
        {
           
               // get savedSortConfigs
            var savedSortConfigs = GetSortConfigs(columnConfigs)?
                                   .ToList();
            // get column configs
            var findControlColumnConfigs = GetColumnConfigs(columnConfigs)?
                                           .ToList();
            // Only elements with non-empty name and visible attributes count as columns, which is
            // why the Value accesses below cannot hit a missing attribute.
            if (findControlColumnConfigs == null || findControlColumnConfigs.Count == 0) return null;

            var sortOrder = 0;
            var listFindControlColumnConfigs = new List<FindControlColumnConfigItemDto>();
            // Columns with a saved sort direction are numbered from 1 in document order, and all
            // others get 0. For columns A, B and C where only B and C have sort entries, B gets 1
            // and C gets 2. Width falls back to 0 and the caption to the column name. The type is
            // bool for inactive, int for userdefined and string otherwise, with all name checks
            // ignoring case.
            findControlColumnConfigs.ForEach(fc =>
            {
                var colName = fc.Attribute("name").Value;

                // get sort direction
                var sortDirection = GetSortDirection(savedSortConfigs, colName);

                // add column config
                listFindControlColumnConfigs.Add(
                    new FindControlColumnConfigItemDto
                    {
                        ColumnName = colName,
                        ColumnDisplayName = fc.Attribute("caption")?.Value ?? colName,
                        Visible = fc.Attribute("visible").Value.ToLower() == "true",
                        Width = fc.Attribute("width")?.Value?.ParseToInt() ?? 0,
                        Type = (colName.ToLower() == "inactive") ? "bool" :
                                (colName.ToLower() == "userdefined") ? "int" : "string",
                        SortOrder = (sortDirection == null) ? 0 : ++sortOrder,
                        SortDirection = sortDirection ?? "Ascending"
                    }
                );
            });

            // If no column had a saved direction, the column called name (in any case) becomes the
            // first sort column and keeps its Ascending default.
            if (listFindControlColumnConfigs.Any() && sortOrder == 0)
            {
                var nameColumnConfig = listFindControlColumnConfigs.FirstOrDefault(col => col.ColumnName.ToLower() == "name");
                if (nameColumnConfig != null) nameColumnConfig.SortOrder = 1;
            }

            return listFindControlColumnConfigs;
        }

        private void ApplyAttributesFromFindControlBehavior(List<FindControlColumnConfigItemDto> fcColumnConfigs, List<FindControlColumnConfigItemDto> fcbColumnConfigs)
        {
            if (fcColumnConfigs == null || fcbColumnConfigs == null || fcColumnConfigs.Count == 0 || fcbColumnConfigs.Count == 0) return;

            // Columns are matched by name ignoring case, and only columns present in both lists
            // are touched; the first behavior column with that name wins. Name, caption,
            // visibility, width and sort still come from the XML.
            fcColumnConfigs.Where(fc => fcbColumnConfigs.Any(fcb => fcb.ColumnName.ToLower() == fc.ColumnName.ToLower())).ToList()
                           .ForEach(fc =>
                           {
                               var col = fcbColumnConfigs.First( fcb => fcb.ColumnName.ToLower() == fc.ColumnName.ToLower());
                               //get attribute value
                               fc.Type = col.Type;
                               fc.CanFilter = col.CanFilter;
                               fc.CanSelect = col.CanSelect;
                               fc.AdditionalInfoDto = col.AdditionalInfoDto;
                           });
        }

        private static bool HasColumnConfigs(IEnumerable<XElement> columnConfigs)
        {
            // get columns
            var columns = GetColumnConfigs(columnConfigs);
            // True only when at least one element has non-empty name and visible attributes; a
            // sort element without those attributes does not count.
            return columns?.Any() == true;
        }
        private static IEnumerable<XElement> GetColumnConfigs(IEnumerable<XElement> columnConfigs)
        {
            if (columnConfigs == null) return null;
            var colSettings = columnConfigs.Where(colConfig =>
                                    !string.IsNullOrEmpty(colConfig.Attribute("visible")?.Value) &&
                                    !string.IsNullOrEmpty(colConfig.Attribute("name")?.Value)
                                    );
            return colSettings;
        }
        private static IEnumerable<XElement> GetSortConfigs(IEnumerable<XElement> columnConfigs)
        {
            if (columnConfigs == null) return null;

            // get sort config element (child element of root element)
            var sortConfigTags = columnConfigs.Where(colConfig => colConfig.Name.ToString().ToLower() == "sort");

            // Only the first element named sort (in any case) is read, and its children are the
            // per-column sort entries.
            var savedSortConfigs = sortConfigTags?.FirstOrDefault()?
                                                  .Elements();
            return savedSortConfigs;
        }
        private static string GetSortDirection(List<XElement> savedSortConfigs, string colName)
        {
            // Unlike the other column matches, the name comparison below is case-sensitive.
            if (savedSortConfigs == null || savedSortConfigs.Count == 0 || string.IsNullOrEmpty(colName) ) return null;

            // get col sortconfig element
            var sortConfigCol = savedSortConfigs.FirstOrDefault(sc => sc.Attribute("name")?.Value == colName);

            // get sort direction
            var sortDirection = sortConfigCol?.Attribute("ascending")?.Value.ToLower();
            // An ascending value other than true or false, or a missing one, gives null, which
            // marks the column as unsorted.
            return sortDirection == "false" ? "Descending" :
                   sortDirection == "true"  ? "Ascending"  : null;
        }

    }
}
