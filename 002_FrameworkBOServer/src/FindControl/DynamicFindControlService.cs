/*
 * Builds an in-memory find-control behavior from an active ListFindTable row looked up by Id. Most
 * settings are copied from the table, and the rest are fixed defaults. The column layout is read
 * as XML, either from the table's own Columns fragment or from the embedded Spread.xml node named
 * after the table Id. That layout is turned into a FindControlColumnsConfigDto and stored on the
 * behavior as JSON. IsDynamicFindControlBehavior recognises such behaviors by their Added row
 * state.
 */
using AppService.Core.Models.FindControl;
using Ardalis.GuardClauses;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using cyviRix.FrameworkBO.Interfaces;
using Neo.Core;

namespace FrameworkBO.Server.FindControl
{
    public class DynamicFindControlService : IDynamicFindControlService
    {
        /// <summary>
        /// These three keys drive the lookup loop in CreateDynamicFindColumnsConfigDto, and each
        /// maps to one `index` attribute value.
        /// </summary>
        private const string PK_COLUMN = "PrimaryKey";
        private const string PDISPLAYNAME_COLUMN = "PrimaryDisplayName";
        private const string INACTIVE_COLUMN = "InactiveColumnName";

        /// <summary>
        /// Returns null when no active table matches Id. Otherwise search needs no minimum
        /// characters, always allows a trailing wildcard and searches on ExternalID and Name.
        /// </summary>
        public ListFindControlBehavior GetListFindControlBehavior(ObjectContext oc, string Id)
        {
            var ft = GetFindTable(oc, Id);

            if (ft == null)
                return null;

            ListFindControlBehavior I = (new ListFindControlBehaviorFactory(oc)).CreateObject();
            I.Id = ft.Id;
            I.MinimumSearchCharacters = 0;
            I.MaxRows = ft.MaxRows;
            I.BusinessObject = ft.BusinessObject;
            I.FindTableUid = ft.FindTableUid;

            I.Prepopulate = ft.Prepopulate;
            I.HasSecurity = ft.HasSecurity;
            I.AllowMaintenance = ft.AllowMaintenance;
            I.AllowNew = ft.AllowNew;
            I.AllowDelete = ft.AllowDelete;
            I.BeginningWildcard = ft.BeginningWildcard;
            I.EndingWildcard = true;
            I.ServiceAQN = null;

            I.Name = ft.Name;
            I.Inactive = false;
            I.UserDefined = 0;
            I.RequiredSearchParameters = null;
            // Stored as a JSON array string rather than a list.
            I.SearchColumns = "[\"ExternalID\", \"Name\"]";

            // The column layout is serialized here, so the behavior carries it as text.
            I.ColumnsConfig = CreateDynamicFindColumnsConfig(ft);
            I.AllowedTokenType = (short) FindControlServiceFactory.DefaultTokenType;

            return I;
        }

        /// <summary>
        /// A null behavior gives false. Otherwise the behavior counts as dynamic only while its row
        /// is still in the Added state, not yet accepted into the store.
        /// </summary>
        public bool IsDynamicFindControlBehavior(ListFindControlBehavior find)
        {
            return find != null && find.RowState == DataRowState.Added;
        }

        private ListFindTable GetFindTable(ObjectContext oc, string Id)
        {
            var fa = new ListFindTableFactory(oc);
            // The Id fills the {0} placeholder, and inactive tables are excluded, so a deactivated
            // table yields null to the caller.
            var view =
                fa.FindFirst("Inactive = 0 and Id = {0}", Id);
            return view;
        }

        /// <summary>
        /// The order here is the order the key, display and inactive columns are looked up in.
        /// </summary>
        List<String> ColumnNames = new List<String>() { PK_COLUMN, PDISPLAYNAME_COLUMN, INACTIVE_COLUMN };

        private string CreateDynamicFindColumnsConfig(ListFindTable ft)
        {
            string result = string.Empty;

            var dto = CreateDynamicFindColumnsConfigDto(ft);

            result = JsonConvert.SerializeObject(dto);

            return result;
        }

