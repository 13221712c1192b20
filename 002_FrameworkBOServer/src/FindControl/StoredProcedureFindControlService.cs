/*
 * Answers find-control searches by running the stored procedure named in the behavior's
 * BusinessObject. It passes the procedure three XML-serialized parameter sets, then reads the
 * resulting rows from the object context with a fetch specification. GetSearchEntityObjects checks
 * required parameters and, when prepopulating, dispatches on the MFU, MFUAlpha, MRU, All or None
 * mode; otherwise it runs a plain search. The MFU and MRU paths first fetch up to 100 per-user
 * usage records and pass their keys to GetStoredProcedureData. That method then keeps only rows
 * matching those keys, in key order, capped at maxRows. GetSelectedItems uses the same key filter
 * with the caller's ids and no cap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class StoredProcedureFindControlService : FindControlBaseService
    {
        public StoredProcedureFindControlService(FindControlBaseServiceDependencies dependencies)
          : base(dependencies)
        {
        }

        public override CommandResult<IEntityObjectList> GetSearchEntityObjects(
          ObjectContext objectContext,
          Guid userId,
          FindControlSearchDto searchDto,
          out FindControlColumnsConfigDto cols)
        {
            // cols stays null on every early failure; callers get a column config only once the
            // checks pass.
            cols = (FindControlColumnsConfigDto)null;
            ListFindControlBehavior findControlBehavior = this.FindControlBehavior;
            bool missingParameters;
            // The returned flag, which says whether a required search applies, is carried into the
            // plain search below. The out flag rejects the request when required parameters are
            // absent.
            bool searchRequired1 = this.IsRequiredSearchParameters(findControlBehavior.RequiredSearchParameters, searchDto, out missingParameters);
            if (missingParameters)
                return CommandResult.Failure<IEntityObjectList>("Missing required search parameter(s).");
            if (searchDto.Prepopulate)
            {
                // The behavior's MaxRows is the default. A MaxRowsOverride in the request replaces
                // it, for example 25 instead of a configured 50.
                int maxRows = findControlBehavior.MaxRows;
                int? maxRowsOverride = searchDto.MaxRowsOverride;
                if (maxRowsOverride.HasValue)
                {
                    maxRowsOverride = searchDto.MaxRowsOverride;
                    maxRows = maxRowsOverride.Value;
                }
                ListFindControlBehaviorBase.Prepopulates prepopulates = findControlBehavior.Prepopulate;
                // The request can override the configured prepopulate mode. A mode matching none
                // of the five branches falls through to the plain search below.
                if (searchDto.PrepopulateOverride.HasValue)
                    prepopulates = searchDto.PrepopulateOverride.Value;
                if (prepopulates == ListFindControlBehaviorBase.Prepopulates.MFU)
                    return this.GetMFUListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                if (prepopulates == ListFindControlBehaviorBase.Prepopulates.MFUAlpha)
                    return this.GetMFUAlphaListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                if (prepopulates == ListFindControlBehaviorBase.Prepopulates.MRU)
                    return this.GetMRUListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                if (prepopulates == ListFindControlBehaviorBase.Prepopulates.All)
                    return this.GetAllListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                if (prepopulates == ListFindControlBehaviorBase.Prepopulates.None)
                    return this.GetNonListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
            }
            if (this.FindControlBehavior.BusinessObject == (string)null)
                return CommandResult.Failure<IEntityObjectList>("Cannot find BusinessObject for find table " + this.FindControlBehavior.Name);
            ObjectFactory objectFactory = this.GetObjectFactory(objectContext, this.FindControlBehavior.BusinessObject);
            // Column config is assigned before the ColumnsConfig check, so the missing-config
            // failure still returns with cols set.
            cols = this.GetDefaultColumnsConfigDto();
            if (string.IsNullOrEmpty(this.FindControlBehavior.ColumnsConfig))
                return CommandResult.Failure<IEntityObjectList>("Missing column config.");
            // A plain search passes no key list and -1, so GetStoredProcedureData neither filters
            // nor caps rows; the procedure still gets its own MaxRows through
            // CreateSearchParameters.
            return CommandResult.Success<IEntityObjectList>(this.GetStoredProcedureData(objectContext, objectFactory, findControlBehavior, userId, searchDto, searchRequired1, cols, (List<Guid>)null, -1));
        }

        /// <summary>
        /// Returns the list as given. The MFU and All paths pass their results through it, so a
        /// subclass can override it to post-process them.
        /// </summary>
        public override IEntityObjectList CustomListAction(
          ObjectContext objectContext,
          IEntityObjectList list)
        {
            return list;
        }

        protected FindControlStoredProcedureSearchParameters CreateSearchParameters(
          ListFindControlBehavior findControlBehavior,
          FindControlSearchDto searchDto)
        {
            FindControlStoredProcedureSearchParameters procedureSearchParameters = new FindControlStoredProcedureSearchParameters()
            {
                BeginningWildCard = findControlBehavior.BeginningWildcard
            };
            int? maxRowsOverride = searchDto.MaxRowsOverride;
            // MaxRowsOverride wins when present; otherwise the behavior's MaxRows goes to the
            // procedure.
            int num = maxRowsOverride.HasValue ? maxRowsOverride.GetValueOrDefault() : findControlBehavior.MaxRows;
            procedureSearchParameters.MaxRows = num;
            procedureSearchParameters.EndingWildCard = findControlBehavior.EndingWildcard;
            // SearchColumns holds a JSON array of strings, for example ["Name","Code"], which
            // becomes a two-item list.
            procedureSearchParameters.SearchColumns = JsonConvert.DeserializeObject<IList<string>>(findControlBehavior.SearchColumns).ToList();
            procedureSearchParameters.SearchText = searchDto.SearchText;
            procedureSearchParameters.ShowInactive = searchDto.ShowInactive;
            return procedureSearchParameters;
        }

        /// <summary>
        /// Serializes any parameter object to an XML string with XmlSerializer. Each of the stored
        /// procedure's XML arguments is built this way.
        /// </summary>
        protected string SerializeParametersToXml<T>(T parameters)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            // Omitting the declaration means the string starts directly with the root element.
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true
            };
            using (StringWriter w = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create((TextWriter)w, settings))
                {
                    xmlSerializer.Serialize(xmlWriter, parameters);
                    return w.ToString();
                }
            }
        }

        /// <summary>
        /// Checks the business object name, the factory and the required parameters in that order,
        /// then loads the default column config and delegates to GetMFUListImpl.
        /// </summary>
        public override CommandResult<IEntityObjectList> GetMFUListEntityObjects(
          ObjectContext objectContext,
          Guid userId,
          int maxRows,
          FindControlSearchDto searchDto,
          out FindControlColumnsConfigDto cols)
        {
            cols = (FindControlColumnsConfigDto)null;
            ListFindControlBehavior findControlBehavior = this.FindControlBehavior;
            if (this.FindControlBehavior.BusinessObject == (string)null)
                return CommandResult.Failure<IEntityObjectList>("Cannot find BusinessObject for find table " + this.FindControlBehavior.Name);
            ObjectFactory factory = this.GetObjectFactory(objectContext, this.FindControlBehavior.BusinessObject);
            if (factory == null)
                return CommandResult.Failure<IEntityObjectList>("Unable to create business object factory.");
            bool missingParameters;
            bool isRequiredSearch = this.IsRequiredSearchParameters(findControlBehavior.RequiredSearchParameters, searchDto, out missingParameters);
            if (missingParameters)
                return CommandResult.Failure<IEntityObjectList>("Missing required search parameter(s).");
            cols = this.GetDefaultColumnsConfigDto();
            return CommandResult.Success<IEntityObjectList>(this.GetMFUListImpl(objectContext, factory, findControlBehavior, userId, maxRows, searchDto, isRequiredSearch, cols));
        }

        /// <summary>
        /// Orders usage records by Count descending, so the most-used keys come first and survive
        /// the maxRows cap.
        /// </summary>
        protected override IEntityObjectList GetMFUListImpl(
          ObjectContext objectContext,
          ObjectFactory factory,
          ListFindControlBehavior find,
          Guid userId,
          int maxRows,
          FindControlSearchDto searchDto,
          bool isRequiredSearch,
          FindControlColumnsConfigDto cols)
        {
            PropertyComparer propertyComparer = new PropertyComparer("Count", SortDirection.Descending);
            return this.GetMFUListWithCompareImpl(objectContext, factory, find, userId, maxRows, searchDto, isRequiredSearch, cols, new PropertyComparer[1]
            {
        propertyComparer
            });
        }

        /// <summary>
        /// Shared by the MFU and MFUAlpha paths, which differ only in how the finished list is
        /// ordered.
        /// </summary>
        protected IEntityObjectList GetMFUListWithCompareImpl(
          ObjectContext objectContext,
          ObjectFactory factory,
          ListFindControlBehavior find,
          Guid userId,
          int maxRows,
          FindControlSearchDto searchDto,
          bool isRequiredSearch,
          FindControlColumnsConfigDto cols,
          PropertyComparer[] propertyComparerMFUList)
        {
            // At most 100 usage records are read, so no more than 100 keys can reach the filter.
            FetchSpecification<RelFindTableMFU> fs = new FetchSpecification<RelFindTableMFU>()
            {
                FetchLimit = 100
            };
            fs.Qualifier = this.CreateMFUQualifier((FetchSpecification)fs, find, userId);
            // Sort orderings are applied only when at least one comparer is given; an empty array
            // leaves the fetch unsorted.
            if (((IEnumerable<PropertyComparer>)propertyComparerMFUList).Any<PropertyComparer>())
                fs.SortOrderings = propertyComparerMFUList;
            List<RelFindTableMFU> relFindTableMfuList = objectContext.GetObjects<RelFindTableMFU>((IFetchSpecification)fs).ToList<RelFindTableMFU>();
            // The primary-key values of the usage records become the key list. Their order sets
            // the result order, and maxRows caps how many matches are kept.
            IEntityObjectList storedProcedureData = this.GetStoredProcedureData(objectContext, factory, find, userId, searchDto, isRequiredSearch, cols, relFindTableMfuList.Cast<IRelFindTableMostUsed>().Select<IRelFindTableMostUsed, Guid>((Func<IRelFindTableMostUsed, Guid>)(x => x.GetPrimaryKeyValue<Guid>())).ToList<Guid>(), maxRows);
            IEntityObjectList list = this.CustomListAction(objectContext, storedProcedureData);
            return list;
        }

        /// <summary>
        /// Selects usage records for this behavior and this user whose Exclude is 0.
        /// </summary>
        protected override Qualifier CreateMFUQualifier(
          FetchSpecification fs,
          ListFindControlBehavior find,
          Guid userId)
        {
            return Qualifier.Format("RelFindTableMFU.FindControlBehaviorUid={0} AND RelFindTableMFU.UserUid={1} AND RelFindTableMFU.Exclude=0", find.FindControlBehaviorUid, userId);
        }

        /// <summary>
        /// Picks the same most-used rows as the MFU path and then re-sorts them by the primary
        /// display column. For example, with maxRows 3 and counts A:9, Z:7, M:5, B:1, it selects A,
        /// Z and M and shows them as A, M, Z.
        /// </summary>
        protected override IEntityObjectList GetMFUAlphaListImpl(
          ObjectContext objectContext,
          ObjectFactory factory,
          ListFindControlBehavior find,
          Guid userId,
          int maxRows,
          FindControlSearchDto searchDto,
          bool isRequiredSearch,
          FindControlColumnsConfigDto cols)
        {
            PropertyComparer propertyComparer = new PropertyComparer("Count", SortDirection.Descending);
            IEntityObjectList withCompareImpl = this.GetMFUListWithCompareImpl(objectContext, factory, find, userId, maxRows, searchDto, isRequiredSearch, cols, new PropertyComparer[1]
            {
        propertyComparer
            });
            // The ascending sort runs after the cap, so it reorders only the rows already chosen
            // and brings in no others.
            withCompareImpl.Sort((IComparer)new PropertyComparer(cols.PrimaryDisplayName, SortDirection.Ascending));
            return withCompareImpl;
        }

        /// <summary>
        /// Follows the MFU path but reads RelFindTableMRU records, and it does not call
        /// CustomListAction.
        /// </summary>
        public override CommandResult<IEntityObjectList> GetMRUListEntityObjects(
          ObjectContext objectContext,
          Guid userId,
          int maxRows,
          FindControlSearchDto searchDto,
          out FindControlColumnsConfigDto cols)
        {
            cols = (FindControlColumnsConfigDto)null;
            ListFindControlBehavior findControlBehavior = this.FindControlBehavior;
            if (findControlBehavior.BusinessObject == (string)null)
                return CommandResult.Failure<IEntityObjectList>("Cannot find BusinessObject for find table " + findControlBehavior.Name);
            ObjectFactory factory = this.GetObjectFactory(objectContext, findControlBehavior.BusinessObject);
            if (factory == null)
                return CommandResult.Failure<IEntityObjectList>("Unable to create business object factory.");
            bool missingParameters;
            bool searchRequired = this.IsRequiredSearchParameters(findControlBehavior.RequiredSearchParameters, searchDto, out missingParameters);
            if (missingParameters)
                return CommandResult.Failure<IEntityObjectList>("Missing required search parameter(s).");
            cols = this.GetDefaultColumnsConfigDto();
            FetchSpecification<RelFindTableMRU> fs = new FetchSpecification<RelFindTableMRU>();
            Qualifier qualifier = (Qualifier)null;
            PropertyComparer propertyComparer = (PropertyComparer)null;
            fs.FetchLimit = 100;
            qualifier = this.CreateMRUQualifier((FetchSpecification)fs, findControlBehavior, userId);
            // Newest LastModifiedDate first, so the most recently used keys come first and are
            // kept under the cap.
            propertyComparer = new PropertyComparer("LastModifiedDate", SortDirection.Descending);
            fs.Qualifier = qualifier;
            fs.SortOrderings = new PropertyComparer[1]
            {
        propertyComparer
            };
            List<RelFindTableMRU> relFindTableMruList = objectContext.GetObjects<RelFindTableMRU>((IFetchSpecification)fs).ToList<RelFindTableMRU>();
            // The usage-record keys give both the filter and the order of the returned rows,
            // capped at maxRows.
            return CommandResult.Success<IEntityObjectList>(this.GetStoredProcedureData(objectContext, factory, findControlBehavior, userId, searchDto, searchRequired, cols, relFindTableMruList.Cast<IRelFindTableMostUsed>().Select<IRelFindTableMostUsed, Guid>((Func<IRelFindTableMostUsed, Guid>)(x => x.GetPrimaryKeyValue<Guid>())).ToList<Guid>(), maxRows));
        }

        /// <summary>
        /// Holds the same conditions as the MFU qualifier, applied to the MRU table.
        /// </summary>
        protected override Qualifier CreateMRUQualifier(
          FetchSpecification fs,
          ListFindControlBehavior find,
          Guid userId)
        {
            return Qualifier.Format("RelFindTableMRU.Exclude=0 AND RelFindTableMRU.FindControlBehaviorUid={0} AND RelFindTableMRU.UserUid={1}", find.FindControlBehaviorUid, userId);
        }

        /// <summary>
        /// Returns every row the procedure yields, with no key filter and no row cap here, passed
        /// through CustomListAction.
        /// </summary>
        public override CommandResult<IEntityObjectList> GetAllListEntityObjects(
          ObjectContext objectContext,
          Guid userId,
          int maxRows,
          FindControlSearchDto searchDto,
          out FindControlColumnsConfigDto cols)
        {
            cols = (FindControlColumnsConfigDto)null;
            ListFindControlBehavior findControlBehavior = this.FindControlBehavior;
            if (findControlBehavior.BusinessObject == (string)null)
                return CommandResult.Failure<IEntityObjectList>("Cannot find BusinessObject for find table " + findControlBehavior.Name);
            ObjectFactory factory = this.GetObjectFactory(objectContext, findControlBehavior.BusinessObject);
            if (factory == null)
                return CommandResult.Failure<IEntityObjectList>("Unable to create business object factory.");
            bool missingParameters;
            bool searchRequired = this.IsRequiredSearchParameters(findControlBehavior.RequiredSearchParameters, searchDto, out missingParameters);
            if (missingParameters)
                return CommandResult.Failure<IEntityObjectList>("Missing required search parameter(s).");
            cols = this.GetDefaultColumnsConfigDto();
            IEntityObjectList list = this.GetStoredProcedureData(objectContext, factory, findControlBehavior, userId, searchDto, searchRequired, cols, (List<Guid>)null, -1);
            IEntityObjectList entityObjectList = this.CustomListAction(objectContext, list);
            // Sorts by the config's orders only when SortOrders returns an array; a null result
            // keeps the list in the order it was read back.
            PropertyComparer[] propertyComparerArray = this.SortOrders(cols);
            if (propertyComparerArray != null)
                entityObjectList.Sort(propertyComparerArray);
            return CommandResult.Success<IEntityObjectList>(entityObjectList);
        }

        /// <summary>
        /// Reloads specific rows by id through the same procedure and returns them as result rows.
        /// </summary>
        public override CommandResult<FindControlResultDto> GetSelectedItems(
          ObjectContext objectContext,
          Guid userId,
          IEnumerable<Guid> selectedIds)
        {
            FindControlResultDto resultVal = new FindControlResultDto();
            ListFindControlBehavior findControlBehavior = this.FindControlBehavior;
            if (findControlBehavior.BusinessObject == (string)null)
                return CommandResult.Failure<FindControlResultDto>("Cannot find BusinessObject for find table " + findControlBehavior.Name);
            ObjectFactory factory = this.GetObjectFactory(objectContext, findControlBehavior.BusinessObject);
            if (factory == null)
                return CommandResult.Failure<FindControlResultDto>("Unable to create business object factory.");
            // A null id list fails, while an empty list yields no rows, because an empty key list
            // clears the result.
            if (selectedIds == null)
                return CommandResult.Failure<FindControlResultDto>("Selected Id list not provided");
            FindControlColumnsConfigDto columnsConfigDto = this.GetDefaultColumnsConfigDto();
            // An empty search DTO and a false required-search flag are passed, so only the ids
            // select rows. A cap of -1 keeps every match, in the order of selectedIds.
            IEntityObjectList storedProcedureData = this.GetStoredProcedureData(objectContext, factory, findControlBehavior, userId, new FindControlSearchDto(), false, columnsConfigDto, selectedIds.ToList<Guid>(), -1);
            resultVal.Rows = this.ConvertToSearchResultJArray(storedProcedureData, columnsConfigDto);
            return CommandResult.Success<FindControlResultDto>(resultVal);
        }

        /// <summary>
        /// Builds the procedure's three XML arguments, runs it, reads the rows back, and applies
        /// the optional key filter. inListPKs set to null means no filter; a non-null list, even an
        /// empty one, replaces the result with its matches.
        /// </summary>
        protected IEntityObjectList GetStoredProcedureData(
          ObjectContext objectContext,
          ObjectFactory factory,
          ListFindControlBehavior find,
          Guid userId,
          FindControlSearchDto searchDto,
          bool isRequiredSearch,
          FindControlColumnsConfigDto cols,
          List<Guid> inListPKs,
          int maxRows)
        {
            List<FindControlSearchParameterItemDto> additionalParameters = new List<FindControlSearchParameterItemDto>();
            // The caller's additional parameters are copied into a new list, so appending key
            // entries below does not change searchDto.
            if (searchDto?.AdditionalSearchParameters?.AdditionalSearchParameters != null && ((IEnumerable<FindControlSearchParameterItemDto>)searchDto.AdditionalSearchParameters.AdditionalSearchParameters).Any<FindControlSearchParameterItemDto>())
                additionalParameters = searchDto.AdditionalSearchParameters.AdditionalSearchParameters.ToList<FindControlSearchParameterItemDto>();
            // Each key becomes one more parameter on the primary-key column, with the Guid as its
            // string value. This uses the cols passed in, before it is reassigned below.
            inListPKs?.ForEach((Action<Guid>)(guid => additionalParameters.Add(new FindControlSearchParameterItemDto()
            {
                ColumnName = cols.PrimaryKey,
                Value = guid.ToString()
            })));
            FindControlStoredProcedureSearchParameters procedureSearchParameters = this.CreateSearchParameters(find, searchDto);
            FindControlSecurityParameters controlSecurityParameters = new FindControlSecurityParameters()
            {
                CurrentUserUid = userId
            };
            // Its return value is not used. Rows are read back below through GetLocalObjects, so
            // this step depends on the fetch leaving them in objectContext.
            objectContext.FetchEntityList(find.BusinessObject, new object[6]
            {
        "@XAdditionalSearchParameters",
        this.SerializeParametersToXml<List<FindControlSearchParameterItemDto>>(additionalParameters),
        "@XFindControlStoredProcedureSearchParameters",
        this.SerializeParametersToXml<FindControlStoredProcedureSearchParameters>(procedureSearchParameters),
        "@XFindControlSecurityParameters",
        this.SerializeParametersToXml<FindControlSecurityParameters>(controlSecurityParameters)
            });
            // Reassigns only the local parameter; each caller keeps its own cols object.
            cols = this.GetDefaultColumnsConfigDto();
            FetchSpecification fs = this.CreateSearchFetchSpec(find, factory, isRequiredSearch, cols, searchDto);
            // A fixed limit of 100 replaces any FetchLimit that CreateSearchFetchSpec set.
            fs.FetchLimit = 100;
            IEntityObjectList list = objectContext.GetLocalObjects((IFetchSpecification)fs);
            List<IEntityObject> maxRowsList = new List<IEntityObject>();
            // Rebuilds the list in key order. For keys [k1,k2,k3] with maxRows 2 and rows holding
            // k3 and k1, the result is [k1,k3], because a key with no row is skipped without
            // counting.
            if (inListPKs != null)
            {
                List<IEntityObject> sourceList = list.ToArray()?.ToList<IEntityObject>();
                if (sourceList != null && sourceList.Any<IEntityObject>())
                {
                    inListPKs.ForEach((Action<Guid>)(pk =>
                    {
                        // Only -1 turns the cap off. A maxRows of 0 or any other negative value
                        // lets nothing through.
                        if (maxRowsList.Count >= maxRows && maxRows != -1)
                            return;
                        IEntityObject match = sourceList.FirstOrDefault<IEntityObject>((Func<IEntityObject, bool>)(spObject => spObject.GetPrimaryKeyValue<Guid>() == pk));
                        if (match != null)
                            maxRowsList.Add(match);
                    }));
                }
                ((IList)list).Clear();
                maxRowsList.ForEach((Action<IEntityObject>)(x => list.Add(x)));
            }
            return list;
        }
    }
}
