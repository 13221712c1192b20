/*
 * Turns a stored find-control behavior into the UI DTO, then lays one user's saved column
 * preferences over the default column list. MapToFindControlUIBehavior maps through the injected
 * mapper and replaces ColumnsConfig with the merged copy. It then asks the import/export service
 * whether the generic output format applies to the DTO's Id. The merge reads a JSON setting stored
 * per user and per find-control Id. When there is no user, no setting, or unparseable JSON, the
 * cloned defaults are returned in their original order and visibility.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Newtonsoft.Json;

#endregion Using Directives

namespace cyviRix.FrameworkBO.Util.AngularFindControl;

public class AngularFindControlMapperService : IAngularFindControlMapperService
{
    private readonly IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> _uiBehaviorMapper;
    private readonly IFindControlImportExportService _importExportService;

    public AngularFindControlMapperService(
        IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper,
        IFindControlImportExportService importExportService)
    {
        _uiBehaviorMapper = uiBehaviorMapper;
        _importExportService = importExportService;
    }

    public FindControlUIBehaviorDto MapToFindControlUIBehavior(ListFindControlBehavior findControlBehavior,
        ICurrentUserBase currentUser)
    {
        FindControlUIBehaviorDto dto = _uiBehaviorMapper.Map(findControlBehavior);
        // Whatever ColumnsConfig the mapper produced is replaced here; the merge dereferences
        // dto.DefaultColumnsConfig, so the mapper must have filled it.
        dto.ColumnsConfig = GetColumnsConfigDtoOverrides(dto, currentUser);
        dto.UseGenericOutputFormat = _importExportService.ShouldUseGenericExportFormat(dto.Id);
        return dto;
    }

    private FindControlColumnsConfigDto GetColumnsConfigDtoOverrides(FindControlUIBehaviorDto dto,
        ICurrentUserBase currentUser)
    {
        // Defaults are cloned so that the Visible changes and reordering below go to the objects
        // Clone returns rather than to the items of DefaultColumnsConfig.
        List<FindControlColumnConfigItemDto> columns =
            new(dto.DefaultColumnsConfig.Columns.Select(x => x.Clone()).ToArray());
        FindControlColumnsConfigDto mergedColumnsConfig = new FindControlColumnsConfigDto
        {
            InactiveColumnName = dto.DefaultColumnsConfig.InactiveColumnName,
            PrimaryDisplayName = dto.DefaultColumnsConfig.PrimaryDisplayName,
            PrimaryKey = dto.DefaultColumnsConfig.PrimaryKey,
            Columns = columns.ToArray()
        };
        //check if we have an existing FindControlUserBehaviorDto
        if (currentUser == null)
        {
            return mergedColumnsConfig;
        }

        // The setting is keyed by setting type and the find-control Id; null comes back when the
        // user has nothing stored.
        string existing = currentUser.GetSetting<string>(SettingType.FindControlUserBehavior, dto.Id, null);
        if (existing == null)
        {
            return mergedColumnsConfig;
        }

        FindControlUserBehaviorDto existingBehavior = null;
        // Any parse failure is swallowed; existingBehavior stays null and the check below returns
        // the defaults.
        try
        {
            existingBehavior =
                JsonConvert.DeserializeObject<FindControlUserBehaviorDto>(existing,
                    DefaultJsonSerializerSettings.Create());
        }
        catch
        {
        }

        if (existingBehavior?.ColumnsConfig?.Columns == null)
        {
            return mergedColumnsConfig;
        }

        // Maps each column name to its position in the user's saved list. A saved name repeated
        // later is ignored and takes no position, so saved [B, A, B] gives B=0, A=1.
        Dictionary<string, UserColumnConfig> userConfigByColumnName = new Dictionary<string, UserColumnConfig>();
        int sortOrder = 0;
        foreach (FindControlUserColumnConfigItemDto column in existingBehavior.ColumnsConfig.Columns)
        {
            if (!userConfigByColumnName.ContainsKey(column.ColumnName))
            {
                userConfigByColumnName.Add(column.ColumnName,
                    new UserColumnConfig
                    {
                        Column = column,
                        SortOrder = sortOrder
                    });
                sortOrder++;
            }
        }

        //add what wasn't in the user config Dictionary
        foreach (FindControlColumnConfigItemDto findControlColumnConfigItemDto in columns)
        {
            // A saved default column takes its visibility from the user's Hidden flag, where null
            // or false means visible. Unsaved defaults are numbered after all saved ones, in
            // default order. Example: defaults [A, B, C], saved [C, A] give C=0, A=1, B=2, sorted
            // to [C, A, B].
            if (userConfigByColumnName.TryGetValue(findControlColumnConfigItemDto.ColumnName, out UserColumnConfig userColumnConfig))
            {
                findControlColumnConfigItemDto.Visible = userColumnConfig.Column.Hidden != true;
            }
            else
            {
                // A default column name not in the user config that appears twice among the
                // defaults would make Add throw ArgumentException.
                userConfigByColumnName.Add(findControlColumnConfigItemDto.ColumnName,
                    new UserColumnConfig
                    {
                        Column = null,
                        SortOrder = sortOrder
                    });
                sortOrder++;
            }
        }

        // Every column name is in the dictionary by now, so the indexer cannot miss. Positions are
        // small non-negative counts, so the subtraction cannot overflow.
        columns.Sort((x, y) =>
        {
            int sort_x = userConfigByColumnName[x.ColumnName].SortOrder;
            int sort_y = userConfigByColumnName[y.ColumnName].SortOrder;
            return sort_x - sort_y;
        });

        mergedColumnsConfig.Columns = columns.ToArray();
        return mergedColumnsConfig;
    }

    /// <summary>
    /// Column is null for default columns the user never saved; SortOrder is the merged position
    /// used by the sort.
    /// </summary>
    private class UserColumnConfig
    {
        public FindControlUserColumnConfigItemDto Column { get; set; }
        public int SortOrder { get; set; }
    }
}