        private FindControlColumnsConfigDto CreateDynamicFindColumnsConfigDto(ListFindTable ft)
        {
            var result = new FindControlColumnsConfigDto();

            System.Xml.XmlDocument doc;
            System.Xml.XmlNode columns;
            System.Xml.XmlNodeList columnlist;
            string columnName = null;
            string thisNameString = null;

            doc = new XmlDocument();
            columns = null;

            // A non-empty Columns property takes priority over the embedded Spread.xml
            // definitions.
            var useFindTableColumns = !string.IsNullOrEmpty((string)ft.GetProperty("Columns"));

            XmlNode find1 = null;
            if (!useFindTableColumns)
            {
                // Spread.xml... find the lookup table in here
                using (var stream = ResourceLoader.GetEmbeddedResource(typeof(ListFindTable),
                           "cyviRix.Prm.BusinessObject.XML.Spread.xml"))
                {
                    doc.Load(stream);
                    // "//" plus the Id selects the first element anywhere in Spread.xml whose
                    // element name equals the table Id.
                    find1 = doc.DocumentElement.SelectSingleNode("//" + ft.Id);
                    columnlist = find1.ChildNodes;
                }
            }
            else
            {
                // The fragment may hold several sibling FindColumn elements, so it is wrapped in a
                // single root to parse as one document.
                doc.LoadXml("<root>" + ft.Columns + "</root>");
                columnlist = doc.DocumentElement.ChildNodes;
            }

            // Loop through and get the primary key name, the name of the column we will use to display and the inactive column name

            foreach (string thisName in ColumnNames)
            {
                // Each key becomes an XPath predicate, for example PrimaryKey gives
                // FindColumn[@index='guid'].
                switch (thisName)
                {
                    case PK_COLUMN:
                        thisNameString = "@index='guid'";
                        break;
                    case PDISPLAYNAME_COLUMN:
                        thisNameString = "@index='name'";
                        break;
                    case INACTIVE_COLUMN:
                        thisNameString = "@index='inactive'";
                        break;
                }

                if (!useFindTableColumns)
                {
                    // The search is relative to the Spread.xml node found above, so only its
                    // direct FindColumn children match.
                    columns = find1.SelectSingleNode("FindColumn[" + thisNameString + "]");
                }
                else
                {
                    columns = doc.DocumentElement.SelectSingleNode("FindColumn[" + thisNameString + "]");
                }

                // If no column carries the matching index, that DTO property keeps its default.
                if (columns != null)
                {
                    // A matched column must have a name attribute.
                    columnName = columns.Attributes["name"].Value;
                    switch (thisName)
                    {
                        case PK_COLUMN:
                            result.PrimaryKey = columnName;
                            break;
                        case PDISPLAYNAME_COLUMN:
                            result.PrimaryDisplayName = columnName;
                            break;
                        case INACTIVE_COLUMN:
                            result.InactiveColumnName = columnName;
                            break;
                    }
                }
            }

            var list = new List<FindControlColumnConfigItemDto>();
            // Every child node adds one entry, and a node without a name attribute is added as an
            // empty default item.
            foreach (XmlNode column in columnlist)
            {
                var dtoColumn = new FindControlColumnConfigItemDto();

                if (column.Attributes["name"] != null)
                {
                    dtoColumn.ColumnName = column.Attributes["name"].Value;
                    // The caption falls back to the column name.
                    dtoColumn.ColumnDisplayName = column.Attributes["caption"] != null
                        ? column.Attributes["caption"].Value
                        : column.Attributes["name"].Value;
                    // A missing visible attribute means visible. Only the exact text "true"
                    // counts, so "True" gives false.
                    dtoColumn.Visible = column.Attributes["visible"] != null
                        ? column.Attributes["visible"].Value == "true"
                        : true;

                    // System columns can be shown but not selected.
                    dtoColumn.CanSelect = column.Attributes["name"].Value != "UserDefined" &&
                                          column.Attributes["name"].Value != "Inactive" &&
                                          column.Attributes["name"].Value != "DisplayOrder";

                    // Implicit behaviors
                    if (column.Attributes["width"] != null)
                    {
                        dtoColumn.Type = "string";
                        dtoColumn.Width = int.Parse(column.Attributes["width"].Value);
                        dtoColumn.CanFilter = true;
                    }

                    // Known system columns override the type set above, so an Inactive column with
                    // a width ends up typed "bool".
                    switch (column.Attributes["name"].Value)
                    {
                        case "DisplayOrder":
                            // Only DisplayOrder reads a sortorder attribute.
                            if (column.Attributes["sortorder"] != null)
                            {
                                dtoColumn.SortOrder = int.Parse(column.Attributes["sortorder"].Value);
                            }

                            dtoColumn.Type = "int";
                            break;
                        case "Inactive":
                            dtoColumn.Type = "bool";
                            dtoColumn.CanFilter = true;
                            break;
                        case "UserDefined":
                            dtoColumn.Type = "int";
                            dtoColumn.CanFilter = true;
                            break;
                    }
                }

                list.Add(dtoColumn);
            }

            // Columns keep the order they appear in the XML.
            result.Columns = list.ToArray();


            return result;
        }
    }
}
