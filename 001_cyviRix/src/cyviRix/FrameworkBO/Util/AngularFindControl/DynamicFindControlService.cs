/*
 * Builds an in-memory ListFindControlBehavior from a ListFindTable row when no stored behavior
 * exists for an Id. Some table settings are copied, others are fixed to constants, and a column
 * configuration is serialized to JSON into ColumnsConfig. Column definitions come from the table's
 * Columns property, read as an XML fragment. When that is empty, they come from the embedded
 * Spread.xml resource, under the element named after the table Id. IsDynamicFindControlBehavior
 * recognizes such objects by the Added row state they carry from CreateObject.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using AppService.Core.Models.FindControl;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;

#endregion Using Directives

namespace cyviRix.FrameworkBO.Util.AngularFindControl;

public class DynamicFindControlService : IDynamicFindControlService
{
    private const string PK_COLUMN = "PrimaryKey";
    private const string PDISPLAYNAME_COLUMN = "PrimaryDisplayName";
    private const string INACTIVE_COLUMN = "InactiveColumnName";

    /// <summary>
    /// Each entry is one key column to look up; the switch below maps it to the FindColumn index
    /// value guid, name or inactive.
    /// </summary>
    private readonly List<string> ColumnNames = new List<string>
    {
        PK_COLUMN,
        PDISPLAYNAME_COLUMN,
        INACTIVE_COLUMN
    };

    public ListFindControlBehavior GetListFindControlBehavior(ObjectContext oc, string Id)
    {
        ListFindTable findTable = GetFindTable(oc, Id);
        if (findTable == null)
        {
            return null;
        }

        // Created through the factory on the same context oc; the resulting object is returned
        // without being saved here.
        ListFindControlBehavior findControlBehavior = new ListFindControlBehaviorFactory(oc).CreateObject();
        findControlBehavior.Id = findTable.Id;
        // Unlike the copied fields, these values are fixed: no minimum search length, a trailing
        // wildcard, active, and not user defined.
        findControlBehavior.MinimumSearchCharacters = 0;
        findControlBehavior.MaxRows = findTable.MaxRows;
        findControlBehavior.BusinessObject = findTable.BusinessObject;
        findControlBehavior.EditBusinessObject = findTable.EditBusinessObject;
        findControlBehavior.BusinessObjectRequired = findTable.BusinessObjectRequired;
        findControlBehavior.FindTableUid = findTable.FindTableUid;
        findControlBehavior.Prepopulate = findTable.Prepopulate;
        findControlBehavior.HasSecurity = findTable.HasSecurity;
        findControlBehavior.AllowMaintenance = findTable.AllowMaintenance;
        findControlBehavior.AllowNew = findTable.AllowNew;
        findControlBehavior.AllowDelete = findTable.AllowDelete;
        findControlBehavior.AllowExport = findTable.AllowExport;
        findControlBehavior.AllowImport = findTable.AllowImport;
        findControlBehavior.BeginningWildcard = findTable.BeginningWildcard;
        findControlBehavior.EndingWildcard = true;
        findControlBehavior.ServiceAQN = null;
        findControlBehavior.Name = findTable.Name;
        findControlBehavior.Inactive = false;
        findControlBehavior.UserDefined = 0;
        findControlBehavior.RequiredSearchParameters = null;
        // A JSON array literal: search always targets ExternalID and Name, whatever columns the
        // table defines.
        findControlBehavior.SearchColumns = @"[""ExternalID"", ""Name""]";
        findControlBehavior.ColumnsConfig = CreateDynamicFindColumnsConfig(findTable);
        findControlBehavior.AllowedTokenType =
            (short)AngularFindControlService.DefaultListFindControlBehaviorTokenType;

        return findControlBehavior;
    }

    public bool IsDynamicFindControlBehavior(ListFindControlBehavior find)
    {
        // Behaviors loaded from storage are not in the Added state, so only objects still in the
        // state left by CreateObject count as dynamic; null gives false.
        return find != null && find.RowState == DataRowState.Added;
    }

    private ListFindTable GetFindTable(ObjectContext oc, string Id)
    {
        ListFindTableFactory listFindTableFactory = new ListFindTableFactory(oc);

        // Uses the same not-inactive filter as the stored behavior lookup.
        ListFindTable findTable = listFindTableFactory.FindFirst("Inactive = 0 and Id = {0}", Id);

        return findTable;
    }

    private string CreateDynamicFindColumnsConfig(ListFindTable ft)
    {
        string configData = string.Empty;

        FindControlColumnsConfigDto columnsConfigDto = CreateDynamicFindColumnsConfigDto(ft);

        // Serialized with Newtonsoft's default settings; the resulting string is what the mapper
        // later exposes as the default column configuration.
        configData = JsonConvert.SerializeObject(columnsConfigDto);

        return configData;
    }

    private FindControlColumnsConfigDto CreateDynamicFindColumnsConfigDto(ListFindTable ft)
    {
        FindControlColumnsConfigDto columnsConfigDto = new FindControlColumnsConfigDto();

        string colName = null;
        string columnIdentifier = null;
        XmlDocument findTableDoc = new XmlDocument();
        XmlNode columnNode = null;
        // A null or empty Columns value switches both the key-column lookup and the column list to
        // the embedded resource.
        string columns = (string)ft.GetProperty("Columns");
        bool hasColumnsProp = !string.IsNullOrEmpty(columns);

        XmlNode tableNode = null;
        XmlNodeList tableColumns = null;

        if (!hasColumnsProp)
        {
            using (System.IO.Stream stm =
                   ResourceLoader.GetEmbeddedResource(typeof(ListFindTable), "cyviRix.Prm.BusinessObject.XML.Spread.xml"))
            {
                findTableDoc.Load(stm);
                // The XPath matches the first element anywhere in the resource whose name equals
                // the table Id. When none matches, tableNode is null and reading ChildNodes
                // throws.
                tableNode = findTableDoc.DocumentElement.SelectSingleNode("//" + ft.Id);

                tableColumns = tableNode.ChildNodes;
            }
        }
        else
        {
            // Wrapped in a root element because Columns holds sibling FindColumn elements, and
            // XmlDocument needs a single root.
            findTableDoc.LoadXml("<root>" + ft.Columns + "</root>");

            tableColumns = findTableDoc.DocumentElement.ChildNodes;
        }


        // Example: a child <FindColumn index="guid" name="RowUid"/> sets PrimaryKey to "RowUid". A
        // key with no matching child leaves its property null.
        foreach (string columnName in ColumnNames)
        {
            switch (columnName)
            {
                case PK_COLUMN:
                    columnIdentifier = "@index='guid'";
                    break;
                case PDISPLAYNAME_COLUMN:
                    columnIdentifier = "@index='name'";
                    break;
                case INACTIVE_COLUMN:
                    columnIdentifier = "@index='inactive'";
                    break;
            }

            if (!hasColumnsProp)
            {
                // Only direct FindColumn children are searched, and the first one with the
                // matching index attribute wins.
                columnNode = tableNode.SelectSingleNode("FindColumn[" + columnIdentifier + "]");
            }
            else
            {
                columnNode = findTableDoc.DocumentElement.SelectSingleNode("FindColumn[" + columnIdentifier + "]");
            }

            if (columnNode != null)
            {
                colName = columnNode.Attributes["name"].Value;

                switch (columnName)
                {
                    case PK_COLUMN:
                        columnsConfigDto.PrimaryKey = colName;
                        break;
                    case PDISPLAYNAME_COLUMN:
                        columnsConfigDto.PrimaryDisplayName = colName;
                        break;
                    case INACTIVE_COLUMN:
                        columnsConfigDto.InactiveColumnName = colName;
                        break;
                }
            }
        }

        List<FindControlColumnConfigItemDto> colConfigsList = new List<FindControlColumnConfigItemDto>();

        // Every child node produces one item. A node without a name attribute is still added, with
        // all its settings left at their defaults.
        foreach (XmlNode colNode in tableColumns)
        {
            FindControlColumnConfigItemDto colItem = new FindControlColumnConfigItemDto();

            string dispName = null;

            if (colNode.Attributes["index"] != null && colNode.Attributes["index"].Value == "name")
            {
                dispName = colNode.Attributes["caption"] != null
                    ? colNode.Attributes["caption"].Value
                    : colNode.Attributes["name"].Value;
            }

            if (colNode.Attributes["name"] != null)
            {
                colItem.ColumnName = colNode.Attributes["name"].Value;
                // The caption attribute is preferred for the display name; the name is used when
                // caption is absent.
                colItem.ColumnDisplayName = colNode.Attributes["caption"] != null
                    ? colNode.Attributes["caption"].Value
                    : colNode.Attributes["name"].Value;
                // Only the exact text "true" counts as visible when the attribute is present, so
                // visible="True" hides the column. A missing attribute means visible.
                colItem.Visible = colNode.Attributes["visible"] != null
                    ? colNode.Attributes["visible"].Value == "true"
                    : true;

                // UserDefined, Inactive and DisplayOrder columns cannot be selected; all other
                // named columns can.
                colItem.CanSelect = colNode.Attributes["name"].Value != "UserDefined" &&
                                    colNode.Attributes["name"].Value != "Inactive" &&
                                    colNode.Attributes["name"].Value != "DisplayOrder";

                // A width makes the column a filterable string. Its value must be an integer,
                // because int.Parse throws FormatException otherwise.
                if (colNode.Attributes["width"] != null)
                {
                    colItem.Type = "string";
                    colItem.Width = int.Parse(colNode.Attributes["width"].Value);
                    colItem.CanFilter = true;
                }

                // This runs after the width block, so these three names override its string type.
                // For example, Inactive with width="50" ends as type bool, width 50, filterable.
                // DisplayOrder becomes filterable only when it has a width.
                switch (colNode.Attributes["name"].Value)
                {
                    case "DisplayOrder":
                        if (colNode.Attributes["sortorder"] != null)
                        {
                            colItem.SortOrder = int.Parse(colNode.Attributes["sortorder"].Value);
                        }
                        colItem.Type = "int";
                        break;
                    case "Inactive":
                        colItem.Type = "bool";
                        colItem.CanFilter = true;
                        break;
                    case "UserDefined":
                        colItem.Type = "int";
                        colItem.CanFilter = true;
                        break;
                }
            }

            colConfigsList.Add(colItem);
        }

        columnsConfigDto.Columns = colConfigsList.ToArray();

        return columnsConfigDto;
    }
}
