/*
 * Serves one configured find control: Initialize stores a ListFindControlBehavior, and the search,
 * prepopulate, selection, delete and merge operations read that shared FindControlBehavior, so
 * Initialize has to run before them. Searches deserialize the behavior's ColumnsConfig JSON, build
 * a DynamicQualifier from required parameters, additional parameters, an inactive filter and the
 * search text, fetch entities through a factory resolved from the business object name, and turn
 * each entity into a JSON row keyed by column name plus Pk. Prepopulated lists join the per-user
 * RelFindTableMFU or RelFindTableMRU tables, and Update_MFU_MRU_List maintains those rows when
 * items are picked. Deletes check permissions, load the item and ask a stored procedure whether it
 * is in use before removing it and its map entries; merges go through the delete path first and
 * then hand the work to the merge service.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.FindControl
{
    /// <summary>
    /// Base FindControlService Object.  All FindControlServices will inherit from this base object.
    /// </summary>
    public abstract class FindControlBaseService : cyviRix.FrameworkBO.Interfaces.IFindControlService
    {
        /// <summary>
        /// Caps how many MRU rows UpdateMRU creates for the selected ids before it starts reusing
        /// existing rows; CanDeleteItem also uses the same value as its stored procedure timeout.
        /// </summary>
        protected const int PREPOPULATECOUNT = 30;
        /// <summary>
        /// The collaborators below are copied from the dependencies bundle and never reassigned;
        /// only Audit guards against a null audit service, so the others must be supplied for the
        /// members that use them.
        /// </summary>
        protected readonly cyviRix.FrameworkBO.Interfaces.IAngularFindControlMapperService _findControlMapperService;
        protected readonly AppService.Core.Services.Users.ICurrentUserContext _currentUserContext;
        protected readonly AppService.Core.Services.Auditing.IWebApiAuditService _auditService;
        protected readonly Interfaces.FindControl.IFindControlSystemPermissionsService _findControlSystemPermissionsService;
        protected readonly FrameworkBO.Server.Interfaces.Merge.IMergeService _mergeService;
        protected readonly Interfaces.FindControl.IFindControlValidationService _findControlValidationService;
        protected readonly Interfaces.UserSettings.IPrmCurrentUserSettingsRepository _prmUserSettingsRepository;
        /// <summary>
        /// Written only by Initialize; every search, list, delete and merge method reads it at
        /// entry, so calling them before Initialize leaves it null and the first member access on
        /// it throws.
        /// </summary>
        public cyviRix.Prm.BusinessObject.ListFindControlBehavior FindControlBehavior { get; private set; }

        /// <summary>
        /// Creates a new instance of a FindControlService object.
        /// </summary>
        protected FindControlBaseService(FindControlBaseServiceDependencies dependencies)
        {
            // Copies each dependency as given; nothing is validated here, so a missing service
            // only shows up when a method that uses it runs.
            _findControlMapperService = dependencies.FindControlMapperService;
            _currentUserContext = dependencies.CurrentUserContext;
            _auditService = dependencies.AuditService;
            _findControlSystemPermissionsService = dependencies.FindControlSystemPermissionsService;
            _mergeService = dependencies.MergeService;
            _findControlValidationService = dependencies.FindControlValidationService;
            _prmUserSettingsRepository = dependencies.PrmUserSettingsRepository;
        }

        /// <summary>
        /// Attempts to return an instance of the object factory based on the object name passed.
        /// </summary>
        protected virtual Neo.Framework.ObjectFactory GetObjectFactory(Neo.Core.ObjectContext objectContext, string businessObjectName) => Framework.Activation.TypeResolver.CreateInstance(businessObjectName + "Factory", new object[] { objectContext }) as Neo.Framework.ObjectFactory;

        /// <summary>
        /// Sets qualifiers based on required search parameters
        /// </summary>
        protected virtual void AppendRequiredSearchParameters(Neo.Core.Qualifiers.DynamicQualifier qualifier, AppService.Core.Models.FindControl.FindControlRequiredSearchParametersDto requiredSearchParameters)
        {
            // Both the DTO and its array may be null, in which case no condition is added; by the
            // time searches call this, IsRequiredSearchParameters has already filled missing
            // values from defaults or rejected the request.
            if (requiredSearchParameters != null
                && requiredSearchParameters.RequiredSearchParameters != null)
            {
                foreach (var item in requiredSearchParameters.RequiredSearchParameters)
                {
                    // Items with an empty column name or value are skipped rather than rejected,
                    // so a blank entry never turns into a condition on an empty column.
                    if (!string.IsNullOrEmpty(item.ColumnName) &&
                        !string.IsNullOrEmpty(item.Value))
                    {
                        qualifier.AppendCondition(item.ColumnName, item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the find control's search columns to evaluate the columns that need searched for the passed in search text.
        /// </summary>
        protected virtual void AppendSearchColumns(Neo.Core.Qualifiers.DynamicQualifier qualifier, cyviRix.Prm.BusinessObject.ListFindControlBehavior find, string searchText, Neo.Core.IEntityMap entityMap)
        {
            // With no SearchColumns configured the search text adds no condition, and the result
            // is limited only by the other conditions.
            if (string.IsNullOrEmpty(find.SearchColumns)) { return; }
            // SearchColumns is a JSON array of column names such as ["Name","Code"], listing every
            // column the typed text is matched against.
            System.Collections.Generic.IList<string> cols = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.IList<string>>(find.SearchColumns);
            // With two or more columns the conditions go inside an OR group, so a match in any one
            // column is enough; for ["Name","Code"] and text "ab" with an ending wildcard this
            // gives (Name LIKE 'ab%' OR Code LIKE 'ab%').
            if (cols.Count > 1)
            {
                qualifier.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.OR);
            }
            foreach (string col in cols)
            {
                // Columns the entity map does not know are skipped silently, so the group can hold
                // fewer conditions than the configured list.
                if (entityMap.HasColumn(col))
                {
                    Type pt = entityMap.GetPropertyType(col);
                    // Date columns take no wildcard: the text must parse as a date and is compared
                    // with Equals; text such as "smith" that does not parse adds nothing for that
                    // column.
                    if (pt == typeof(System.DateTime) || pt == typeof(Neo.Core.NeoDate))
                    {
                        if (DateTime.TryParse(searchText, out DateTime t))
                        {
                            qualifier.AppendCondition(col, Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Equals, t);
                        }
                    }
                    else
                    {
                        // The wildcard flags choose the pattern; for the text "smi", both flags
                        // give %smi%, only the ending flag gives smi%, only the beginning flag
                        // gives %smi, and neither gives an exact Equals "smi".
                        if (find.BeginningWildcard && find.EndingWildcard)
                        {
                            qualifier.AppendCondition(col, Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Like, "%" + searchText + "%");
                        }
                        else if (find.EndingWildcard)
                        {
                            qualifier.AppendCondition(col, Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Like, searchText + "%");
                        }
                        else if (find.BeginningWildcard)
                        {
                            qualifier.AppendCondition(col, Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Like, "%" + searchText);
                        }
                        else
                        {
                            qualifier.AppendCondition(col, Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Equals, searchText);
                        }
                    }
                }
            }
            // Uses the same count test as the opening so every BeginGroupCondition above gets
            // exactly one EndGroupCondition.
            if (cols.Count > 1)
            {
                qualifier.EndGroupCondition();
            }
        }

        /// <summary>
        /// Forwards only when at least one additional parameter was sent, so overrides of
        /// AppendAdditionalSearchParameters can assume a non-null, non-empty list.
        /// </summary>
        protected void AppendAdditionalSearchParametersIfSpecified(cyviRix.Prm.BusinessObject.ListFindControlBehavior find, Neo.Core.Qualifiers.DynamicQualifier qualifier, AppService.Core.Models.FindControl.FindControlSearchDto searchDto, AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            if (searchDto != null
                && searchDto.AdditionalSearchParameters != null
                && searchDto.AdditionalSearchParameters.AdditionalSearchParameters != null
                && searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Count > 0)
            {
                AppendAdditionalSearchParameters(find, qualifier, searchDto.AdditionalSearchParameters, cols);
            }
        }

        /// <summary>
        /// We are doing if the statements in a separate method, so the default report attached can
        /// delegate down to the base type. EncounterLog is an example of this.
        /// </summary>
        protected virtual void AppendAdditionalSearchParameters(
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find,
            Neo.Core.Qualifiers.DynamicQualifier qualifier,
            AppService.Core.Models.FindControl.FindControlAdditionalSearchParametersDto additionalSearchParameters, AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // When the caller leaves Type unset it is derived from the find control Id: the six
            // listed Ids use MultipleGrouped and every other Id uses Normal. The choice is written
            // back into the caller's DTO, so a later pass over the same DTO keeps it.
            if (!additionalSearchParameters.Type.HasValue)
            {
                var val = find.Id;
                if (val == "ListFormattingTemplate" ||
                    val == "ListFilterV2" ||
                    val == "ProceduresFiltered" ||
                    val == "TypeOfVaccineFiltered" ||
                    val == "ViewFindVaccineFiltered" ||
                    val == "ViewHomepageConfiguration")
                {
                    additionalSearchParameters.Type = AppService.Core.Models.FindControl.FindControlAdditionalSearchParametersType.MultipleGrouped;
                }
                else
                {
                    additionalSearchParameters.Type = AppService.Core.Models.FindControl.FindControlAdditionalSearchParametersType.Normal;
                }
            }

            // MultipleGrouped ORs the values given for one column and ANDs the columns together;
            // Normal appends each item as its own condition.
            if (additionalSearchParameters.Type.Value == AppService.Core.Models.FindControl.FindControlAdditionalSearchParametersType.MultipleGrouped)
            {
                AppendMultipleValuesAdditionalSearchParameters(qualifier, additionalSearchParameters, cols);
                return;
            }

            AppendAdditionalSearchParameterItems(qualifier, additionalSearchParameters.AdditionalSearchParameters, cols);
        }

        private void AppendMultipleValuesAdditionalSearchParameters(Neo.Core.Qualifiers.DynamicQualifier qualifier,
            AppService.Core.Models.FindControl.FindControlAdditionalSearchParametersDto additionalSearchParameters, AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // Grouping by ColumnName turns Status=1, Status=2, Type=5 into (Status=1 OR Status=2)
            // AND (Type=5).
            var parameterGroups = additionalSearchParameters.AdditionalSearchParameters.GroupBy(param => param.ColumnName);

            // The outer AND group wraps all per-column groups so they act as one unit next to the
            // conditions added before and after them.
            qualifier.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.AND);

            foreach (var paramGroup in parameterGroups)
            {
                qualifier.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.OR);
                AppendAdditionalSearchParameterItems(qualifier, paramGroup, cols);
                qualifier.EndGroupCondition();
            }

            qualifier.EndGroupCondition();
        }

        /// <summary>
        /// Applies each item whose Value is non-empty and whose ColumnName exactly matches a
        /// configured column; items naming an unconfigured column are dropped, which keeps callers
        /// from filtering on arbitrary columns.
        /// </summary>
        private void AppendAdditionalSearchParameterItems(Neo.Core.Qualifiers.DynamicQualifier qualifier,
            IEnumerable<AppService.Core.Models.FindControl.FindControlSearchParameterItemDto> additionalSearchParameters, AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            foreach (AppService.Core.Models.FindControl.FindControlSearchParameterItemDto item in additionalSearchParameters)
            {
                if (!string.IsNullOrEmpty(item.Value))
                {
                    foreach (AppService.Core.Models.FindControl.FindControlColumnConfigItemDto col in cols.Columns)
                    {
                        if (col.ColumnName == item.ColumnName)
                        {
                            // Negate switches every typed comparison below from Equals to
                            // NotEquals.
                            var comp = item.Negate ? Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEquals : Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Equals;

                            // The value's type is guessed in a fixed order: Guid, then bool, then
                            // int, then the literal "null", then plain text; "42" becomes the int
                            // 42, "True" a bool, and "Smi" stays text.
                            if (Guid.TryParse(item.Value, out Guid guidVal))
                            {
                                qualifier.AppendCondition(item.ColumnName, comp, guidVal);
                            }
                            else if (bool.TryParse(item.Value, out bool boolVal))
                            {
                                qualifier.AppendCondition(item.ColumnName, comp, boolVal);
                            }
                            else if (int.TryParse(item.Value, out int intVal))
                            {
                                qualifier.AppendCondition(item.ColumnName, comp, intVal);
                            }
                            else if (item.Value == "null")
                            {
                                // The text "null" compares the column with a real null value
                                // instead of the four-letter string.
                                qualifier.AppendCondition(item.ColumnName, comp, null);
                            }
                            else if (item.Negate)
                            {
                                // Negated text is excluded by exact NotEquals, while non-negated
                                // text becomes a prefix LIKE, so "Sm" matches "Smith" and "Small".
                                qualifier.AppendCondition(item.ColumnName, Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEquals, item.Value);
                            }
                            else
                            {
                                qualifier.AppendCondition(item.ColumnName, Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Like, item.Value + "%");
                            }
                            // Stops at the first configured column with this name, so a duplicated
                            // entry in Columns does not add the condition twice.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method appends the sort orders.
        /// </summary>
        protected virtual Neo.Core.PropertyComparer[] SortOrders(AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // Only columns with SortOrder above zero are used, sorted by that number; Code with
            // SortOrder 1 and Name with SortOrder 2 and direction "desc" give Code ascending, then
            // Name descending.
            List<Neo.Core.PropertyComparer> colSort = new List<Neo.Core.PropertyComparer>();
            foreach (AppService.Core.Models.FindControl.FindControlColumnConfigItemDto col in cols.Columns.Where(e => e.SortOrder > 0).OrderBy(e => e.SortOrder))
            {
                Neo.Core.SortDirection sortDir = Neo.Core.SortDirection.AscendingCaseInsensitive;
                // Any direction text containing "desc" in any case, such as "DESC" or
                // "descending", sorts descending; empty or other text sorts ascending. Both
                // directions compare case-insensitively.
                if (!string.IsNullOrEmpty(col.SortDirection) && col.SortDirection.ToLower().Contains("desc"))
                {
                    sortDir = Neo.Core.SortDirection.DescendingCaseInsensitive;
                }
                colSort.Add(new Neo.Core.PropertyComparer(col.ColumnName, sortDir));
            }
            // Returns null rather than an empty array when no column sorts;
            // GetAllListEntityObjects and GetNonListEntityObjects test for that, while
            // CreateSearchFetchSpec assigns the value as it is.
            return colSort.Count == 0 ? null : colSort.ToArray<Neo.Core.PropertyComparer>();
        }

        /// <summary>
        /// This method converts the object list found into a search result.
        /// </summary>
        protected Newtonsoft.Json.Linq.JArray ConvertToSearchResultJArray(Neo.Core.IEntityObjectList list, AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            Newtonsoft.Json.Linq.JArray arr = new Newtonsoft.Json.Linq.JArray();
            foreach (Neo.Core.IEntityObject item in list)
            {
                // Null entries are skipped, so the array can be shorter than the list it came
                // from.
                if (item != null) { arr.Add(ConvertToSearchResultJObject(item, cols)); }
            }
            return arr;
        }

        /// <summary>
        /// This method converts an object find control object to a search result object.
        /// </summary>
        protected virtual Newtonsoft.Json.Linq.JObject ConvertToSearchResultJObject(Neo.Core.IEntityObject eo, AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // Builds one JSON object per entity, with one property per configured column, named
            // exactly as in ColumnsConfig.
            Newtonsoft.Json.Linq.JObject item = new Newtonsoft.Json.Linq.JObject();
            foreach (AppService.Core.Models.FindControl.FindControlColumnConfigItemDto col in cols.Columns)
            {
                try
                {
                    // A null value leaves the property out instead of writing JSON null; a column
                    // the entity cannot read throws, and the catch below skips that column so the
                    // rest of the row is still returned.
                    object val = eo.GetProperty(col.ColumnName);
                    if (val == null) { continue; }
                    item[col.ColumnName] = Newtonsoft.Json.Linq.JToken.FromObject(val);
                }
                catch (Exception ex) { string exmessage = ex.Message; }
            }
            // Pk is added after the columns from the entity's primary key read as a Guid, so every
            // row carries its key even when ColumnsConfig does not list it, and it replaces any
            // configured column also called Pk.
            Guid pk = eo.GetPrimaryKeyValue<Guid>();
            item["Pk"] = Newtonsoft.Json.Linq.JToken.FromObject(pk);
            return item;
        }

        /// <summary>
        /// Checks if required search parameters are defined on the find control, if so, it will check if those required search parameters were passed in.
        /// If you use dynamic search parameters(required search parameters not defined on the find control), you need to inherit from
        /// FindControlService and override this method.
        /// If your additionalsearchparameters are defined on the find control, you'll need to inherit from the FindControlService and override
        /// and check additional search parameters too.
        /// </summary>
        protected virtual bool IsRequiredSearchParameters(string requiredSearchParameters, AppService.Core.Models.FindControl.FindControlSearchDto searchDto, out bool error)
        {
            // Returns true only when the find control's JSON lists at least one required
            // parameter; error is true when the DTO is missing or a required column has neither a
            // caller value nor a configured default.
            bool isRequiredSearch = false;
            error = false;
            if (!string.IsNullOrEmpty(requiredSearchParameters)) //If a list find control has rsp set
            {
                AppService.Core.Models.FindControl.FindControlRequiredSearchParametersDto rsp = Newtonsoft.Json.JsonConvert.DeserializeObject<AppService.Core.Models.FindControl.FindControlRequiredSearchParametersDto>(requiredSearchParameters); //get retrieved rsp on the find
                // isRequiredSearch depends only on the find control's configuration, not on what
                // the caller sent, so a search with no parameters is still a required search.
                isRequiredSearch = rsp != null && rsp.RequiredSearchParameters.Length != 0; //Is rsp not equal and not empty
                // A configured required-parameter string with no DTO is an error even when its
                // list turns out to be empty.
                if (searchDto == null)
                {
                    error = true;
                }
                else if (isRequiredSearch)
                {
                    // Missing containers on the DTO are created first, so the merge below can
                    // treat absent input the same as an empty list.
                    if (searchDto.RequiredSearchParameters == null)
                    {
                        searchDto.RequiredSearchParameters = new AppService.Core.Models.FindControl.FindControlRequiredSearchParametersDto();
                    }
                    if (searchDto.RequiredSearchParameters.RequiredSearchParameters == null)
                    {
                        searchDto.RequiredSearchParameters.RequiredSearchParameters = new AppService.Core.Models.FindControl.FindControlSearchParameterItemDto[] { };
                    }
                    // The rebuilt list follows the order of the find control's configuration and
                    // holds only configured columns, so caller entries for other columns are
                    // dropped once it replaces the DTO's list.
                    List<AppService.Core.Models.FindControl.FindControlSearchParameterItemDto> newrsps = new List<AppService.Core.Models.FindControl.FindControlSearchParameterItemDto>(); //create new rsps
                    foreach (AppService.Core.Models.FindControl.FindControlSearchParameterItemDto r in rsp.RequiredSearchParameters) //For each rsp on the find control
                    {
                        bool match = false; //Do we have a match
                        AppService.Core.Models.FindControl.FindControlSearchParameterItemDto newrsp = null; //New rsp
                        foreach (AppService.Core.Models.FindControl.FindControlSearchParameterItemDto searchParam in searchDto.RequiredSearchParameters.RequiredSearchParameters) //For each rsp passed in searchDto
                        {
                            // A caller value wins; an empty caller value is replaced by the
                            // configured default, and with no default the whole check fails.
                            if (searchParam.ColumnName == r.ColumnName) //If match the new rsp is the searchparam
                            {
                                match = true;
                                newrsp = searchParam;
                                if (string.IsNullOrEmpty(searchParam.Value))
                                {
                                    if (!string.IsNullOrEmpty(r.Value))
                                    {
                                        searchParam.Value = r.Value;
                                    }
                                    else
                                    {
                                        error = true;
                                    }
                                }
                                newrsps.Add(newrsp);
                                break;
                            }
                        }
                        // Stops at the first failure; the DTO then keeps its original list,
                        // because the rebuilt one is assigned only when no error occurred.
                        if (error)
                        {
                            break;
                        }
                        // A configured column the caller did not send is added with its default
                        // value, or fails with none; configuration [{Region,"N"},{Year,""}] and
                        // caller input [{Year,"7"},{Other,"x"}] yields [{Region,"N"},{Year,"7"}].
                        if (!match) //If not match create new rps
                        {
                            if (!string.IsNullOrEmpty(r.Value))
                            {
                                newrsp = new AppService.Core.Models.FindControl.FindControlSearchParameterItemDto();
                                newrsp.ColumnName = r.ColumnName;
                                newrsp.Value = r.Value;
                                newrsps.Add(newrsp);
                            }
                            else
                            {
                                error = true;
                                break;
                            }
                        }
                    }
                    // Writing the rebuilt list back changes the caller's DTO, so
                    // AppendRequiredSearchParameters later sees the filled-in defaults and not the
                    // raw input.
                    if (!error)
                    {
                        searchDto.RequiredSearchParameters.RequiredSearchParameters = newrsps.ToArray();
                    }
                }
            }
            return isRequiredSearch;
        }

        /// <summary>
        /// Updates the MFU (most frequently used) and MRU (most recently used) list for items selected.
        /// </summary>
        protected virtual void UpdateMFU(Neo.Core.ObjectContext objectContext, cyviRix.Prm.BusinessObject.ListFindControlBehavior find, Guid userId, IEnumerable<Guid> selectedIds)
        {
            // Selections by a user with no UserPRM row are not counted at all.
            if (!UserExists(objectContext, userId)) { return; }

            // Loads, in one query, this user's existing rows for the selected ids, scoped to the
            // find table when one is set, otherwise to the find control behavior.
            Neo.Core.Qualifiers.DynamicQualifier qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            cyviRix.Prm.BusinessObject.RelFindTableMFUFactory factory = new cyviRix.Prm.BusinessObject.RelFindTableMFUFactory(objectContext);
            qualifier.AppendCondition("UserUid", userId);
            qualifier.AppendInCondition("Uid", selectedIds.ToArray<Guid>());
            if (find.FindTableUid != Guid.Empty)
            {
                qualifier.AppendCondition("FindTableUid", find.FindTableUid);
            }
            else
            {
                qualifier.AppendCondition("FindControlBehaviorUid", find.FindControlBehaviorUid);
            }
            Neo.Core.IEntityObjectList<cyviRix.Prm.BusinessObject.RelFindTableMFU> list = factory.Find(qualifier.QualifierFormat, qualifier.Parameters);
            foreach (Guid g in selectedIds)
            {
                // Empty Guids in the selection are ignored.
                if (g == Guid.Empty) {  continue;  }
                cyviRix.Prm.BusinessObject.RelFindTableMFU rel = list.FindFirst("Uid={0}", new object[] { g });
                // An existing row has its Count raised by one; an id picked for the first time
                // gets a new row starting at 1. Nothing is saved here: Update_MFU_MRU_List saves
                // after both updates.
                if (rel != null)
                {
                    rel.Count += 1;
                }
                else
                {
                    rel = factory.CreateObject();
                    rel.Uid = g;
                    // New rows store both uids, so the same row can be matched whichever of the
                    // two the find control uses.
                    rel.FindTableUid = find.FindTableUid;
                    rel.FindControlBehaviorUid = find.FindControlBehaviorUid;
                    rel.UserUid = userId;
                    rel.Count = 1;
                }
            }
        }

        protected virtual void UpdateMRU(Neo.Core.ObjectContext objectContext, cyviRix.Prm.BusinessObject.ListFindControlBehavior find, Guid userId, IEnumerable<Guid> selectedIds)
        {
            // As with MFU, selections by a user with no UserPRM row leave the MRU table untouched.
            if (!UserExists(objectContext, userId)) { return; }

            Neo.Core.Qualifiers.DynamicQualifier qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            cyviRix.Prm.BusinessObject.RelFindTableMRUFactory factory = new cyviRix.Prm.BusinessObject.RelFindTableMRUFactory(objectContext);
            Neo.Core.FetchSpecification fetchSpec = new Neo.Core.FetchSpecification(factory.EntityMap);
            qualifier.AppendCondition("UserUid", userId);
            qualifier.AppendInCondition("Uid", selectedIds.ToArray<Guid>());
            if (find.FindTableUid != Guid.Empty)
            {
                qualifier.AppendCondition("FindTableUid", find.FindTableUid);
            }
            else
            {
                qualifier.AppendCondition("FindControlBehaviorUid", find.FindControlBehaviorUid);
            }
            fetchSpec.SortOrderings = new Neo.Core.PropertyComparer[] { new Neo.Core.PropertyComparer("LastModifiedDate", Neo.Core.SortDirection.Ascending) };
            cyviRix.Prm.BusinessObject.RelFindTableMRU rel = null;
            // The list holds only rows for the selected ids, not every MRU row the user has, and
            // grows as new rows are appended below.
            Neo.Core.IEntityObjectList<cyviRix.Prm.BusinessObject.RelFindTableMRU> list = factory.Find(qualifier.QualifierFormat, qualifier.Parameters);
            // Index of the next existing row to reuse once the limit is reached; each reuse takes
            // the following row.
            int i = 0;
            foreach (Guid g in selectedIds)
            {
                if (g.Equals(Guid.Empty)) { continue; }
                rel = list.FindFirst("Uid={0}", new object[] { g });
                // An id already present only gets a new LastModifiedDate, which moves it to the
                // top of the newest-first order used by GetMRUListEntityObjects.
                if (rel != null) //exists, update LastModifiedDate
                {
                    rel.LastModifiedDate = System.DateTime.Now;
                }
                else if (list.Count < PREPOPULATECOUNT) //create new mru
                {
                    rel = factory.CreateObject();
                    rel.FindTableUid = find.FindTableUid;
                    rel.FindControlBehaviorUid = find.FindControlBehaviorUid;
                    rel.UserUid = userId;
                    rel.Uid = g;
                    list.Add(rel);
                }
                else //reuse, update to most recent
                {
                    // Reuse overwrites an existing row's Uid with the new id and refreshes its
                    // date; once every row has been reused, any further new ids are not recorded.
                    if (i < list.Count)
                    {
                        rel = list[i++];
                        rel.Uid = g;
                        rel.LastModifiedDate = System.DateTime.Now;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if user exists.
        /// </summary>
        protected bool UserExists(Neo.Core.ObjectContext objectContext, Guid userUid)
        {
            Neo.Core.Qualifiers.DynamicQualifier qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            cyviRix.Prm.BusinessObject.UserPRMFactory userFactory = new cyviRix.Prm.BusinessObject.UserPRMFactory(objectContext);
            qualifier.AppendCondition("PersonUid", userUid);
            // Any UserPRM row whose PersonUid equals the given id counts, so callers pass the
            // person key here.
            return userFactory.Find(qualifier.QualifierFormat, qualifier.Parameters).Any();
        }

        /// <summary>
        /// This method creates a fetch spec.
        /// </summary>
        protected virtual Neo.Core.FetchSpecification CreateSearchFetchSpec(cyviRix.Prm.BusinessObject.ListFindControlBehavior find, Neo.Framework.ObjectFactory factory, bool isRequiredSearch, AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols, AppService.Core.Models.FindControl.FindControlSearchDto searchDto)
        {
            Neo.Core.FetchSpecification fs = new Neo.Core.FetchSpecification(factory.EntityMap);
            // Fetching one more row than the limit lets Search tell whether more rows exist;
            // MaxRows 50 fetches up to 51.
            if (find.MaxRows > 0) { fs.FetchLimit = find.MaxRows + 1; } //need to check if additional rows
            // Only a positive MaxRowsOverride replaces the limit, with the same extra row; zero or
            // a negative value keeps the MaxRows limit. searchDto is dereferenced here, so it must
            // not be null.
            if (searchDto.MaxRowsOverride.HasValue)
            {
                if (searchDto.MaxRowsOverride.Value > 0)
                {
                    fs.FetchLimit = searchDto.MaxRowsOverride.Value + 1;
                }
            }
            // The qualifier combines required, additional, inactive and search-text conditions;
            // sorting comes from ColumnsConfig, and SortOrders may return null here.
            var dq = CreateSearchQualifier(find, isRequiredSearch, cols, searchDto, factory.EntityMap);
            fs.Qualifier = dq.Qualifer;
            fs.SortOrderings = SortOrders(cols);
            return fs;
        }

        private AppService.Core.Models.FindControl.FindControlColumnConfigItemDto GetInactiveCol(AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols, string inactiveColName)
        {
            try
            {
                // Matches names ignoring case; First throws when nothing matches, as does a column
                // with a null name, and the catch turns either case into null.
                var inactiveCol = cols.Columns.First(col => col.ColumnName.ToLower().Equals(inactiveColName.ToLower()));
                return inactiveCol;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void HideInactive(Neo.Core.Qualifiers.DynamicQualifier qualifier, AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // Default column name, used only when ColumnsConfig names no inactive column.
            string inactive_column = "Inactive"; //default Inactive column name at this level.
            AppService.Core.Models.FindControl.FindControlColumnConfigItemDto inactiveCol;
            string inactiveColName;
            // Uses InactiveColumnName when set, else "Inactive", and filters only when
            // ColumnsConfig actually lists that column, under its configured spelling; an empty
            // name plus a column "INACTIVE" gives INACTIVE = false, and with no such column
            // inactive rows are not filtered.
            if (!string.IsNullOrEmpty(cols.InactiveColumnName))
            {
                inactiveColName = cols.InactiveColumnName;
            }
            else
            {
                inactiveColName = inactive_column;
            }
            inactiveCol = GetInactiveCol(cols, inactiveColName);
            if (inactiveCol != null && !string.IsNullOrEmpty(inactiveCol.ColumnName))
            {
                inactiveColName = inactiveCol.ColumnName;
            }
            if (inactiveCol == null)
            {
                return;
            }
            qualifier.AppendCondition(inactiveColName, false);
        }

        /// <summary>
        /// This method creates a search qualifier.
        /// </summary>
        protected virtual Neo.Core.Qualifiers.DynamicQualifier CreateSearchQualifier(cyviRix.Prm.BusinessObject.ListFindControlBehavior find, bool isRequiredSearch, AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols, AppService.Core.Models.FindControl.FindControlSearchDto searchDto, Neo.Core.IEntityMap entityMap)
        {
            // Conditions are appended in a fixed order: required parameters (only for a required
            // search), additional parameters, the inactive filter unless ShowInactive is set, then
            // the search text.
            Neo.Core.Qualifiers.DynamicQualifier qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            if (isRequiredSearch)
            {
                AppendRequiredSearchParameters(qualifier, searchDto.RequiredSearchParameters);
            }
            AppendAdditionalSearchParametersIfSpecified(find, qualifier, searchDto, cols);
            if (!searchDto.ShowInactive)
            {
                HideInactive(qualifier, cols);
            }
            AppendSearchColumns(qualifier, find, searchDto.SearchText, entityMap);
            return qualifier;
        }

        /// <summary>
        /// This method creates qualifier for Most Frequently Used (MFU).
        /// </summary>
        protected virtual Neo.Core.Qualifier CreateMFUQualifier(Neo.Core.FetchSpecification fs, cyviRix.Prm.BusinessObject.ListFindControlBehavior find, Guid userId)
        {
            // Join condition for RelFindTableMFU: this user's rows that are not excluded, keyed by
            // FindTableUid when set, else by FindControlBehaviorUid, whose Uid equals the entity's
            // first primary key column.
            if (find.FindTableUid != Guid.Empty)
            {
                return Neo.Core.Qualifier.Format("RelFindTableMFU.FindTableUid={0} AND RelFindTableMFU.UserUid={1} AND RelFindTableMFU.Exclude=0 AND " + fs.EntityMap.TableName + "." + fs.EntityMap.PrimaryKeyColumns[0] + " = RelFindTableMFU.Uid", new object[] { find.FindTableUid, userId });
            }
            else
            {
                return Neo.Core.Qualifier.Format("RelFindTableMFU.FindControlBehaviorUid={0} AND RelFindTableMFU.UserUid={1} AND RelFindTableMFU.Exclude=0 AND " + fs.EntityMap.TableName + "." + fs.EntityMap.PrimaryKeyColumns[0] + " = RelFindTableMFU.Uid", new object[] { find.FindControlBehaviorUid, userId });
            }
        }

        /// <summary>
        /// This method creates a qualifier for Most Recently Used (MRU).
        /// </summary>
        protected virtual Neo.Core.Qualifier CreateMRUQualifier(Neo.Core.FetchSpecification fs, cyviRix.Prm.BusinessObject.ListFindControlBehavior find, Guid userId)
        {
            // Same join shape as the MFU qualifier, for RelFindTableMRU, keyed by FindTableUid
            // when set, else by FindControlBehaviorUid.
            if (find.FindTableUid != Guid.Empty)
            {
                return Neo.Core.Qualifier.Format("RelFindTableMRU.Exclude=0 AND RelFindTableMRU.FindTableUid={0} AND RelFindTableMRU.UserUid={1} AND " + fs.EntityMap.TableName + "." + fs.EntityMap.PrimaryKeyColumns[0] + " = RelFindTableMRU.Uid", new object[] { find.FindTableUid, userId });
            }
            else
            {
                return Neo.Core.Qualifier.Format("RelFindTableMRU.Exclude=0 AND RelFindTableMRU.FindControlBehaviorUid={0} AND RelFindTableMRU.UserUid={1} AND " + fs.EntityMap.TableName + "." + fs.EntityMap.PrimaryKeyColumns[0] + " = RelFindTableMRU.Uid", new object[] { find.FindControlBehaviorUid, userId });
            }
        }

        /// <summary>
        /// This method writes the audit record to the database.
        /// </summary>
        protected void Audit(string findControlName, string auditMessage, string auditType, Guid itemId)
        {
            // Prefixes every message with the find control name; with no audit service, nothing is
            // written and nothing is thrown.
            _auditService?.WriteAudit(string.Format("Find Control Table : {0}", findControlName) + " " + auditMessage, auditType, itemId);
        }

        /// <summary>
        /// returns true if search dto's required search parameters or additional search parameters contains inactive column. 
        /// </summary>
        protected AppService.Frameworks.Validation.CommandResult AreSearchParametersValid(AppService.Core.Models.FindControl.FindControlSearchDto searchDto)
        {
            // Inactive rows may be shown only through ShowInactive: naming Inactive, in any case,
            // in required or additional parameters fails the request before any query runs.
            if (searchDto == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<AppService.Core.Models.FindControl.FindControlResultDto>("Missing search Dto.");
            }
            if (searchDto.RequiredSearchParameters?.RequiredSearchParameters != null)
            {
                if (searchDto.RequiredSearchParameters.RequiredSearchParameters.Any(asp => string.Equals(asp.ColumnName, "Inactive", StringComparison.CurrentCultureIgnoreCase)))
                {
                    return AppService.Frameworks.Validation.CommandResult.Failure("Inactive cannot be passed in required search parameters.");
                }
            }
            if (searchDto?.AdditionalSearchParameters?.AdditionalSearchParameters != null)
            {
                if (searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Any(asp => string.Equals(asp.ColumnName, "Inactive", StringComparison.CurrentCultureIgnoreCase)))
                {
                    return AppService.Frameworks.Validation.CommandResult.Failure("Inactive cannot be passed in additional search parameters.");
                }
            }
            return AppService.Frameworks.Validation.CommandResult.Success();
        }

        public void Initialize(cyviRix.Prm.BusinessObject.ListFindControlBehavior find)
        {
            // Rejects a null behavior; calling again replaces the stored behavior, so an instance
            // can be re-pointed at another find control.
            AppService.Core.Exceptions.Throw.IfNull(find, nameof(find));
            FindControlBehavior = find;
        }

        /// <summary>
        /// The find-control interface hands out the UI behavior alone; the server's own callers get it with the
        /// dynamic flag and system permissions (<see cref="GetInitializeUIBehavior"/>).
        /// </summary>
        AppService.Frameworks.Validation.CommandResult<AppService.Core.Models.FindControl.FindControlUIBehaviorDto> cyviRix.FrameworkBO.Interfaces.IFindControlService.GetInitializeUIBehavior()
        {
            return GetInitializeUIBehavior().Convert(init => init.FindControlBehavior);
        }

        public virtual AppService.Frameworks.Validation.CommandResult<AppService.Core.Models.FindControl.FindControlInitDto> GetInitializeUIBehavior()
        {
            var find = FindControlBehavior;
            cyviRix.Prm.BusinessObject.Interfaces.ICurrentUserBase prmCurrentUserSettings = _prmUserSettingsRepository;
            // User settings reach the mapper only for a non-empty user id flagged as PRM whose
            // settings load; otherwise the mapper gets null. Short-circuit evaluation means Init
            // runs only when the first two tests pass.
            if (_currentUserContext.CurrentUser.UserId == Guid.Empty || !_currentUserContext.CurrentUser.IsPRMUser || !_prmUserSettingsRepository.Init(_currentUserContext.CurrentUser.UserId))
            {
                prmCurrentUserSettings = null;
            }

            AppService.Core.Models.FindControl.FindControlUIBehaviorDto findControlBehaviorDto = _findControlMapperService.MapToFindControlUIBehavior(find, prmCurrentUserSettings);
            // Validation rules are attached after mapping, so the mapper's own output is not used
            // for them.
            findControlBehaviorDto.ValidationConfig = GetColumnConfigWithValidationRequired(find);
            // System permissions are returned next to the behavior so a client gets both from one
            // call.
            AppService.Core.Models.FindControl.FindControlSystemPermissionsDto systemPermission = _findControlSystemPermissionsService.GetSystemPermissions(find);

            return AppService.Frameworks.Validation.CommandResult.Success(new AppService.Core.Models.FindControl.FindControlInitDto()
            {
                FindControlBehavior = findControlBehaviorDto,
                SystemPermission = systemPermission
            });
        }

        public virtual AppService.Core.Models.FindControl.FindControlValidationConfigDto GetColumnConfigWithValidationRequired(cyviRix.Prm.BusinessObject.ListFindControlBehavior find, List<string> requiredByDefault = null, List<AppService.Core.Models.FindControl.ObjectIncludedInStructure> objectsIncludedInStructure = null)
        {
            // With the defaults, no extra required columns or included objects are passed; derived
            // services supply them when their item has more parts.
            return _findControlValidationService.GetColumnConfigWithValidationRequired(find, requiredByDefault, objectsIncludedInStructure);
        }

        /// <summary>
        /// This method does a search and returns the results.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<Neo.Core.IEntityObjectList> GetSearchEntityObjects(Neo.Core.ObjectContext objectContext, Guid userId, AppService.Core.Models.FindControl.FindControlSearchDto searchDto, out AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // cols stays null on every failure return, so callers must check the result before
            // using it.
            cols = null;
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;
            //Checked if required search
            //Required search should have rsp in find table and rsp passed in
            bool invalidRsp = false;
            // The required-parameter check runs before the prepopulate branch and may fill the
            // DTO's list with defaults.
            bool isRequiredSearch = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out invalidRsp);
            if (invalidRsp)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Missing required search parameter(s).");
            }
            // Prepopulate picks a list by the find control's mode unless PrepopulateOverride is
            // set. Here MaxRowsOverride replaces MaxRows even when it is zero or negative, unlike
            // in CreateSearchFetchSpec, and a mode not listed falls through to the text search.
            if (searchDto.Prepopulate)
            {
                var maxRows = find.MaxRows;
                if (searchDto.MaxRowsOverride.HasValue)
                {
                    maxRows = searchDto.MaxRowsOverride.Value;
                }
                var prepop = find.Prepopulate;
                if (searchDto.PrepopulateOverride.HasValue)
                {
                    prepop = searchDto.PrepopulateOverride.Value;
                }
                if (prepop == cyviRix.Prm.BusinessObject.ListFindControlBehavior.Prepopulates.Mfu)
                {
                    return GetMFUListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }
                else if (prepop == cyviRix.Prm.BusinessObject.ListFindControlBehavior.Prepopulates.MfuAlphaSplit)
                {
                    return GetMFUAlphaListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }
                else if (prepop == cyviRix.Prm.BusinessObject.ListFindControlBehavior.Prepopulates.Mru)
                {
                    return GetMRUListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }
                else if (prepop == cyviRix.Prm.BusinessObject.ListFindControlBehavior.Prepopulates.SelectAll)
                {
                    return GetAllListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }
                else if (prepop == cyviRix.Prm.BusinessObject.ListFindControlBehavior.Prepopulates.None)
                {
                    return GetNonListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }
            }

            // The text search needs a business object name to resolve its factory.
            if (find.BusinessObject == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Cannot find BusienssObject for find table " + find.Name);
            }
            Neo.Framework.ObjectFactory data_factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (data_factory == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Unable to create business object factory.");
            }

            //Get columns config
            if (string.IsNullOrEmpty(find.ColumnsConfig))
            {
                // Only the text search path checks that ColumnsConfig is present before
                // deserializing it.
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Missing column config.");
            }
            cols = GetDefaultColumnsConfigDto();

            //Create fetch specification
            Neo.Core.FetchSpecification fs = CreateSearchFetchSpec(find, data_factory, isRequiredSearch, cols, searchDto);
            // The text search goes through the factory's Find, while the prepopulate lists call
            // objectContext.GetObjects with rules set to None.
            Neo.Core.IEntityObjectList list = data_factory.Find(fs);
            // CustomListAction runs before Search trims the extra row, so an override can see up
            // to limit + 1 items.
            list = CustomListAction(objectContext, list);

            return AppService.Frameworks.Validation.CommandResult.Success(list);
        }

        /// <summary>
        /// This method can be overwritten by a concrete class to preform custom actions on the search results before they are formatted to json.
        /// </summary>
        public virtual Neo.Core.IEntityObjectList CustomListAction(Neo.Core.ObjectContext objectContext, Neo.Core.IEntityObjectList list)
        {
            // Default returns the list unchanged; overrides may filter, reorder or replace it
            // before rows are built.
            return list;
        }

        /// <summary>
        /// Converts search results to a IEnumerable search result object.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<AppService.Core.Models.FindControl.FindControlResultDto> Search(Neo.Core.ObjectContext objectContext, Guid userId, AppService.Core.Models.FindControl.FindControlSearchDto searchDto)
        {
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;

            // Validation runs first, so a null DTO fails with a message instead of reaching
            // GetSearchEntityObjects.
            var validationResult = AreSearchParametersValid(searchDto);
            if (validationResult.IsFailure)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<AppService.Core.Models.FindControl.FindControlResultDto>(validationResult.GetValidationResultErrorMessages());
            }

            AppService.Frameworks.Validation.CommandResult<Neo.Core.IEntityObjectList> result;
            result = GetSearchEntityObjects(objectContext, userId, searchDto, out AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols);

            if (!result.IsSuccess)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<AppService.Core.Models.FindControl.FindControlResultDto>(result.GetValidationResultErrorMessages());
            }

            AppService.Core.Models.FindControl.FindControlResultDto resultDto = new AppService.Core.Models.FindControl.FindControlResultDto();
            // This trim follows the fetch limit used: a positive MaxRowsOverride, else MaxRows.
            int effectiveMaxRows = (searchDto.MaxRowsOverride.HasValue && searchDto.MaxRowsOverride.Value > 0) ? searchDto.MaxRowsOverride.Value : find.MaxRows;
            // With a limit of 50, 51 fetched rows set AdditionalRows and the last row is removed,
            // leaving 50; 50 rows or fewer leave it false. A limit of zero or less skips the check
            // and leaves AdditionalRows unset.
            if (effectiveMaxRows > 0)
            {
                resultDto.AdditionalRows = (result.Result.Count > effectiveMaxRows)
                    ? true
                    : false;
                if (resultDto.AdditionalRows)
                {
                    result.Result.RemoveAt(result.Result.Count - 1);
                }
            }
            // Rows are built from the configured columns; cols was set by whichever list method
            // ran.
            resultDto.Rows = ConvertToSearchResultJArray(result.Result, cols);

            return AppService.Frameworks.Validation.CommandResult.Success(resultDto);
        }

        /// <summary>
        /// Returns the FindControl MFU Alpha list as an IEntityObjectList object.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<Neo.Core.IEntityObjectList> GetMFUAlphaListEntityObjects(Neo.Core.ObjectContext objectContext, Guid userId, int maxRows, AppService.Core.Models.FindControl.FindControlSearchDto searchDto, out AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // cols stays null on every failure return below.
            cols = null;
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Cannot find BusienssObject for find table " + find.Name);
            }
            Neo.Framework.ObjectFactory data_factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (data_factory == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Unable to create business object factory.");
            }

            //Checked if required search
            //Required search should have rsp in find table and rsp passed in
            bool invalidRsp = false;
            // The required-parameter check is repeated here because GetMFUList calls this method
            // directly, without going through GetSearchEntityObjects.
            bool isrs = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out invalidRsp);
            if (invalidRsp)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Missing required search parameter(s).");
            }

            cols = GetDefaultColumnsConfigDto();
            // A successful result always carries a list, since the implementation returns one
            // without its own failure path.
            return AppService.Frameworks.Validation.CommandResult.Success(GetMFUAlphaListImpl(objectContext, data_factory, find, userId, maxRows, searchDto, isrs, cols));
        }


        /// <summary>
        /// This method creates the implementation for the MFU alpha list fetch spec.
        /// </summary>
        protected virtual Neo.Core.IEntityObjectList GetMFUAlphaListImpl(Neo.Core.ObjectContext objectContext, Neo.Framework.ObjectFactory factory, cyviRix.Prm.BusinessObject.ListFindControlBehavior find, Guid userId, int maxRows, AppService.Core.Models.FindControl.FindControlSearchDto searchDto, bool isRequiredSearch, AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // Builds a fetch limited to items the user has MFU rows for, sorted by display name
            // when possible.
            Neo.Core.FetchSpecification fs = new Neo.Core.FetchSpecification(factory.EntityMap);
            Neo.Core.Qualifier mfuQualifier;
            Neo.Core.Qualifiers.DynamicQualifier qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            Neo.Core.PropertyComparer sortOrder = null;
            List<Neo.Core.FetchSpecification.FetchSpecificationJoin> joins = new List<Neo.Core.FetchSpecification.FetchSpecificationJoin>();

            //Add inactive filter
            if (!string.IsNullOrEmpty(cols.InactiveColumnName))
            {
                // Unlike HideInactive, the configured inactive column is filtered directly, with
                // no check that it is listed among the columns and regardless of ShowInactive.
                qualifier.AppendCondition(cols.InactiveColumnName, false);
            }

            if (isRequiredSearch)
            {
                AppendRequiredSearchParameters(qualifier, searchDto.RequiredSearchParameters);
            }
            // Required and additional parameters are applied as in a text search, but no search
            // text is used.
            AppendAdditionalSearchParametersIfSpecified(find, qualifier, searchDto, cols);

            // FetchLimit is maxRows itself, without the extra row that CreateSearchFetchSpec adds.
            fs.FetchLimit = maxRows;

            //Add join
            mfuQualifier = CreateMFUQualifier(fs, find, userId);
            // Adds the RelFindTableMFU join built by CreateMFUQualifier, which ties each entity's
            // primary key to the user's MFU rows.
            joins.Add(new Neo.Core.FetchSpecification.FetchSpecificationJoin("RelFindTableMFU", mfuQualifier, false));
            //Set sort order
            if (!string.IsNullOrEmpty(cols.PrimaryDisplayName) && factory.EntityMap.HasColumn(cols.PrimaryDisplayName))
            {
                sortOrder = new Neo.Core.JoinPropertyComparer(find.BusinessObject, cols.PrimaryDisplayName, Neo.Core.SortDirection.Ascending);
            }
            else //if primary display name was not found. sort list by count.
            {
                sortOrder = new Neo.Core.JoinPropertyComparer("RelFindTableMFU", "Count", Neo.Core.SortDirection.Descending);
            }
            if (joins.Count > 0)
            {
                fs.Joins = joins.ToArray();
            }
            fs.Qualifier = qualifier.Qualifer;
            if (sortOrder != null)
            {
                fs.SortOrderings = new Neo.Core.PropertyComparer[] { sortOrder };
            }
            //ignore rules database
            Neo.Core.IEntityObjectList list = objectContext.GetObjects(fs, false, Neo.Core.GetObjectsRules.None, -1);

            
            // CustomListAction sees the MFU list too, so overrides apply to prepopulated lists as
            // well as searches.
            list = CustomListAction(objectContext, list);
            return list;
        }


        /// <summary>
        /// Returns the FindControl MFU list as an IEntityObjectList object.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<Neo.Core.IEntityObjectList> GetMFUListEntityObjects(Neo.Core.ObjectContext objectContext, Guid userId, int maxRows, AppService.Core.Models.FindControl.FindControlSearchDto searchDto, out AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // cols stays null on every failure return below.
            cols = null;
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Cannot find BusienssObject for find table " + find.Name);
            }
            Neo.Framework.ObjectFactory data_factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (data_factory == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Unable to create business object factory.");
            }

            //Checked if required search
            //Required search should have rsp in find table and rsp passed in
            bool invalidRsp = false;
            // Repeated here so the MFU list can be fetched through GetMFUList without the search
            // entry point.
            bool isrs = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out invalidRsp);
            if (invalidRsp)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Missing required search parameter(s).");
            }

            cols = GetDefaultColumnsConfigDto();
            return AppService.Frameworks.Validation.CommandResult.Success(GetMFUListImpl(objectContext, data_factory, find, userId, maxRows, searchDto, isrs, cols));
        }


        /// <summary>
        /// Returns the FindControl MFU list as a search result object.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<AppService.Core.Models.FindControl.FindControlResultDto> GetMFUList(Neo.Core.ObjectContext objectContext, Guid userId, int maxRows, AppService.Core.Models.FindControl.FindControlSearchDto searchDto)
        {
            AppService.Frameworks.Validation.CommandResult<Neo.Core.IEntityObjectList> result;
            AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols;

            // The find control's stored Prepopulate mode, not any PrepopulateOverride in the DTO,
            // picks between alpha order and count order.
            if (FindControlBehavior.Prepopulate == cyviRix.Prm.BusinessObject.ListFindControlBehavior.Prepopulates.MfuAlphaSplit)
            {
                result = GetMFUAlphaListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
            }
            else
            {
                result = GetMFUListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
            }

            if (!result.IsSuccess)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<AppService.Core.Models.FindControl.FindControlResultDto>(result.GetValidationResultErrorMessages());
            }

            AppService.Core.Models.FindControl.FindControlResultDto resultDto = new AppService.Core.Models.FindControl.FindControlResultDto();
            if (maxRows > 0)
            {
                // AdditionalRows is only reported here; no row is removed, unlike in Search.
                resultDto.AdditionalRows = (result.Result.Count > maxRows) ? true : false;
            }
            resultDto.Rows = ConvertToSearchResultJArray(result.Result, cols);

            return AppService.Frameworks.Validation.CommandResult.Success(resultDto);
        }

        /// <summary>
        /// This method creates the implementation for the MFU list fetch spec.
        /// </summary>
        protected virtual Neo.Core.IEntityObjectList GetMFUListImpl(Neo.Core.ObjectContext objectContext, Neo.Framework.ObjectFactory factory, cyviRix.Prm.BusinessObject.ListFindControlBehavior find, Guid userId, int maxRows, AppService.Core.Models.FindControl.FindControlSearchDto searchDto, bool isRequiredSearch, AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // Same build as GetMFUAlphaListImpl, except that the order is always MFU Count,
            // highest first.
            Neo.Core.FetchSpecification fs = new Neo.Core.FetchSpecification(factory.EntityMap);
            Neo.Core.Qualifier mfuQualifier;
            Neo.Core.Qualifiers.DynamicQualifier qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            Neo.Core.PropertyComparer sortOrder = null;
            List<Neo.Core.FetchSpecification.FetchSpecificationJoin> joins = new List<Neo.Core.FetchSpecification.FetchSpecificationJoin>();

            //Add inactive filter
            if (!string.IsNullOrEmpty(cols.InactiveColumnName))
            {
                qualifier.AppendCondition(cols.InactiveColumnName, false);
            }

            if (isRequiredSearch)
            {
                AppendRequiredSearchParameters(qualifier, searchDto.RequiredSearchParameters);
            }
            AppendAdditionalSearchParametersIfSpecified(find, qualifier, searchDto, cols);

            // The limit is maxRows without an extra row.
            fs.FetchLimit = maxRows;

            //Add join
            mfuQualifier = CreateMFUQualifier(fs, find, userId);
            joins.Add(new Neo.Core.FetchSpecification.FetchSpecificationJoin("RelFindTableMFU", mfuQualifier, false));
            //Set sort order
            sortOrder = new Neo.Core.JoinPropertyComparer("RelFindTableMFU", "Count", Neo.Core.SortDirection.Descending);
            if (joins.Count > 0)
            {
                fs.Joins = joins.ToArray();
            }
            fs.Qualifier = qualifier.Qualifer;
            if (sortOrder != null)
            {
                fs.SortOrderings = new Neo.Core.PropertyComparer[] { sortOrder };
            }
            //ignore rules database
            Neo.Core.IEntityObjectList list = objectContext.GetObjects(fs, false, Neo.Core.GetObjectsRules.None, -1);
            list = CustomListAction(objectContext, list);
            return list;
        }

        /// <summary>
        /// This method returns the mfu list as mapped entity objects instead of the default (Newtonsoft.Json.Linq.JArray)
        /// </summary>
        public Neo.Core.IEntityObjectList<T> GetMFUListAsEntityObjects<T>(Neo.Core.ObjectContext objectContext, Guid userId, int maxRows, AppService.Core.Models.FindControl.FindControlSearchDto searchDto) where T : Neo.Core.IGeneralObject
        {
            // Unlike the CommandResult methods, failures here throw: InvalidOperationException for
            // a missing business object or factory, ArgumentException for missing required
            // parameters.
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                throw new InvalidOperationException("Unable to create business object factory for null business object.");
            }
            Neo.Framework.ObjectFactory data_factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (data_factory == null)
            {
                throw new InvalidOperationException("Unable to create business object factory.");
            }

            //Checked if required search
            //Required search should have rsp in find table and rsp passed in
            bool invalidRsp = false;
            bool isrs = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out invalidRsp);
            if (invalidRsp) //not valid rsp
            {
                throw new System.ArgumentException("Missing required search parameter(s).");
            }

            AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols = GetDefaultColumnsConfigDto();

            Neo.Core.IEntityObjectList list = GetMFUListImpl(objectContext, data_factory, find, userId, maxRows, searchDto, isrs, cols);
            // The as cast yields null when the fetched list is not an IEntityObjectList<T>, so a T
            // that does not match the business object gives null rather than an exception.
            return list as Neo.Core.IEntityObjectList<T>;            
        }

        /// <summary>
        /// Returns the All item find control list as an IEntityObjectList object.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<Neo.Core.IEntityObjectList> GetAllListEntityObjects(Neo.Core.ObjectContext objectContext, Guid userId, int maxRows, AppService.Core.Models.FindControl.FindControlSearchDto searchDto, out AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // cols stays null on every failure return below.
            cols = null;
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;
            if (find.BusinessObject == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Cannot find BusinessObject for find table " + find.Name);
            }
            Neo.Framework.ObjectFactory data_factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (data_factory == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Unable to create business object factory.");
            }

            //Checked if required search
            //Required search should have rsp in find table and rsp passed in
            bool invalidRsp = false;
            bool isrs = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out invalidRsp);
            if (invalidRsp)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Missing required search parameter(s).");
            }

            cols = GetDefaultColumnsConfigDto();

            Neo.Core.FetchSpecification fs = new Neo.Core.FetchSpecification(data_factory.EntityMap);
            Neo.Core.Qualifiers.DynamicQualifier qualifier = new Neo.Core.Qualifiers.DynamicQualifier();

            //Add inactive filter
            if (!string.IsNullOrEmpty(cols.InactiveColumnName))
            {
                qualifier.AppendCondition(cols.InactiveColumnName, false);
            }

            // Only for ListUserDefinedData, rows are narrowed to this find control's FindTableUid;
            // an empty FindTableUid adds no filter.
            if (find.BusinessObject == "ListUserDefinedData")
            {
                if (find.FindTableUid != Guid.Empty)
                {
                    qualifier.AppendCondition("FindTableUid", find.FindTableUid);
                }
            }

            if (isrs)
            {
                AppendRequiredSearchParameters(qualifier, searchDto.RequiredSearchParameters);
            }
            // Additional parameters are applied, but there is no search text and no join, so this
            // returns rows in configured sort order up to maxRows.
            AppendAdditionalSearchParametersIfSpecified(find, qualifier, searchDto, cols);

            fs.FetchLimit = maxRows;
            fs.Qualifier = qualifier.Qualifer;
            // Sorting follows ColumnsConfig; when no column sorts, SortOrderings is left as the
            // fetch specification created it.
            Neo.Core.PropertyComparer[] sortorders = SortOrders(cols);
            if (sortorders != null)
            {
                fs.SortOrderings = sortorders;
            }
            //ignore rules database
            Neo.Core.IEntityObjectList list = objectContext.GetObjects(fs, false, Neo.Core.GetObjectsRules.None, -1);
            list = CustomListAction(objectContext, list);
            return AppService.Frameworks.Validation.CommandResult.Success(list);
        }

        /// <summary>
        /// Returns the FindControl MRU list as an IEntityObjectList object.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<Neo.Core.IEntityObjectList> GetMRUListEntityObjects(Neo.Core.ObjectContext objectContext, Guid userId, int maxRows, AppService.Core.Models.FindControl.FindControlSearchDto searchDto, out AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // cols stays null on every failure return below.
            cols = null;
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Cannot find BusinessObject for find table " + find.Name);
            }
            Neo.Framework.ObjectFactory data_factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (data_factory == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Unable to create business object factory.");
            }

            //Checked if required search
            //Required search should have rsp in find table and rsp passed in
            bool invalidRsp = false;
            bool isrs = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out invalidRsp);
            if (invalidRsp)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Missing required search parameter(s).");
            }

            cols = GetDefaultColumnsConfigDto();

            Neo.Core.FetchSpecification fs = new Neo.Core.FetchSpecification(data_factory.EntityMap);
            Neo.Core.Qualifier mruQualifier;
            Neo.Core.Qualifiers.DynamicQualifier qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            Neo.Core.PropertyComparer sortOrder = null;
            List<Neo.Core.FetchSpecification.FetchSpecificationJoin> joins = new List<Neo.Core.FetchSpecification.FetchSpecificationJoin>();

            //Add inactive filter
            if (!string.IsNullOrEmpty(cols.InactiveColumnName))
            {
                qualifier.AppendCondition(cols.InactiveColumnName, false);
            }
            if (isrs)
            {
                AppendRequiredSearchParameters(qualifier, searchDto.RequiredSearchParameters);
            }
            AppendAdditionalSearchParametersIfSpecified(find, qualifier, searchDto, cols);

            fs.FetchLimit = maxRows;

            //Add join
            mruQualifier = CreateMRUQualifier(fs, find, userId);
            // Adds the RelFindTableMRU join built by CreateMRUQualifier, which ties each entity's
            // key to the user's MRU rows.
            joins.Add(new Neo.Core.FetchSpecification.FetchSpecificationJoin("RelFindTableMRU", mruQualifier, false));

            sortOrder = new Neo.Core.JoinPropertyComparer("RelFindTableMRU", "LastModifiedDate", Neo.Core.SortDirection.Descending);
            if (joins.Count > 0)
            {
                fs.Joins = joins.ToArray();
            }
            fs.Qualifier = qualifier.Qualifer;
            Neo.Core.PropertyComparer[] sortorders = SortOrders(cols); //issue with using this and JoinPropertyComparer
            // Only the join sort is applied: LastModifiedDate descending, newest first.
            if (sortOrder != null)
            {
                fs.SortOrderings = new Neo.Core.PropertyComparer[] { sortOrder };
            }
            //ignore rules database
            Neo.Core.IEntityObjectList list = objectContext.GetObjects(fs, false, Neo.Core.GetObjectsRules.None, -1);
            list = CustomListAction(objectContext, list);
            return AppService.Frameworks.Validation.CommandResult.Success(list);
        }

        /// <summary>
        /// Returns the FindControl MRU list as a search result object.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<AppService.Core.Models.FindControl.FindControlResultDto> GetMRUList(Neo.Core.ObjectContext objectContext, Guid userId, int maxRows, AppService.Core.Models.FindControl.FindControlSearchDto searchDto)
        {
            AppService.Frameworks.Validation.CommandResult<Neo.Core.IEntityObjectList> result;

            // cols comes from the MRU method and is null only when the result failed, which is
            // checked next.
            result = GetMRUListEntityObjects(objectContext, userId, maxRows, searchDto, out AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols);

            if (!result.IsSuccess)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<AppService.Core.Models.FindControl.FindControlResultDto>(result.GetValidationResultErrorMessages());
            }

            AppService.Core.Models.FindControl.FindControlResultDto resultDto = new AppService.Core.Models.FindControl.FindControlResultDto();
            if (maxRows > 0)
            {
                // As in GetMFUList, AdditionalRows is reported without removing any row.
                resultDto.AdditionalRows = (result.Result.Count > maxRows) ? true : false;
            }
            resultDto.Rows = ConvertToSearchResultJArray(result.Result, cols);

            return AppService.Frameworks.Validation.CommandResult.Success(resultDto);
        }

        /// <summary>
        /// Updates MFU and MRU list of items selected.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<IEnumerable<Guid>> Update_MFU_MRU_List(Neo.Core.ObjectContext objectContext, Guid userId, IEnumerable<Guid> selectedIds)
        {
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;
            // ForceUpdate is set on the context before the MFU and MRU rows are changed, so the
            // single save below runs with it.
            objectContext.ExtendedProperties.Add("ForceUpdate", true);
            UpdateMFU(objectContext, find, userId, selectedIds);
            UpdateMRU(objectContext, find, userId, selectedIds);
            // Both updates only stage changes; this one save commits MFU and MRU together. The
            // returned ids are the input as given, including any empty Guids that were skipped.
            objectContext.SaveChanges(true);
            return AppService.Frameworks.Validation.CommandResult.Success(selectedIds);
        }

        /// <summary>
        /// Converts selected objects to a IEnumerable search result object.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<AppService.Core.Models.FindControl.FindControlResultDto> GetSelectedItems(Neo.Core.ObjectContext objectContext, Guid userId, IEnumerable<Guid> selectedIds)
        {
            AppService.Core.Models.FindControl.FindControlResultDto resultDto = new AppService.Core.Models.FindControl.FindControlResultDto();
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<AppService.Core.Models.FindControl.FindControlResultDto>("Cannot find BusinessObject for find table " + find.Name);
            }
            Neo.Framework.ObjectFactory data_factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (data_factory == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<AppService.Core.Models.FindControl.FindControlResultDto>("Unable to create business object factory.");
            }

            AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols = GetDefaultColumnsConfigDto();

            Neo.Core.Qualifiers.DynamicQualifier qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            Neo.Core.FetchSpecification fs = new Neo.Core.FetchSpecification(data_factory.EntityMap);
            // Selects rows whose configured PrimaryKey is among the ids, with no inactive filter,
            // limit or sort, so inactive items already picked are still returned.
            qualifier.AppendInCondition(cols.PrimaryKey, selectedIds.ToArray<Guid>());
            fs.Qualifier = qualifier.Qualifer;            
            //ignore rules database
            Neo.Core.IEntityObjectList list = objectContext.GetObjects(fs, false, Neo.Core.GetObjectsRules.None, -1);
            resultDto.Rows = ConvertToSearchResultJArray(list, cols);
            // PrimaryDisplayName lets the client label the returned rows.
            resultDto.PrimaryDisplayName = cols.PrimaryDisplayName;
            return AppService.Frameworks.Validation.CommandResult.Success(resultDto);
        }

        /// <summary>
        /// Checks if item can be deleted.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<AppService.Core.Models.FindControl.FindControlDeleteItemResultDto> CanDeleteItem(Neo.Core.ObjectContext objectContext, Guid userId, Guid itemId)
        {
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;
            string name = string.Empty;
            // Every outcome below is a successful CommandResult; the verdict is in
            // DeleteItemStatus. The checks run in order: permission, item existence, then the
            // in-use test.
            AppService.Core.Models.FindControl.FindControlDeleteItemResultDto result = new AppService.Core.Models.FindControl.FindControlDeleteItemResultDto()
            {
                ItemId = itemId,
                ResultMessage = string.Empty,
                DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.CanDelete
            };

            if (!_findControlSystemPermissionsService.IsDeleteAllowed(objectContext, find, itemId, out string message))
            {
                // Uses the permission service's message when it gives one, else a generic one
                // naming the find control.
                result.ResultMessage = (string.IsNullOrEmpty(message)) ? "Unable to delete " + find.Name + " item." : message;
                result.DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.Failed;
                return AppService.Frameworks.Validation.CommandResult.Success(result);
            }

            Neo.Core.IEntityObject entityobject = GetEntityObject(objectContext, find, itemId);
            if (entityobject == null)
            {
                result.ResultMessage = "Cannot create \"" + find.Name + "\" item to delete.  Item may have been deleted by another user.";
                result.DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.Failed;
                return AppService.Frameworks.Validation.CommandResult.Success(result);
            }

            // The name is used only in messages; entities without a Name column fall back to the
            // find control name.
            if (entityobject.EntityMap.Contains("Name"))
            {
                name = entityobject.GetProperty("Name")?.ToString();
            }

            // The key column from ColumnsConfig and the edit business object (or, failing that,
            // the business object) tell the procedure which row to look for.
            string pkcolumn = GetDefaultColumnsConfigDto().PrimaryKey;
            string tablename = (!string.IsNullOrEmpty(find.EditBusinessObject)) ? find.EditBusinessObject : find.BusinessObject;
            try
            {
                // The stored procedure's result value is ignored: any exception from the call
                // counts as in use, and a normal return counts as deletable.
                Neo.Database.DataStoreCommand command = new Neo.Database.DataStoreCommand("IsFindControlItemInUse");
                command.CommandType = System.Data.CommandType.StoredProcedure;
                // The timeout is PREPOPULATECOUNT, so 30 when read as seconds.
                command.CommandTimeout = PREPOPULATECOUNT;
                command.AddParameter("@PkeyTableName", tablename);
                command.AddParameter("@PkeyColumnName", pkcolumn);
                command.AddParameter("@PkeyUid", itemId);
                objectContext.ExecuteScalar(command);
            }
            catch
            {
                // Mergeable find controls report InUse, which lets MergeItem go on with a merge;
                // others report CannotDelete.
                if (find.AllowDelete == cyviRix.Prm.BusinessObject.ListFindControlBehavior.AllowDeletes.Mergeable)
                {
                    result.ResultMessage = (!string.IsNullOrEmpty(name))
                        ? "\"" + name + "\" is in use and can be merged."
                        : find.Name +" item is in use and can be merged.";
                    result.DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.InUse;
                }
                else
                {
                    result.ResultMessage = (!string.IsNullOrEmpty(name))
                        ? "\"" + name + "\" is in use and cannot be deleted."
                        : find.Name + " item is in use and cannot be deleted.";
                    result.DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.CannotDelete;
                }
                return AppService.Frameworks.Validation.CommandResult.Success(result);
            }

            result.ResultMessage = (!string.IsNullOrEmpty(name))
                        ? "\"" + name + "\" can be deleted."
                        : find.Name + " item can be deleted.";
            result.DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.CanDelete;
            return AppService.Frameworks.Validation.CommandResult.Success(result);
        }

        /// <summary>
        /// Deletes item.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<AppService.Core.Models.FindControl.FindControlDeleteItemResultDto> DeleteItem(Neo.Core.ObjectContext objectContext, Guid userId, Guid itemId)
        {
            //Check if item can be deleted
            AppService.Frameworks.Validation.CommandResult<AppService.Core.Models.FindControl.FindControlDeleteItemResultDto> result = CanDeleteItem(objectContext, userId, itemId);
            //Exit if failed
            if (result.Result.DeleteItemStatus != AppService.Core.Models.FindControl.FindControlDeleteItemStatus.CanDelete) { return result; }

            // Reached only when CanDeleteItem returned CanDelete; any other verdict, including
            // InUse, was returned unchanged above, which MergeItem relies on.
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;
            string name = string.Empty;
            try
            {
                // The entity is loaded again in this method rather than taken from CanDeleteItem.
                Neo.Core.IEntityObject entityobject = GetEntityObject(objectContext, find, itemId);
                if (entityobject == null)
                {
                    result.Result.ResultMessage = "Cannot create entity object to delete.";
                    result.Result.DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.Failed;
                    return result;
                }
                if (entityobject.EntityMap.Contains("Name"))
                {
                    name = entityobject.GetProperty("Name")?.ToString();
                }

                //Delete
                entityobject.Delete();

                //Clear from map
                Guid findTableUid = find.FindTableUid != Guid.Empty ? find.FindTableUid : find.FindControlBehaviorUid;
                // Map items that refer to the item on either side are deleted in the same context,
                // so the save below commits the entity delete and the map cleanup together.
                UpdateMapSourceMapItemForDelete(objectContext, findTableUid, itemId);

                objectContext.SaveChanges(true);

                // The success message is set only after SaveChanges returns, so an exception in
                // the save never reports Success.
                result.Result.ResultMessage = (!string.IsNullOrEmpty(name))
                    ? "\"" + name + "\" was deleted successfully."
                    : find.Name + " item was deleted successfully.";
                result.Result.DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.Success;

                // The audit is written only after a successful save; an audit failure does not
                // undo the reported delete.
                try
                {
                    WriteDeleteAuditEntry(name, itemId);
                }
                catch
                {
                }
            }
            catch
            {
                // Any exception while loading, deleting, cleaning up map items or saving is
                // reported as CannotDelete with an in-use message.
                result.Result.ResultMessage = (!string.IsNullOrEmpty(name))
                    ? find.Name + " \"" + name + "\" is in use and cannot be deleted."
                    : find.Name + " item is in use and cannot be deleted.";
                result.Result.DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.CannotDelete;
            }
            return result;
        }


        /// <summary>
        /// This method writes the audit entry for Deleted Item
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="itemId"></param>
        protected void WriteDeleteAuditEntry(string itemName, Guid itemId)
        {
            // Writes to _auditService directly, unlike Audit; DeleteItem wraps this call so an
            // audit failure does not change the reported delete.
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;

            // The user name falls back to the user id when empty; the time is taken in UTC and
            // written as month/day/year with a 12-hour clock.
            string username = (!string.IsNullOrEmpty(_currentUserContext.CurrentUser.Username))
                ? _currentUserContext.CurrentUser.Username
                : _currentUserContext.CurrentUser.UserId.ToString();
            string tablename = (!string.IsNullOrEmpty(find.EditBusinessObject)) ? find.EditBusinessObject : find.BusinessObject;

            _auditService.WriteAudit(
                find.Name + " deleted.  See Details.",
                "user",
                Guid.Empty,
                "\"" + itemName + "\" Deleted.\r\n" +
                string.Format("Date: {0:MM/dd/yyyy hh:mm:ss tt}", DateTime.UtcNow) + "\r\n" +
                    "User Name: " + username + "\r\n" +
                    "UserUid: " + _currentUserContext.CurrentUser.UserId.ToString() + "\r\n" +
                    "TableName: " + tablename + "\r\n" +
                    "PrimaryKeyId: " + itemId.ToString());
        }

        /// <summary>
        /// Merges two find control objects.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<AppService.Core.Models.FindControl.FindControlDeleteItemResultDto> MergeItem(Neo.Core.ObjectContext objectContext, Guid userId, Guid originalId, Guid newId)
        {
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;
            // Non-mergeable find controls return NotMergeable without loading or changing
            // anything.
            if (find.AllowDelete != cyviRix.Prm.BusinessObject.ListFindControlBehavior.AllowDeletes.Mergeable)
            {
                return AppService.Frameworks.Validation.CommandResult.Success(new AppService.Core.Models.FindControl.FindControlDeleteItemResultDto()
                {
                    ItemId = originalId,
                    ResultMessage = "\"" + find.Name + "\" items cannot be merged.",
                    DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.NotMergeable
                });
            }

            //Need to call deleteitem to ensure new find control is not in use.
            AppService.Frameworks.Validation.CommandResult<AppService.Core.Models.FindControl.FindControlDeleteItemResultDto> result = DeleteItem(objectContext, userId, originalId);

            //Result will return FindControlDeleteItemStatus.InUse, if from item is in use and able to be merged, and success if previous has been deleted.
            //In the case that the item was able to be deleted, we need to let the user know, however, we don't need to break.
            //This is an edge case, however.
            if (result.Result.DeleteItemStatus != AppService.Core.Models.FindControl.FindControlDeleteItemStatus.InUse) { return result; }

            // From here the original item is known to be in use; if it could be deleted,
            // DeleteItem already deleted it and that result was returned as is.
            string machineName = System.Environment.MachineName;
            string tablename = (!string.IsNullOrEmpty(find.EditBusinessObject)) ? find.EditBusinessObject : find.BusinessObject;
            string fromName = string.Empty;

            //get names
            Neo.Core.IEntityObject fromeo = GetEntityObject(objectContext, find, originalId);
            // fromeo is not null-checked. It was just loaded by CanDeleteItem; a null Name
            // becomes an empty name.
            if (fromeo.EntityMap.Contains("Name"))
            {
                fromName = fromeo.GetProperty("Name")?.ToString() ?? string.Empty;
            }

            string toName = string.Empty;
            //new object always uses "Name"
            Neo.Core.IEntityObject toeo = GetEntityObject(objectContext, find, newId);
            // The target item must exist, and when it has a Name column that name must be
            // non-empty; the source item may have an empty name.
            if (toeo == null)
            {
                result.Result.ResultMessage = "Cannot create new item entity.";
                result.Result.DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.Failed;
                return result;
            }
            if (toeo.EntityMap.Contains("Name"))
            {
                toName = toeo.GetProperty("Name")?.ToString();
                if (string.IsNullOrEmpty(toName))
                {
                    result.Result.ResultMessage = "Cannot get name of new item.";
                    result.Result.DeleteItemStatus = AppService.Core.Models.FindControl.FindControlDeleteItemStatus.Failed;
                    return result;
                }
            }

            //merge
            bool mergeSuccessful = _mergeService.MergeItem(tablename, originalId, fromName, newId, toName, userId, machineName, System.Guid.Empty, out string mergeResult);
            // The merge service's message becomes the result message in both outcomes.
            result.Result.DeleteItemStatus = mergeSuccessful
                ? AppService.Core.Models.FindControl.FindControlDeleteItemStatus.Success
                : AppService.Core.Models.FindControl.FindControlDeleteItemStatus.Failed;
            result.Result.ResultMessage = mergeResult;

            //point map entries of the original item to the new item
            if (mergeSuccessful)
            {
                // Only a successful merge repoints map items from the original id to newId; the
                // save below runs in either outcome.
                Guid findTableUid = find.FindTableUid != Guid.Empty ? find.FindTableUid : find.FindControlBehaviorUid;
                UpdateMapSourceMapItemForDelete(objectContext, findTableUid, originalId, newId);
            }

            //ensure save has occurred
            objectContext.SaveChanges(true);
            return result;
        }

        /// <summary>
        /// Creates a Tx PRM entity object by using table name and pk.
        /// </summary>
        protected Neo.Core.IEntityObject GetEntityObject(Neo.Core.ObjectContext oc, cyviRix.Prm.BusinessObject.ListFindControlBehavior find, Guid itemId)
        {
            // Loads by primary key from the edit business object when configured, else from the
            // business object; a factory that cannot be resolved yields null instead of an
            // exception.
            string tablename = (!string.IsNullOrEmpty(find.EditBusinessObject)) ? find.EditBusinessObject : find.BusinessObject;
            Neo.Framework.ObjectFactory factory = GetObjectFactory(oc, tablename);
            if (factory == null)
            {
                return null;
            }
            return factory.FindObject(new object[] { itemId });
        }

        /// <summary>
        /// Returns an empty FindControl list as an IEntityObjectList object.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<Neo.Core.IEntityObjectList> GetNonListEntityObjects(Neo.Core.ObjectContext objectContext, Guid userId, int maxRows, AppService.Core.Models.FindControl.FindControlSearchDto searchDto, out AppService.Core.Models.FindControl.FindControlColumnsConfigDto cols)
        {
            // cols stays null on every failure return below.
            cols = null;
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Cannot find BusinessObject for find table " + find.Name);
            }
            Neo.Framework.ObjectFactory data_factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (data_factory == null)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Unable to create business object factory.");
            }

            //Checked if required search
            //Required search should have rsp in find table and rsp passed in
            bool invalidRsp = false;
            // The required-parameter check still runs, so a find control with unmet required
            // parameters fails even though nothing is fetched.
            bool isrs = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out invalidRsp);
            if (invalidRsp)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure<Neo.Core.IEntityObjectList>("Missing required search parameter(s).");
            }

            cols = GetDefaultColumnsConfigDto();

            Neo.Core.FetchSpecification fs = new Neo.Core.FetchSpecification(data_factory.EntityMap);
            Neo.Core.Qualifiers.DynamicQualifier qualifier = new Neo.Core.Qualifiers.DynamicQualifier();

            //Add inactive filter
            if (!string.IsNullOrEmpty(cols.InactiveColumnName))
            {
                qualifier.AppendCondition(cols.InactiveColumnName, false);
            }
            if (isrs)
            {
                AppendRequiredSearchParameters(qualifier, searchDto.RequiredSearchParameters);
            }

            fs.FetchLimit = maxRows;
            fs.Qualifier = qualifier.Qualifer;
            Neo.Core.PropertyComparer[] sortorders = SortOrders(cols);
            if (sortorders != null)
            {
                fs.SortOrderings = sortorders;
            }
            //no items are fetched when nothing is prepopulated
            IEnumerable<Neo.Core.IEntityObject> noItems = null;
            // Returns an empty list of the entity's type without querying the database;
            // CustomListAction may still add items to it.
            Neo.Core.IEntityObjectList list = fs.EntityMap.CreateEntityList(noItems);
            list = CustomListAction(objectContext, list);
            return AppService.Frameworks.Validation.CommandResult.Success(list);
        }

        /// <summary>
        /// This method finds the item in the database for the FindControl system.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<Newtonsoft.Json.Linq.JObject> GetItem(Neo.Core.ObjectContext objectContext, Guid itemPk)
        {
            // Default fails with a message naming the find control; editing needs an override.
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;
            return AppService.Frameworks.Validation.CommandResult.Failure<Newtonsoft.Json.Linq.JObject>("No GetItem override created for " + find.Name);
        }

        /// <summary>
        /// This method updates the item in the database for the FindControl system.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<Newtonsoft.Json.Linq.JObject> UpdateItem(Neo.Core.ObjectContext objectContext, Guid itemPk, Newtonsoft.Json.Linq.JObject itemDto)
        {
            // Default fails; FindControlTypedBase overrides this to convert the JSON to its typed
            // DTO.
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;
            return AppService.Frameworks.Validation.CommandResult.Failure<Newtonsoft.Json.Linq.JObject>("No UpdateItem override created for " + find.Name);
        }

        /// <summary>
        /// This method creates an item in the database for the FindControl system.
        /// </summary>
        public virtual AppService.Frameworks.Validation.CommandResult<Newtonsoft.Json.Linq.JObject> CreateItem(Neo.Core.ObjectContext objectContext, Newtonsoft.Json.Linq.JObject itemDto)
        {
            // Default fails; FindControlTypedBase overrides this to convert the JSON to its typed
            // DTO.
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;
            return AppService.Frameworks.Validation.CommandResult.Failure<Newtonsoft.Json.Linq.JObject>("No CreateItem override created for " + find.Name);
        }

        /// <summary>
        /// This method checks the service that the current user can create an item.
        /// </summary>
        protected AppService.Frameworks.Validation.CommandResult CanCreateItem()
        {
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;
            // Asks the permission service for this find control's permissions on each call;
            // IsNewAllowed decides.
            if (!_findControlSystemPermissionsService.GetSystemPermissions(find).IsNewAllowed)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure("You do not have permissions to create " + find.Name + " item.");
            }
            return AppService.Frameworks.Validation.CommandResult.Success();
        }

        /// <summary>
        /// This method checks the service that the current user can modify an item.
        /// </summary>
        protected AppService.Frameworks.Validation.CommandResult CanModifyItem()
        {
            cyviRix.Prm.BusinessObject.ListFindControlBehavior find = FindControlBehavior;
            // Same as CanCreateItem, with IsModifyAllowed deciding.
            if (!_findControlSystemPermissionsService.GetSystemPermissions(find).IsModifyAllowed)
            {
                return AppService.Frameworks.Validation.CommandResult.Failure("You do not have permissions to modify " + find.Name + " item.");
            }
            return AppService.Frameworks.Validation.CommandResult.Success();
        }

        protected void UpdateMapSourceMapItemForDelete(Neo.Core.ObjectContext objectContext, Guid findTableUid, Guid originalId, Guid? newId = null)
        {
            Neo.Core.FetchSpecification<cyviRix.Prm.BusinessObject.MapItem> mapfs = new Neo.Core.FetchSpecification<cyviRix.Prm.BusinessObject.MapItem>(objectContext);
            // Matches map items whose MapSource uses this find table on the from side with
            // originalId there, or on the to side with originalId there; MapSource is included
            // through Spans because the loop reads its uids.
            mapfs.Qualifier = Neo.Core.Qualifier.Format("(MapSource.FindTableFromUid = {0} and FindTableFromItemUid = {1}) or (MapSource.FindTableToUid = {0} and FindTableToItemUid = {1})", new object[] { findTableUid, originalId });
            mapfs.Spans = new string[]{
                "MapSource"
            };
            foreach (cyviRix.Prm.BusinessObject.MapItem mapitem in objectContext.GetObjects(mapfs))
            {
                // With newId the matching side is repointed to it; without newId the map item is
                // deleted, and continue skips the to-side check for an item already deleted. When
                // both sides use the same find table, both item uids are rewritten.
                if (mapitem.MapSource.FindTableFromUid == findTableUid)
                {
                    if (newId != null)
                    {
                        mapitem.FindTableFromItemUid = newId.Value;
                    }
                    else
                    {
                        mapitem.Delete();
                        continue;
                    }
                }
                if (mapitem.MapSource.FindTableToUid == findTableUid)
                {
                    if (newId != null)
                    {
                        mapitem.FindTableToItemUid = newId.Value;
                    }
                    else
                    {
                        mapitem.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// This method returns the AppService.Core.Models.FindControl.FindControlColumnsConfigDto ColumnsConfig.
        /// </summary>        
        protected AppService.Core.Models.FindControl.FindControlColumnsConfigDto GetDefaultColumnsConfigDto()
        {
            // Deserializes on every call, so each caller gets its own object and changes made by
            // one do not reach another.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<AppService.Core.Models.FindControl.FindControlColumnsConfigDto>(FindControlBehavior.ColumnsConfig);
        }
    }
}
