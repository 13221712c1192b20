/*
 * Builds an in-memory find control behavior from an active ListFindTable row, for find controls
 * that have no stored behavior. GetListFindControlBehavior looks up the table by Id and copies its
 * settings onto a new behavior object, filling in fixed defaults. It then serializes a column
 * configuration read either from the table's own Columns XML or from an embedded XML resource.
 * IsDynamicFindControlBehavior tells such a built behavior apart by its Added row state.
 */
using AppService.Core.Models.FindControl;
using Neo.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;

namespace cyviRix.FrameworkBO.FindControl
{
    public class DynamicFindControlService : IDynamicFindControlService
    {
        #region Constants

        private const string PK_COLUMN = "PrimaryKey";
        private const string PDISPLAYNAME_COLUMN = "PrimaryDisplayName";
        private const string INACTIVE_COLUMN = "InactiveColumnName";

        #endregion

        #region Members

        /// <summary>
        /// The list order is the order in which the key, display-name and inactive columns are
        /// looked up. Each name must match a case in both switches of
        /// CreateDynamicFindColumnsConfigDto, or it sets nothing.
        /// </summary>
        List<string> ColumnNames = new List<string>() { PK_COLUMN, PDISPLAYNAME_COLUMN, INACTIVE_COLUMN };

        #endregion
     
        /// <summary>
        /// Gets the Find Control Behavior depending on the value of Id
        /// </summary>
        /// <param name="oc">Neo Object Context</param>
        /// <param name="Id">Id corresponding to the Behavior required for. 
        /// All behavior ids start with 'DynFind', e.g. DynFindWithCode, DynFindWithCodeNameOnly</param>
        /// <returns></returns>
        public ListFindControlBehavior GetListFindControlBehavior(ObjectContext oc, string Id)
        {
            //Query the relevant query tables for the find control behavior and columns
            var find = GetFindTable(oc, Id);
            // Null means no active table has this Id, and callers get null instead of a behavior.
            if (find == null)
            {
                return null;
            }

            //Create the find control behavior
            var behaviorFactory = new ListFindControlBehaviorFactory(oc);
            var behavior = behaviorFactory.CreateObject();
            behavior.Id = find.Id;
            // The remaining settings are fixed rather than read from the table: no minimum search
            // length, an ending wildcard, no service type, active, not user defined, and no
            // required parameters.
            behavior.MinimumSearchCharacters = 0;
            behavior.MaxRows = find.MaxRows;
            behavior.BusinessObject = find.BusinessObject;
            behavior.FindTableUid = find.FindTableUid;
            behavior.Prepopulate = find.Prepopulate;
            behavior.HasSecurity = find.HasSecurity;
            behavior.AllowMaintenance = find.AllowMaintenance;
            behavior.AllowNew = find.AllowNew;
            behavior.AllowDelete = find.AllowDelete;
            behavior.BeginningWildcard = find.BeginningWildcard;
            behavior.EndingWildcard = true;
            behavior.ServiceAQN = null;
            behavior.Name = find.Name;
            behavior.Inactive = false;
            behavior.UserDefined = (short)0;
            behavior.RequiredSearchParameters = null;
            // The search columns are a JSON array string, so text is matched against ExternalID
            // and Name for every dynamic find.
            behavior.SearchColumns = "[\"ExternalID\", \"Name\"]";
            behavior.ColumnsConfig = CreateDynamicFindColumnsConfig(find);
            behavior.AllowedTokenType = (short)FindControlServiceFactory.DefaultTokenType;
            return behavior;
        }

        public bool IsDynamicFindControlBehavior(ListFindControlBehavior find)
        {
            // Only the row state decides this. A null behavior, or one whose row is in any state
            // other than Added, is not treated as dynamic.
            return (find != null && find.RowState == DataRowState.Added);
        }

        #region Helpers

        private ListFindTable GetFindTable(ObjectContext oc, string Id)
        {
            var ft = new ListFindTableFactory(oc);
            // Inactive tables are excluded. If several rows match, FindFirst returns a single one.
            var find = ft.FindFirst("Inactive = 0 and Id = {0}", Id);
            return find;
        }
        /// <summary>
        /// Builds the columns configuration for a dynamic find control
        /// </summary>
        private string CreateDynamicFindColumnsConfig(ListFindTable ft)
        {
            var columnsConfig = string.Empty;

            var cols = CreateDynamicFindColumnsConfigDto(ft);
            // The behavior stores the configuration as a JSON string, not as the DTO.
            columnsConfig = JsonConvert.SerializeObject(cols);
            return columnsConfig;
        }

