/*
 * Runs find-control lookups and turns their results into JSON rows, all driven by the one
 * ListFindControlBehavior given at construction, whose ColumnsConfig, SearchColumns and
 * RequiredSearchParameters strings are JSON that is deserialized again on each call. A search
 * request enters GetSearchEntityObjects, which first validates and fills the required search
 * parameters and then either hands off to a prepopulate list (MFU, MFU_Alpha, MRU or All) or
 * builds a fetch spec from required, additional and search-column conditions plus configured sort
 * orders. Search wraps that result as JSON rows and sets a flag for more rows. Update_MFU_MRU_List
 * stages the user's selections as MFU and MRU relation objects and then saves them, which is what
 * later feeds the MFU and MRU prepopulate joins. GetSelectedItems reloads chosen rows by primary
 * key, and CustomListAction lets subclasses post-process the search and prepopulate lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Neo.Framework;
using Neo.Core;
using Neo.Core.Qualifiers;
using Framework.Activation;
using AppService.Frameworks.Core.Mappers;
using AppService.Core.Exceptions;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FindControl
{
    /// <summary>
    /// Abstract base for find-control services, so each concrete service supplies only its
    /// constructor arguments and any overrides of the virtual steps below.
    /// </summary>
    public abstract class FindControlBaseService : IFindControlService
    {
        /// <summary>
        /// Caps how many MRU rows UpdateMRU will create before it starts reusing existing ones, and
        /// is also passed as the second argument to SaveChanges in Update_MFU_MRU_List.
        /// </summary>
        protected const int PREPOPULATECOUNT = 30;
        /// <summary>
        /// Used only by GetInitializeUIBehavior; the constructor does not null-check it, so a null
        /// mapper surfaces as a NullReferenceException on that call alone.
        /// </summary>
        protected readonly IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> _uiBehaviorMapper;
        /// <summary>
        /// Configuration that every public method reads; its string fields carry JSON (column
        /// config, search columns, required parameters) that is parsed again on each call.
        /// </summary>
        protected readonly ListFindControlBehavior FindControlBehavior;

        /// <summary>
        /// The behavior is checked with Throw.IfNull because every method reads it, while the
        /// mapper is stored without a check.
        /// </summary>
        protected FindControlBaseService(ListFindControlBehavior findControlBehavior, IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper)
        {
            Throw.IfNull(findControlBehavior, nameof(findControlBehavior));

            FindControlBehavior = findControlBehavior;
            _uiBehaviorMapper = uiBehaviorMapper;
        }

        /// <summary>
        /// Resolves the factory by appending "Factory" to the business object name, e.g.
        /// "ListUserDefinedData" becomes "ListUserDefinedDataFactory", and passes the object
        /// context as the only constructor argument; the "as" cast yields null when the created
        /// object is not an ObjectFactory, and every caller turns that null into a failure or an
        /// exception.
        /// </summary>
        protected virtual ObjectFactory GetObjectFactory(ObjectContext objectContext, string businessObjectName)
        {
            ObjectFactory objectFactory = TypeResolver.CreateInstance(businessObjectName + "Factory", new object[] { objectContext }) as ObjectFactory;
            return objectFactory;
        }

        /// <summary>
        /// A null DTO or a null inner array adds nothing; an entry with an empty column name or an
        /// empty value is skipped, so the filter can be silently dropped rather than reported,
        /// which IsRequiredSearchParameters prevents by rejecting empty values beforehand.
        /// </summary>
        protected virtual void AppendRequiredSearchParameters(DynamicQualifier qualifier, FindControlRequiredSearchParametersDto requiredSearchParameters)
        {
            if (requiredSearchParameters != null && requiredSearchParameters.RequiredSearchParameters != null)
            {
                foreach (var requiredSearchParam in requiredSearchParameters.RequiredSearchParameters)
                {
                    if (!string.IsNullOrEmpty(requiredSearchParam.ColumnName) && !string.IsNullOrEmpty(requiredSearchParam.Value))
                    {
                        qualifier.AppendCondition(requiredSearchParam.ColumnName, requiredSearchParam.Value);
                    }
                }
            }
        }

        /// <summary>
        /// With no configured search columns the search text is ignored entirely. The text is
        /// inserted into the patterns as given, so an empty text with both wildcards gives the
        /// pattern "%%".
        /// </summary>
        protected virtual void AppendSearchColumns(DynamicQualifier qualifier, ListFindControlBehavior find, string searchText)
        {
            if (string.IsNullOrEmpty(find.SearchColumns))
            {
                return;
            }

            // SearchColumns holds a JSON array of column names, e.g. ["Name","Code"].
            var searchColumnList = JsonConvert.DeserializeObject<IList<string>>(find.SearchColumns);
            bool openedParen = false;
            // With two or more columns the conditions are wrapped in an OR group, so a match in
            // any column qualifies and the group combines with the earlier required and additional
            // conditions as one unit; a single column needs no group.
            if (searchColumnList.Count > 1)
            {
                openedParen = true;
                qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.OR);
            }

            foreach (string searchField in searchColumnList)
            {
                // The wildcard flags pick the pattern; for text "ab": both flags give "%ab%",
                // ending only gives "ab%", beginning only gives "%ab", and neither gives an EQUAL
                // test on "ab".
                if (find.BeginningWildcard && find.EndingWildcard)
                {
                    qualifier.AppendCondition(searchField, DynamicQualifier.ComparisonType.LIKE, "%" + searchText + "%");
                }
                else if (find.EndingWildcard)
                {
                    qualifier.AppendCondition(searchField, DynamicQualifier.ComparisonType.LIKE, searchText + "%");
                }
                else if (find.BeginningWildcard)
                {
                    qualifier.AppendCondition(searchField, DynamicQualifier.ComparisonType.LIKE, "%" + searchText);
                }
                else
                {
                    qualifier.AppendCondition(searchField, DynamicQualifier.ComparisonType.EQUAL, searchText);
                }
            }

            // Closes the group only when one was opened, keeping the Begin and End calls paired.
            if (openedParen)
            {
                qualifier.EndGroupCondition();
            }
        }

        /// <summary>
        /// Applies only parameters whose ColumnName matches a configured column and whose value is
        /// non-empty; the value's type is chosen by trying Guid, then bool, then int, then falling
        /// back to text, e.g. "42" compares as the int 42, "true" as a bool, and "Sm" as LIKE
        /// "Sm%".
        /// </summary>
        protected virtual void AppendAdditioalSearchParameters(DynamicQualifier qualifier, IList<FindControlSearchParameterItemDto> additionalSearchParameters, FindControlColumnsConfigDto cols)
        {
            foreach (var addParam in additionalSearchParameters)
            {
                if (!string.IsNullOrEmpty(addParam.Value))
                {
                    foreach (FindControlColumnConfigItemDto colItem in cols.Columns)
                    {
                        if (colItem.ColumnName == addParam.ColumnName)
                        {
                            bool found = false;

                            // Negate selects EQUAL or NOT_EQUAL for the typed comparisons; the
                            // text fallback below picks its own comparison.
                            var compareType = (addParam.Negate == false) ? DynamicQualifier.ComparisonType.EQUAL : DynamicQualifier.ComparisonType.NOT_EQUAL;

                            // Guid is tried first so a GUID string is compared as a Guid rather
                            // than as text; bool.TryParse accepts "True" or "false" in any case,
                            // and int.TryParse turns "007" into 7, while a number outside the int
                            // range falls through to the text branch.
                            if (Guid.TryParse(addParam.Value, out Guid addParamGuid))
                            {
                                qualifier.AppendCondition(addParam.ColumnName, compareType, addParamGuid);

                                found = true;
                            }

                            if (!found)
                            {
                                if (bool.TryParse(addParam.Value, out bool addParamBool))
                                {
                                    qualifier.AppendCondition(addParam.ColumnName, compareType, addParamBool);

                                    found = true;
                                }
                            }

                            if (!found)
                            {
                                if (int.TryParse(addParam.Value, out int addParamInt))
                                {
                                    qualifier.AppendCondition(addParam.ColumnName, compareType, addParamInt);

                                    found = true;
                                }
                            }

                            // Leaves the column loop once a typed condition is added, so a column
                            // listed twice in the config still yields a single condition.
                            if (found)
                            {
                                break;
                            }

                            // No guid, no bool, no integer
                            if (addParam.Negate == true)
                            {
                                // A negated text value is an exact NOT_EQUAL test, not a negated
                                // prefix match.
                                qualifier.AppendCondition(addParam.ColumnName, DynamicQualifier.ComparisonType.NOT_EQUAL, addParam.Value);
                            }
                            else
                            {
                                // A non-negated text value becomes a prefix match, e.g. "Sm"
                                // matches "Smith".
                                qualifier.AppendCondition(addParam.ColumnName, DynamicQualifier.ComparisonType.LIKE, addParam.Value + "%");
                            }

                            // Stops after the first matching column, as in the typed branch.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only columns with SortOrder above zero take part, ordered by that number; e.g. B (order
        /// 1) and A (order 2, "Desc") give [B ascending, A descending]. LINQ's stable OrderBy keeps
        /// config order for equal numbers.
        /// </summary>
        protected virtual PropertyComparer[] SortOrders(FindControlColumnsConfigDto cols)
        {
            var sortOrderings = new List<PropertyComparer>();

            foreach (var colDefn in cols.Columns.Where(e => e.SortOrder > 0).OrderBy(e => e.SortOrder))
            {
                var sortDirection = SortDirection.ASCENDING_CASE_INSENSITIVE;
                // Any direction text containing "desc" in any case, such as "DESC" or
                // "descending", sorts descending; anything else, including empty, sorts ascending,
                // and both directions are case-insensitive.
                if (!string.IsNullOrEmpty(colDefn.SortDirection) && colDefn.SortDirection.ToLower().Contains("desc"))
                {
                    sortDirection = SortDirection.DESCENDING_CASE_INSENSITIVE;
                }

                sortOrderings.Add(new PropertyComparer(colDefn.ColumnName, sortDirection));
            }

            // Returns null rather than an empty array when no column sorts, so the fetch spec is
            // given no sort orderings.
            if (sortOrderings.Count > 0)
            {
                return sortOrderings.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Builds one JObject per non-null entity, keyed by the configured column names, in the
        /// list's order; a column whose value is null is omitted rather than written as JSON null.
        /// </summary>
        protected virtual JArray ConvertToJObject(IEntityObjectList list, FindControlColumnsConfigDto cols)
        {
            var jObjectlist = new JArray();

            foreach (IEntityObject entityObject in list)
            {
                if (entityObject != null)
                {
                    var jObject = new JObject();

                    foreach (FindControlColumnConfigItemDto colValue in cols.Columns)
                    {
                        // An exception while reading or serializing one column drops just that
                        // column, so the rest of the row is still returned.
                        try
                        {
                            var propValue = entityObject.GetProperty(colValue.ColumnName);
                            if (propValue == null)
                            {
                                continue;
                            }

                            jObject[colValue.ColumnName] = JToken.FromObject(propValue);
                        }
                        catch (Exception ex)
                        {
                            string sTest = ex.Message;
                            // just don't show it.
                        }
                    }

                    // "Pk" is written after the configured columns, so a configured column named
                    // "Pk" is replaced by the primary key.
                    Guid entityId = entityObject.GetPrimaryKeyValue<Guid>();
                    jObject["Pk"] = JToken.FromObject(entityId);

                    jObjectlist.Add(jObject);
                }
            }

            return jObjectlist;
        }

        /// <summary>
        /// Returns whether the config names at least one required parameter, and as a side effect
        /// rewrites searchDto's required list to exactly the configured names in configured order.
        /// E.g. config [Region="West", Status=""] with sent [Status="Open", Other="x"] yields
        /// [Region="West", Status="Open"] and no error; without a sent Status value the error flag
        /// is set.
        /// </summary>
        protected virtual bool IsRequiredSearchParameters(string requiredSearchParameters, FindControlSearchDto searchDto, out bool error)
        {
            bool isRequiredSearch = false;
            error = false;

            if (!string.IsNullOrEmpty(requiredSearchParameters))
            {
                FindControlRequiredSearchParametersDto requiredSearchParms = JsonConvert.DeserializeObject<FindControlRequiredSearchParametersDto>(requiredSearchParameters);

                // A config string that deserializes to null counts as no required search.
                isRequiredSearch = requiredSearchParms != null && requiredSearchParms.RequiredSearchParameters.Length > 0;

                // A null request is an error once any config string is present, even when it lists
                // no parameters; with an empty config string a null request passes.
                if (searchDto == null)
                {
                    error = true;
                }
                else if (isRequiredSearch == true)
                {
                    // Missing containers are created so the matching loop can run; an empty sent
                    // array means every required value must come from its configured default.
                    if (searchDto.RequiredSearchParameters == null)
                    {
                        searchDto.RequiredSearchParameters = new FindControlRequiredSearchParametersDto();
                    }

                    if (searchDto.RequiredSearchParameters.RequiredSearchParameters == null)
                    {
                        searchDto.RequiredSearchParameters.RequiredSearchParameters = new FindControlSearchParameterItemDto[0];
                    }

                    List<FindControlSearchParameterItemDto> currentRequiredSearchParms = new List<FindControlSearchParameterItemDto>();

                    foreach (var requiredParm in requiredSearchParms.RequiredSearchParameters)
                    {
                        bool found = false;

                        // Names match with exact, case-sensitive string equality, and only the
                        // first sent entry with a name counts.
                        foreach (var sentParm in searchDto.RequiredSearchParameters.RequiredSearchParameters)
                        {
                            if (sentParm.ColumnName == requiredParm.ColumnName)
                            {
                                found = true;
                                // A blank sent value takes the configured default by writing into
                                // the caller's object, so the request DTO is changed in place.
                                if (string.IsNullOrEmpty(sentParm.Value))
                                {
                                    if (!string.IsNullOrEmpty(requiredParm.Value))
                                    {
                                        sentParm.Value = requiredParm.Value;
                                    }
                                    else
                                    {
                                        error = true;
                                    }
                                }

                                // The kept entry is the sent object itself, so a sent value wins
                                // over the configured default.
                                currentRequiredSearchParms.Add(sentParm);

                                break;
                            }
                        }

                        // Stops at the first required parameter that has neither a sent value nor
                        // a default.
                        if (error == true)
                        {
                            break;
                        }

                        if (!found)
                        {
                            if (!string.IsNullOrEmpty(requiredParm.Value))
                            {
                                FindControlSearchParameterItemDto p = new FindControlSearchParameterItemDto();
                                p.ColumnName = requiredParm.ColumnName;
                                p.Value = requiredParm.Value;
                                currentRequiredSearchParms.Add(p);
                            }
                            else
                            {
                                error = true;
                                break;
                            }
                        }
                    }

                    // On error the sent list is left unreplaced, though defaults already filled
                    // into sent entries stay.
                    if (error == false)
                    {
                        searchDto.RequiredSearchParameters.RequiredSearchParameters = currentRequiredSearchParms.ToArray();
                    }
                }
            }

            return isRequiredSearch;
        }

        /// <summary>
        /// Does nothing unless UserExists finds the user. Otherwise it loads this user's MFU rows
        /// for the selected ids within this find table, or within this behavior when no table id is
        /// set, adds one to Count for each existing row and creates new rows at Count 1. Nothing is
        /// saved here; Update_MFU_MRU_List saves afterwards.
        /// </summary>
        protected virtual void UpdateMFU(ObjectContext objectContext, ListFindControlBehavior find, Guid userId, IEnumerable<Guid> selectedIds)
        {
            if (!UserExists(objectContext, userId))
            {
                return;
            }

            // Does a RelFindTableMFU exist with this Id and a UserId?
            // Is there an RFTMFUFactory exists with this find table and userid and object id = foundId
            // if so, then update occurence count, else create a new one
            DynamicQualifier mfuCheckQual = new DynamicQualifier();
            RelFindTableMFUFactory rftMFUFactory = new RelFindTableMFUFactory(objectContext);

            mfuCheckQual.AppendCondition("UserUid", userId);
            // selectedIds is enumerated here and again in the loop, so it must give the same ids
            // both times.
            mfuCheckQual.AppendInCondition("Uid", selectedIds.ToArray());

            if (find.FindTableUid != Guid.Empty)
            {
                mfuCheckQual.AppendCondition("FindTableUid", find.FindTableUid);
            }
            else
            {
                mfuCheckQual.AppendCondition("FindControlBehaviorUid", find.FindControlBehaviorUid);
            }

            var rftMFUList = rftMFUFactory.Find(mfuCheckQual.QualifierFormat, mfuCheckQual.Parameters);

            // An id listed twice that already has a row is incremented once per occurrence,
            // because FindFirst returns the same object.
            foreach (var foundId in selectedIds)
            {
                if (foundId == Guid.Empty)
                {
                    continue;
                }

                RelFindTableMFU mfuObj = rftMFUList.FindFirst("Uid={0}", foundId);

                if (mfuObj is not null)
                {
                    mfuObj.Count = mfuObj.Count + 1;
                }
                else
                {
                    // New rows record both FindTableUid and FindControlBehaviorUid, whichever one
                    // scoped the lookup.
                    mfuObj = rftMFUFactory.CreateObject();
                    mfuObj.Uid = foundId;
                    mfuObj.FindTableUid = find.FindTableUid;
                    mfuObj.FindControlBehaviorUid = find.FindControlBehaviorUid;
                    mfuObj.UserUid = userId;
                    mfuObj.Count = 1;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the user exists. A selected id that already has a row only gets a
        /// fresh LastModifiedDate; otherwise a new row is created and added to the list while it
        /// holds fewer than PREPOPULATECOUNT rows, and past that cap existing list rows are reused
        /// from the start, taking the new Uid and date.
        /// </summary>
        protected virtual void UpdateMRU(ObjectContext objectContext, ListFindControlBehavior find, Guid userId, IEnumerable<Guid> selectedIds)
        {
            if (!UserExists(objectContext, userId))
            {
                return;
            }

            // Does a RelFindTableMRU exist with this Id and a UserId?
            // Is there an RFTMRUFactory exists with this find table and userid and object id = foundId
            // if so, then update occurence count, else create a new one
            DynamicQualifier mruQual = new DynamicQualifier();
            RelFindTableMRUFactory rftMRUFactory = new RelFindTableMRUFactory(objectContext);
            FetchSpecification fetchSpec = new FetchSpecification(rftMRUFactory.EntityMap);

            mruQual.AppendCondition("UserUid", userId);
            mruQual.AppendInCondition("Uid", selectedIds.ToArray());

            if (find.FindTableUid != Guid.Empty)
            {
                mruQual.AppendCondition("FindTableUid", find.FindTableUid);
            }
            else
            {
                mruQual.AppendCondition("FindControlBehaviorUid", find.FindControlBehaviorUid);
            }

            fetchSpec.SortOrderings = new PropertyComparer[1];
            fetchSpec.SortOrderings[0] = new PropertyComparer("LastModifiedDate", SortDirection.ASCENDING);

            RelFindTableMRU mruObject = null;

            // The loaded list holds only rows whose Uid is among the selected ids, plus rows this
            // loop adds, so the cap test counts those.
            var rftMRUList = rftMRUFactory.Find(mruQual.QualifierFormat, mruQual.Parameters);

            int idx = 0;
            foreach (var foundId in selectedIds)
            {
                if (foundId.Equals(Guid.Empty))
                {
                    continue;
                }

                mruObject = rftMRUList.FindFirst("Uid={0}", foundId);

                if (mruObject is not null)
                {
                    // Just move it to the top.  Update the date.  Don't update the occurence
                    mruObject.LastModifiedDate = DateTime.Now;
                }
                else if (rftMRUList.Count < PREPOPULATECOUNT)
                {
                    mruObject = rftMRUFactory.CreateObject();
                    mruObject.FindTableUid = find.FindTableUid;
                    mruObject.FindControlBehaviorUid = find.FindControlBehaviorUid;
                    mruObject.UserUid = userId;
                    mruObject.Uid = foundId;
                    rftMRUList.Add(mruObject);
                }
                else if (idx < rftMRUList.Count)
                {
                    mruObject = rftMRUList[idx++];
                    mruObject.Uid = foundId;
                    mruObject.LastModifiedDate = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// The user id is matched against UserPRM.PersonUid, and any match counts as existing.
        /// </summary>
        protected bool UserExists(ObjectContext objectContext, Guid userUid)
        {
            DynamicQualifier userQual = new DynamicQualifier();
            UserPRMFactory userFactory = new UserPRMFactory(objectContext);

            userQual.AppendCondition("PersonUid", userUid);

            IEntityObjectList<UserPRM> userList = userFactory.Find(userQual.QualifierFormat, userQual.Parameters);

            bool exists = userList.Any();

            return exists;
        }

        /// <summary>
        /// Fetches one row more than the limit so Search can tell more rows exist: MaxRows 50 gives
        /// FetchLimit 51. A positive MaxRowsOverride replaces it; zero or negative overrides are
        /// ignored, and with MaxRows of 0 or less and no usable override the FetchLimit is left as
        /// the fetch spec sets it.
        /// </summary>
        protected virtual FetchSpecification CreateSearchFetchSpec(ListFindControlBehavior find, ObjectFactory factory, bool isRequiredSearch, FindControlColumnsConfigDto cols, FindControlSearchDto searchDto)
        {
            FetchSpecification fs = new FetchSpecification(factory.EntityMap);
            if (find.MaxRows > 0)
            {
                fs.FetchLimit = find.MaxRows + 1;
            }

            if (searchDto.MaxRowsOverride.HasValue)
            {
                if (searchDto.MaxRowsOverride.Value > 0)
                {
                    fs.FetchLimit = searchDto.MaxRowsOverride.Value + 1;
                }
            }

            // Form the query; if search text present, use the columns in that field to form a query
            DynamicQualifier searchQual = CreateSearchQualifier(find, isRequiredSearch, cols, searchDto);

            fs.Qualifier = searchQual.Qualifer;
            // SortOrders may return null, which leaves the fetch unsorted.
            fs.SortOrderings = SortOrders(cols);

            return fs;
        }

        /// <summary>
        /// Adds conditions in a fixed order: required parameters, then additional parameters, then
        /// the search-column group. Unlike the prepopulate paths, no inactive-column filter is
        /// added here.
        /// </summary>
        protected virtual DynamicQualifier CreateSearchQualifier(ListFindControlBehavior find, bool isRequiredSearch, FindControlColumnsConfigDto cols, FindControlSearchDto searchDto)
        {
            DynamicQualifier qualifier = new DynamicQualifier();

            if (isRequiredSearch)
            {
                AppendRequiredSearchParameters(qualifier, searchDto.RequiredSearchParameters);
            }

            if (searchDto.AdditionalSearchParameters != null &&
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters != null &&
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Count > 0)
            {
                AppendAdditioalSearchParameters(qualifier, searchDto.AdditionalSearchParameters.AdditionalSearchParameters, cols);
            }

            AppendSearchColumns(qualifier, find, searchDto.SearchText);

            return qualifier;
        }

        /// <summary>
        /// The doubled braces leave literal {0} and {1} placeholders for Qualifier.Format to bind
        /// to the scope id and user id, while the table and key names are interpolated directly,
        /// e.g. "... AND Customer.CustomerUid = RelFindTableMFU.Uid". Only the first primary-key
        /// column is joined, and rows with a non-zero Exclude are filtered out.
        /// </summary>
        protected virtual Qualifier CreateMFUQualifier(FetchSpecification fs, ListFindControlBehavior find, Guid userId)
        {
            if (find.FindTableUid != Guid.Empty)
            {
                return Qualifier.Format($"RelFindTableMFU.FindTableUid={{0}} AND RelFindTableMFU.UserUid={{1}} AND RelFindTableMFU.Exclude=0 AND {fs.EntityMap.TableName}.{fs.EntityMap.PrimaryKeyColumns[0]} = RelFindTableMFU.Uid", find.FindTableUid, userId);
            }
            else
            {
                return Qualifier.Format($"RelFindTableMFU.FindControlBehaviorUid={{0}} AND RelFindTableMFU.UserUid={{1}} AND RelFindTableMFU.Exclude=0 AND {fs.EntityMap.TableName}.{fs.EntityMap.PrimaryKeyColumns[0]} = RelFindTableMFU.Uid", find.FindControlBehaviorUid, userId);
            }
        }

        /// <summary>
        /// Same join shape as the MFU qualifier but against RelFindTableMRU, scoped by find table
        /// when set and otherwise by behavior.
        /// </summary>
        protected virtual Qualifier CreateMRUQualifier(FetchSpecification fs, ListFindControlBehavior find, Guid userId)
        {
            if (find.FindTableUid != Guid.Empty)
            {
                return Qualifier.Format($"RelFindTableMRU.Exclude=0 AND RelFindTableMRU.FindTableUid={{0}} AND RelFindTableMRU.UserUid={{1}} AND {fs.EntityMap.TableName}.{fs.EntityMap.PrimaryKeyColumns[0]} = RelFindTableMRU.Uid", find.FindTableUid, userId);
            }
            else
            {
                return Qualifier.Format($"RelFindTableMRU.Exclude=0 AND RelFindTableMRU.FindControlBehaviorUid={{0}} AND RelFindTableMRU.UserUid={{1}} AND {fs.EntityMap.TableName}.{fs.EntityMap.PrimaryKeyColumns[0]} = RelFindTableMRU.Uid", find.FindControlBehaviorUid, userId);
            }
        }

        /// <summary>
        /// Maps the configured behavior to its UI DTO; no database access is involved.
        /// </summary>
        public virtual CommandResult<FindControlUIBehaviorDto> GetInitializeUIBehavior()
        {
            ListFindControlBehavior find = this.FindControlBehavior;

            return CommandResult.Success(_uiBehaviorMapper.Map(find));
        }

        /// <summary>
        /// Required parameters are validated before either path runs. Prepopulate runs only when
        /// the request asks for it and the configured or overriding mode is one of the four
        /// handled; any other mode falls through to the normal search.
        /// </summary>
        public virtual CommandResult<IEntityObjectList> GetSearchEntityObjects(ObjectContext objectContext, Guid userId, FindControlSearchDto searchDto, out FindControlColumnsConfigDto cols)
        {
            cols = null;

            ListFindControlBehavior find = this.FindControlBehavior;

            // Post prepopulate if necessary
            bool isRequiredSearch = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out bool error);

            if (error == true)
            {
                return CommandResult.Failure<IEntityObjectList>("Missing required search parameter(s).");
            }

            if (searchDto.Prepopulate)
            {
                int maxRows = find.MaxRows;

                // Any non-null override replaces MaxRows here, even 0 or a negative value, whereas
                // CreateSearchFetchSpec uses only positive overrides; prepopulate fetches use this
                // value as FetchLimit without adding one.
                if (searchDto.MaxRowsOverride != null)
                {
                    maxRows = searchDto.MaxRowsOverride.Value;
                }

                ListFindControlBehavior.Prepopulates prepopulate = find.Prepopulate;

                if (searchDto.PrepopulateOverride.HasValue)
                {
                    prepopulate = searchDto.PrepopulateOverride.Value;
                }

                if (prepopulate == ListFindControlBehavior.Prepopulates.MFU)
                {
                    return GetMFUListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }
                else if (prepopulate == ListFindControlBehavior.Prepopulates.MFU_Alpha)
                {
                    return GetMFUAlphaListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }
                else if (prepopulate == ListFindControlBehavior.Prepopulates.MRU)
                {
                    return GetMRUListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }
                else if (prepopulate == ListFindControlBehavior.Prepopulates.All)
                {
                    return GetAllListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }
            }

            if (find.BusinessObject is null)
            {
                return CommandResult.Failure<IEntityObjectList>("Cannot find BusienssObject for find table " + find.Name);
            }

            var factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (factory is null)
            {
                return CommandResult.Failure<IEntityObjectList>("Unable to create business object factory.");
            }

            // An empty ColumnsConfig fails here before any fetch, since cols drives sorting,
            // additional-parameter matching and row conversion.
            if (string.IsNullOrEmpty(find.ColumnsConfig))
            {
                return CommandResult.Failure<IEntityObjectList>("Missing column config.");
            }

            cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);

            FetchSpecification fs = CreateSearchFetchSpec(find, factory, isRequiredSearch, cols, searchDto);
            IEntityObjectList list = factory.Find(fs);

            // The hook runs before Search counts rows, so rows it adds or removes change the
            // AdditionalRows result.
            list = CustomListAction(objectContext, list);

            return CommandResult.Success(list);
        }

        /// <summary>
        /// Default hook returns the list unchanged; it is called from the search path, the three
        /// prepopulate fetches and through GetMFUListImpl from GetMFUListAsEntityObjects, but not
        /// from GetSelectedItems.
        /// </summary>
        public virtual IEntityObjectList CustomListAction(ObjectContext objectContext, IEntityObjectList list)
        {
            // Override me
            return list;
        }

        /// <summary>
        /// Null-checks the request, fetches through GetSearchEntityObjects, which also fills cols,
        /// and converts the rows; failures keep the inner error messages.
        /// </summary>
        public virtual CommandResult<FindControlResultDto> Search(ObjectContext objectContext, Guid userId, FindControlSearchDto searchDto)
        {
            ListFindControlBehavior find = this.FindControlBehavior;

            if (searchDto == null)
            {
                return CommandResult.Failure<FindControlResultDto>("Missing search Dto.");
            }

            var entityObjResults = GetSearchEntityObjects(objectContext, userId, searchDto, out FindControlColumnsConfigDto cols);
            if (!entityObjResults.IsSuccess)
            {
                return CommandResult.Failure<FindControlResultDto>(entityObjResults.GetValidationResultErrorMessages());
            }

            FindControlResultDto result = new FindControlResultDto();
            int effectiveMaxRows = (searchDto.MaxRowsOverride.HasValue && searchDto.MaxRowsOverride.Value > 0) ? searchDto.MaxRowsOverride.Value : find.MaxRows;
            if (effectiveMaxRows > 0)
            {
                // The comparison uses a positive MaxRowsOverride when the request gave one,
                // matching the fetch limit, and the behavior's MaxRows otherwise.
                result.AdditionalRows = entityObjResults.Result.Count > effectiveMaxRows;
            }

            // All fetched rows are converted, including the extra probe row that set
            // AdditionalRows.
            result.Rows = ConvertToJObject(entityObjResults.Result, cols);

            return AppService.Frameworks.Validation.CommandResult.Success(result);
        }

        /// <summary>
        /// Same checks and order as the other prepopulate methods: business object name, factory,
        /// required parameters, then column config; the list itself comes from GetMFUAlphaListImpl.
        /// </summary>
        public virtual CommandResult<IEntityObjectList> GetMFUAlphaListEntityObjects(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto, out FindControlColumnsConfigDto cols)
        {
            cols = null;

            ListFindControlBehavior find = this.FindControlBehavior;

            if (find.BusinessObject is null)
            {
                return CommandResult.Failure<IEntityObjectList>("Cannot find BusienssObject for find table " + find.Name);
            }

            ObjectFactory factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (factory is null)
            {
                return CommandResult.Failure<IEntityObjectList>("Unable to create business object factory.");
            }

            bool isRequiredSearch = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out bool error);

            if (error == true)
            {
                return CommandResult.Failure<IEntityObjectList>( "Missing required search parameter(s).");
            }

            cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);

            IEntityObjectList list = GetMFUAlphaListImpl(objectContext, factory, find, userId, maxRows, searchDto, isRequiredSearch, cols);

            return CommandResult.Success(list);
        }

        /// <summary>
        /// Filters out inactive rows when an inactive column is configured, adds required and
        /// additional parameters but not the search text, and joins to this user's MFU rows. It
        /// sorts ascending by the primary display column when one is configured and otherwise by
        /// MFU Count descending.
        /// </summary>
        protected virtual IEntityObjectList GetMFUAlphaListImpl(ObjectContext objectContext, ObjectFactory factory, ListFindControlBehavior find, Guid userId, int maxRows, FindControlSearchDto searchDto, bool isRequiredSearch, FindControlColumnsConfigDto cols)
        {
            DynamicQualifier qualifier = new DynamicQualifier();
            PropertyComparer sortOrder = null;
            List<FetchSpecification.FetchSpecificationJoin> joins = new List<FetchSpecification.FetchSpecificationJoin>();

            if (!string.IsNullOrEmpty(cols.InactiveColumnName))
            {
                qualifier.AppendCondition(cols.InactiveColumnName, false);
            }

            if (isRequiredSearch)
            {
                AppendRequiredSearchParameters(qualifier, searchDto.RequiredSearchParameters);
            }

            if (searchDto != null &&
                searchDto.AdditionalSearchParameters != null &&
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters != null &&
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Count > 0)
            {
                AppendAdditioalSearchParameters(qualifier, searchDto.AdditionalSearchParameters.AdditionalSearchParameters, cols);
            }

            FetchSpecification fs = new FetchSpecification(factory.EntityMap);
            // FetchLimit is maxRows itself here, with no extra probe row.
            fs.FetchLimit = maxRows;

            Qualifier joinQual = CreateMFUQualifier(fs, find, userId);
            joins.Add(new FetchSpecification.FetchSpecificationJoin("RelFindTableMFU", joinQual, false));

            if (!string.IsNullOrEmpty(cols.PrimaryDisplayName))
            {
                sortOrder = new JoinPropertyComparer(find.BusinessObject, cols.PrimaryDisplayName, SortDirection.ASCENDING);

                if (sortOrder != null)
                {
                    fs.SortOrderings = new PropertyComparer[1];
                    fs.SortOrderings[0] = sortOrder;
                }
            }
            else
            {
                sortOrder = new JoinPropertyComparer("RelFindTableMFU", "Count", SortDirection.DESCENDING);

                if (sortOrder != null)
                {
                    fs.SortOrderings = new PropertyComparer[1];
                    fs.SortOrderings[0] = sortOrder;
                }
            }

            if (joins.Count > 0)
            {
                fs.Joins = joins.ToArray();
            }

            fs.Qualifier = qualifier.Qualifer;

            var list = objectContext.GetObjects(fs,
                false, GetObjectsRules.Default, -1);

            list = CustomListAction(objectContext, list);

            return list;
        }

        /// <summary>
        /// Validates configuration and parameters, then delegates to GetMFUListImpl; cols stays
        /// null on any failure.
        /// </summary>
        public virtual CommandResult<IEntityObjectList> GetMFUListEntityObjects(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto, out FindControlColumnsConfigDto cols)
        {
            cols = null;

            ListFindControlBehavior find = this.FindControlBehavior;

            if (find.BusinessObject is null)
            {
                return CommandResult.Failure<IEntityObjectList>("Cannot find BusienssObject for find table " + find.Name);
            }

            ObjectFactory factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (factory is null)
            {
                return CommandResult.Failure<IEntityObjectList>("Unable to create business object factory.");
            }

            bool isRequiredSearch = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out bool error);

            if (error == true)
            {
                return CommandResult.Failure<IEntityObjectList>("Missing required search parameter(s).");
            }

            cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);

            IEntityObjectList list = GetMFUListImpl(objectContext, factory, find, userId, maxRows, searchDto, isRequiredSearch, cols);

            return CommandResult.Success(list);
        }

        /// <summary>
        /// Flags AdditionalRows when the count exceeds maxRows; with maxRows 0 or less the flag is
        /// left at its default.
        /// </summary>
        public virtual CommandResult<FindControlResultDto> GetMFUList(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto)
        {
            var entityObjResults = GetMFUListEntityObjects(objectContext, userId, maxRows, searchDto, out FindControlColumnsConfigDto cols);
            if (!entityObjResults.IsSuccess)
            {
                return CommandResult.Failure<FindControlResultDto>(entityObjResults.GetValidationResultErrorMessages());
            }

            FindControlResultDto result = new FindControlResultDto();
            if (maxRows > 0)
            {
                result.AdditionalRows = entityObjResults.Result.Count > maxRows;
            }

            result.Rows = ConvertToJObject(entityObjResults.Result, cols);

            return AppService.Frameworks.Validation.CommandResult.Success(result);
        }

        /// <summary>
        /// Returns the entities that the join ties to this user's MFU rows in the same scope with
        /// Exclude 0, most-used first by Count descending, after the inactive, required and
        /// additional filters.
        /// </summary>
        protected virtual IEntityObjectList GetMFUListImpl(ObjectContext objectContext, ObjectFactory factory, ListFindControlBehavior find, Guid userId, int maxRows, FindControlSearchDto searchDto, bool isRequiredSearch, FindControlColumnsConfigDto cols)
        {
            DynamicQualifier qualifier = new DynamicQualifier();
            PropertyComparer sortOrder = null;
            List<FetchSpecification.FetchSpecificationJoin> joins = new List<FetchSpecification.FetchSpecificationJoin>();

            if (!string.IsNullOrEmpty(cols.InactiveColumnName))
            {
                qualifier.AppendCondition(cols.InactiveColumnName, false);
            }

            if (isRequiredSearch)
            {
                AppendRequiredSearchParameters(qualifier, searchDto.RequiredSearchParameters);
            }

            if (searchDto?.AdditionalSearchParameters != null &&
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters != null &&
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Count > 0)
            {
                AppendAdditioalSearchParameters(qualifier, searchDto.AdditionalSearchParameters.AdditionalSearchParameters, cols);
            }

            FetchSpecification fs = new FetchSpecification(factory.EntityMap);
            fs.FetchLimit = maxRows;

            Qualifier joinQual = CreateMFUQualifier(fs, find, userId);
            joins.Add(new FetchSpecification.FetchSpecificationJoin("RelFindTableMFU", joinQual, false));

            sortOrder = new JoinPropertyComparer("RelFindTableMFU", "Count", SortDirection.DESCENDING);
            if (joins.Count > 0)
            {
                fs.Joins = joins.ToArray();
            }

            fs.Qualifier = qualifier.Qualifer;

            if (sortOrder != null)
            {
                fs.SortOrderings = new PropertyComparer[1];
                fs.SortOrderings[0] = sortOrder;
            }

            var list = objectContext.GetObjects(fs,
                false, GetObjectsRules.Default, -1);

            list = CustomListAction(objectContext, list);

            return list;
        }

        /// <summary>
        /// Throws instead of returning a failure result; the "as" cast returns null when the list
        /// is not an IEntityObjectList of T.
        /// </summary>
        public IEntityObjectList<T> GetMFUListAsEntityObjects<T>(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto) where T : IGeneralObject
        {
            ListFindControlBehavior find = this.FindControlBehavior;

            if (find.BusinessObject is null)
            {
                throw new InvalidOperationException("Unable to create business object factory for null business object.");
            }

            ObjectFactory factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (factory is null)
            {
                throw new InvalidOperationException("Unable to create business object factory.");
            }

            bool isRequiredSearch = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out bool error);

            if (error == true)
            {
                throw new ArgumentException("Missing required search parameter(s).");
            }

            FindControlColumnsConfigDto cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);

            return GetMFUListImpl(objectContext, factory, find, userId, maxRows, searchDto, isRequiredSearch, cols) as IEntityObjectList<T>;
        }

        /// <summary>
        /// Fetches plain entities without any MFU or MRU join and without sort orders, after the
        /// inactive, required and additional filters.
        /// </summary>
        public virtual CommandResult<IEntityObjectList> GetAllListEntityObjects(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto, out FindControlColumnsConfigDto cols)
        {
            cols = null;

            ListFindControlBehavior find = this.FindControlBehavior;

            if (find.BusinessObject is null)
            {
                return CommandResult.Failure<IEntityObjectList>("Cannot find BusienssObject for find table " + find.Name);
            }

            ObjectFactory factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (factory is null)
            {
                return CommandResult.Failure<IEntityObjectList>("Unable to create business object factory.");
            }

            bool isError = false;
            bool isRequiredSearch = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out isError);

            if (isError == true)
            {
                return CommandResult.Failure<IEntityObjectList>("Missing required search parameter(s).");
            }

            cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);

            FetchSpecification fs = new FetchSpecification(factory.EntityMap);

            DynamicQualifier qualifier = new DynamicQualifier();

            // Add inactive check if configured
            if (!string.IsNullOrEmpty(cols.InactiveColumnName))
            {
                qualifier.AppendCondition(cols.InactiveColumnName, false);
            }

            // For the ListUserDefinedData business object, an exact and case-sensitive name test,
            // rows are also limited to this find table when its id is set.
            if (find.BusinessObject == "ListUserDefinedData")
            {
                if (find.FindTableUid != Guid.Empty)
                {
                    qualifier.AppendCondition("FindTableUid", find.FindTableUid);
                }
            }

            if (isRequiredSearch)
            {
                AppendRequiredSearchParameters(qualifier, searchDto.RequiredSearchParameters);
            }

            if (searchDto != null &&
                searchDto.AdditionalSearchParameters != null &&
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters != null &&
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Count > 0)
            {
                AppendAdditioalSearchParameters(qualifier, searchDto.AdditionalSearchParameters.AdditionalSearchParameters, cols);
            }

            fs.FetchLimit = maxRows;
            fs.Qualifier = qualifier.Qualifer;

            var list = objectContext.GetObjects(fs,
                false, GetObjectsRules.Default, -1);

            list = CustomListAction(objectContext, list);

            return CommandResult.Success(list);
        }

        /// <summary>
        /// Mirrors the MFU list but joins RelFindTableMRU and sorts by its LastModifiedDate
        /// descending, so ids whose date UpdateMRU refreshed most recently come first.
        /// </summary>
        public virtual CommandResult<IEntityObjectList> GetMRUListEntityObjects(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto, out FindControlColumnsConfigDto cols)
        {
            cols = null;

            ListFindControlBehavior find = this.FindControlBehavior;

            if (find.BusinessObject is null)
            {
                return CommandResult.Failure<IEntityObjectList>("Cannot find BusienssObject for find table " + find.Name);
            }

            ObjectFactory factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (factory is null)
            {
                return CommandResult.Failure<IEntityObjectList>("Unable to create business object factory.");
            }

            bool isError = false;
            bool isRequiredSearch = IsRequiredSearchParameters(find.RequiredSearchParameters, searchDto, out isError);

            if (isError == true)
            {
                return CommandResult.Failure<IEntityObjectList>("Missing required search parameter(s).");
            }

            cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);

            FetchSpecification fs = new FetchSpecification(factory.EntityMap);

            DynamicQualifier qualifier = new DynamicQualifier();
            List<FetchSpecification.FetchSpecificationJoin> joins = new List<FetchSpecification.FetchSpecificationJoin>();

            PropertyComparer sortOrder;

            // Add inactive check if configured
            if (!string.IsNullOrEmpty(cols.InactiveColumnName))
            {
                qualifier.AppendCondition(cols.InactiveColumnName, false);
            }

            if (isRequiredSearch)
            {
                AppendRequiredSearchParameters(qualifier, searchDto.RequiredSearchParameters);
            }

            if (searchDto != null &&
                searchDto.AdditionalSearchParameters != null &&
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters != null &&
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Count > 0)
            {
                AppendAdditioalSearchParameters(qualifier, searchDto.AdditionalSearchParameters.AdditionalSearchParameters, cols);
            }

            fs.FetchLimit = maxRows;

            Qualifier joinQual = CreateMRUQualifier(fs, find, userId);
            joins.Add(new FetchSpecification.FetchSpecificationJoin("RelFindTableMRU", joinQual, false));

            sortOrder = new JoinPropertyComparer("RelFindTableMRU", "LastModifiedDate", SortDirection.DESCENDING);

            if (joins.Count > 0)
            {
                fs.Joins = joins.ToArray();
            }

            fs.Qualifier = qualifier.Qualifer;
            if (sortOrder != null)
            {
                fs.SortOrderings = new PropertyComparer[1];
                fs.SortOrderings[0] = sortOrder;
            }

            var list = objectContext.GetObjects(fs,
                false, GetObjectsRules.Default, -1);

            list = CustomListAction(objectContext, list);

            return CommandResult.Success(list);
        }

        /// <summary>
        /// Wraps GetMRUListEntityObjects the way GetMFUList wraps the MFU fetch, with the same
        /// AdditionalRows rule.
        /// </summary>
        public virtual CommandResult<FindControlResultDto> GetMRUList(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto)
        {
            var entityObjResults = GetMRUListEntityObjects(objectContext, userId, maxRows, searchDto, out FindControlColumnsConfigDto cols);
            if (!entityObjResults.IsSuccess)
            {
                return CommandResult.Failure<FindControlResultDto>(entityObjResults.GetValidationResultErrorMessages());
            }

            FindControlResultDto result = new FindControlResultDto();
            if (maxRows > 0)
            {
                result.AdditionalRows = entityObjResults.Result.Count > maxRows;
            }

            result.Rows = ConvertToJObject(entityObjResults.Result, cols);

            return AppService.Frameworks.Validation.CommandResult.Success(result);
        }

        /// <summary>
        /// Both updates only stage changes in the object context and one SaveChanges call commits
        /// them together; when the user does not exist both updates return early but SaveChanges
        /// still runs. The ids are returned unchanged.
        /// </summary>
        public virtual CommandResult<IEnumerable<Guid>> Update_MFU_MRU_List(ObjectContext objectContext, Guid userId, IEnumerable<Guid> selectedIds)
        {
            ListFindControlBehavior find = this.FindControlBehavior;

            UpdateMFU(objectContext, find, userId, selectedIds);
            UpdateMRU(objectContext, find, userId, selectedIds);

            objectContext.SaveChanges(true, PREPOPULATECOUNT);

            return CommandResult.Success(selectedIds);
        }

        /// <summary>
        /// Loads rows whose configured primary-key column is among selectedIds, with no fetch
        /// limit, sort, CustomListAction call or MFU/MRU update, so row order follows the fetch
        /// rather than the order of the ids.
        /// </summary>
        public virtual CommandResult<FindControlResultDto> GetSelectedItems(ObjectContext objectContext, Guid userId, IEnumerable<Guid> selectedIds)
        {
            FindControlResultDto result = new FindControlResultDto();

            ListFindControlBehavior find = this.FindControlBehavior;

            if (find.BusinessObject is null)
            {
                return CommandResult.Failure<FindControlResultDto>("Cannot find BusienssObject for find table " + find.Name);
            }

            var factory = GetObjectFactory(objectContext, find.BusinessObject);
            if (factory is null)
            {
                return CommandResult.Failure<FindControlResultDto>("Unable to create business object factory.");
            }

            FindControlColumnsConfigDto cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);
            
            DynamicQualifier qualifier = new DynamicQualifier();
            FetchSpecification fs = new FetchSpecification(factory.EntityMap);

            qualifier.AppendInCondition(cols.PrimaryKey, selectedIds.ToArray());

            fs.Qualifier = qualifier.Qualifer;
            var list = objectContext.GetObjects(fs,
                false, GetObjectsRules.Default, -1);

            result.Rows = ConvertToJObject(list, cols);

            return CommandResult.Success(result);
        }
    }
}