        private FindControlColumnsConfigDto CreateDynamicFindColumnsConfigDto(ListFindTable ft)
        {
            var cols = new FindControlColumnsConfigDto();
            string attName = null;
            string xpath = null;
            XmlDocument doc = new XmlDocument();
            XmlNode node = null;

            string columnsString = (string)ft.GetProperty("Columns");
            // This is true when the table has its own column XML. Only when the Columns value is
            // null or empty does the code fall back to the embedded resource.
            var useDefaultColumns = !string.IsNullOrEmpty(columnsString);

            XmlNode rootNode2 = null;
            XmlNodeList nodeList = null;

            if (!useDefaultColumns)
            {                
                // Without a table column definition, the columns come from the element named after
                // the table Id in the embedded XML; a missing element yields no columns.
                using (Stream embeddedStream = ResourceLoader.GetEmbeddedResource(typeof(cyviRix.Prm.BusinessObject.ListFindTable), "cyviRix.Prm.BusinessObject.XML.Spread.xml"))
                {
                    doc.Load(embeddedStream);
                    // The "//" path finds an element named after the table Id at any depth. The
                    // created fallback element has no children, so the node loop adds nothing.
                    rootNode2 = doc.DocumentElement.SelectSingleNode("//" + ft.Id) ?? doc.CreateElement(ft.Id);
                    nodeList = rootNode2.ChildNodes;
                }
            }
            else
            {
                // The Columns value is a fragment of sibling FindColumn elements. Wrapping it in a
                // root element lets it load as a single document.
                doc.LoadXml("<root>" + ft.Columns + "</root>");
                nodeList = doc.DocumentElement.ChildNodes;
            }
            //Find special column names
            foreach (string col in ColumnNames)
            {
                //set the column value
                switch (col)
                {
                    case PK_COLUMN:
                        {
                            // Each special column is found by its index attribute, e.g. the key
                            // column is the FindColumn matched by "FindColumn[@index='guid']".
                            xpath = "@index='guid'";
                            break;
                        }
                    case PDISPLAYNAME_COLUMN:
                        {
                            xpath = "@index='name'";
                            break;
                        }
                    case INACTIVE_COLUMN:
                        {
                            xpath = "@index='inactive'";
                            break;
                        }
                }
                // Only direct FindColumn children of the chosen parent are searched. If several
                // carry the same index, the first one wins.
                if (!useDefaultColumns)
                {
                    node = rootNode2.SelectSingleNode("FindColumn[" + xpath + "]");
                }
                else
                {
                    node = doc.DocumentElement.SelectSingleNode("FindColumn[" + xpath + "]");
                }

                if (node != null)
                {
                    // A matched column must carry a name attribute, and that name becomes the
                    // configured key, display or inactive column. A missing match leaves that
                    // property unset.
                    attName = node.Attributes["name"].Value;
                    switch (col)
                    {
                        case PK_COLUMN:
                            {
                                cols.PrimaryKey = attName;
                                break;
                            }
                        case PDISPLAYNAME_COLUMN:
                            {
                                cols.PrimaryDisplayName = attName;
                                break;
                            }

                        case INACTIVE_COLUMN:
                            {
                                cols.InactiveColumnName = attName;
                                break;
                            }
                    }
                }
            }

            //Add any columns that have been specified to the column configuration               
            List<FindControlColumnConfigItemDto> configs = new List<FindControlColumnConfigItemDto>();
            foreach (XmlNode n in nodeList)
            {
                FindControlColumnConfigItemDto t = new FindControlColumnConfigItemDto();

                //Setting Notes field as non - visiible to the grid
                if (!(n.Attributes?["name"]?.Value == "Notes"))
                {
                    // A node without a name attribute, including one with no attributes at all,
                    // still adds an empty item at the Add call below.
                    if (n.Attributes?["name"] != null)
                    {
                        t.ColumnName = n.Attributes["name"].Value;
                        t.ColumnDisplayName = n.Attributes["caption"] != null ? n.Attributes["caption"].Value : n.Attributes["name"].Value;
                        // When present, only the exact text "true" makes a column visible, so
                        // "True" or "1" hides it. A missing attribute means visible.
                        t.Visible = n.Attributes["visible"] != null ? n.Attributes["visible"].Value == "true" : true;
                        // The UserDefined, Inactive and DisplayOrder columns cannot be selected.
                        t.CanSelect = (n.Attributes["name"].Value != "UserDefined" && n.Attributes["name"].Value != "Inactive" && n.Attributes["name"].Value != "DisplayOrder");

                        if (n.Attributes["width"] != null)
                        {
                            t.Type = "string";
                            // int.Parse throws on a width that is not a whole number. Only columns
                            // with a width become string-typed and filterable, unless the switch
                            // below sets a type.
                            t.Width = int.Parse(n.Attributes["width"].Value);
                            t.CanFilter = true;
                        }
                        switch (n.Attributes["name"].Value)
                        {
                            case "DisplayOrder":
                                {
                                    if (n.Attributes["sortorder"] != null)
                                    {
                                        // A sort order is read only for DisplayOrder, e.g.
                                        // sortorder="1" gives SortOrder 1, and DisplayOrder is
                                        // always typed int.
                                        t.SortOrder = int.Parse(n.Attributes["sortorder"].Value);
                                    }
                                    t.Type = "int";
                                    break;
                                }
                            case "Inactive":
                                {
                                    t.Type = "bool";
                                    t.CanFilter = true;
                                    break;
                                }
                            case "UserDefined":
                                {
                                    t.Type = "int";
                                    t.CanFilter = true;
                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }
                    }
                    configs.Add(t);
                }
            }
            cols.Columns = configs.ToArray();
            return cols;
        }
        #endregion
    }
}
