/*
 * Serves a find control whose rows come from a stored procedure. Each public query method first
 * rejects a behavior without a BusinessObject and builds an object factory, then calls
 * GetStoredProcedureData, which serializes search, security and additional parameters to XML, runs
 * the procedure and reads the results back through a search fetch spec. GetSearchEntityObjects is
 * the entry point; when the request asks to prepopulate, it hands off to the MFU, alphabetized
 * MFU, MRU or All path instead of the plain search. The MFU and MRU paths load up to 100 of the
 * user's non-excluded history rows for this behavior and pass their keys as an in-list, and
 * GetStoredProcedureData keeps results in that key order, capped at maxRows. CustomListAction is a
 * pass-through hook that derived classes can override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.FindControl
{
    public class StoredProcedureFindControlService : FindControlBaseService
    {
        /// <summary>
        /// Both arguments go to FindControlBaseService unchanged; this class declares no state of
        /// its own.
        /// </summary>
        public StoredProcedureFindControlService(
            ListFindControlBehavior findControlBehavior,
            IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper
        )
            : base(findControlBehavior, uiBehaviorMapper) { }

        /// <summary>
        /// Checks required parameters, then either dispatches to a prepopulate path or runs the
        /// plain stored-procedure search with no key list and no row cap; cols receives the parsed
        /// column config when a list is returned.
        /// </summary>
        public override CommandResult<IEntityObjectList> GetSearchEntityObjects(
            ObjectContext objectContext,
            Guid userId,
            FindControlSearchDto searchDto,
            out FindControlColumnsConfigDto cols
        )
        {
            // An out parameter must be assigned before every return, including the early failures
            // below, so it starts as null.
            cols = null;

            ListFindControlBehavior find = FindControlBehavior;
            // This check runs before the prepopulate branch, so a request missing a required
            // parameter fails even when it only asks for a prepopulated list; isRequiredSearch is
            // carried on into the fetch spec.
            bool isRequiredSearch = IsRequiredSearchParameters(
                find.RequiredSearchParameters,
                searchDto,
                out bool missingRequired
            );

            if (missingRequired)
            {
                return CommandResult.Failure<IEntityObjectList>(
                    $"Missing required search parameter(s)."
                );
            }

            if (searchDto.Prepopulate)
            {
                // A non-null MaxRowsOverride wins over the behavior's MaxRows: override null with
                // MaxRows 25 gives 25, override 10 gives 10.
                int maxRows = (
                    !(searchDto.MaxRowsOverride is { } maxRowsOverride)
                        ? FindControlBehavior.MaxRows
                        : maxRowsOverride
                );

                ListFindControlBehaviorBase.Prepopulates prepopulateType = FindControlBehavior.Prepopulate;

                // The override replaces the configured Prepopulate type for this request only; the
                // behavior object is left unchanged.
                if (searchDto.PrepopulateOverride.HasValue)
                {
                    prepopulateType = searchDto.PrepopulateOverride.Value;
                }

                // Each recognized type returns from its own path; any other type falls through to
                // the plain search below, as does a request with Prepopulate false.
                if (prepopulateType == ListFindControlBehaviorBase.Prepopulates.MFUList)
                {
                    return GetMFUListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }

                if (prepopulateType == ListFindControlBehaviorBase.Prepopulates.MFUAlphaList)
                {
                    return GetMFUAlphaListEntityObjects(
                        objectContext,
                        userId,
                        maxRows,
                        searchDto,
                        out cols
                    );
                }

                if (prepopulateType == ListFindControlBehaviorBase.Prepopulates.MRUList)
                {
                    return GetMRUListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }

                if (prepopulateType == ListFindControlBehaviorBase.Prepopulates.All)
                {
                    return GetAllListEntityObjects(objectContext, userId, maxRows, searchDto, out cols);
                }
            }

            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<IEntityObjectList>(
                    $"Cannot find BusinessObject for find table {find.Name}"
                );
            }

            Neo.Framework.ObjectFactory factory = GetObjectFactory(objectContext, find.BusinessObject);

            cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);

            if (string.IsNullOrEmpty(find.ColumnsConfig))
            {
                return CommandResult.Failure<IEntityObjectList>($"Missing column config.");
            }

            // Passing null keys and -1 turns off the key filtering and row cap in
            // GetStoredProcedureData, so the result is whatever the search fetch spec returns, up
            // to its limit of 100.
            IEntityObjectList list = GetStoredProcedureData(
                objectContext,
                factory,
                find,
                userId,
                searchDto,
                isRequiredSearch,
                cols,
                null,
                -1
            );
            return CommandResult.Success(list);
        }

        /// <summary>
        /// Returns the list unchanged; the MFU and All paths call it on their results, and a
        /// derived class can override it to reshape them.
        /// </summary>
        public override IEntityObjectList CustomListAction(ObjectContext objectContext, IEntityObjectList list)
        {
            // intentionally left empty - inheritting classes custom behavior.
            return list;
        }

        /// <summary>
        /// Wildcard flags and search columns come from the behavior, search text from the request,
        /// and MaxRows again prefers MaxRowsOverride; searchDto must not be null here.
        /// </summary>
        protected FindControlStoredProcedureSearchParameters CreateSearchParameters(
            ListFindControlBehavior findControlBehavior,
            FindControlSearchDto searchDto
        )
        {
            // SearchColumns must hold a JSON array of strings, e.g. ["Name","Code"], which becomes
            // a two-item list.
            FindControlStoredProcedureSearchParameters spsp =
                new FindControlStoredProcedureSearchParameters
                {
                    BeginningWildCard = findControlBehavior.BeginningWildcard,
                    MaxRows = (
                        !(searchDto.MaxRowsOverride is { } maxRowsOverride)
                            ? findControlBehavior.MaxRows
                            : maxRowsOverride
                    ),
                    EndingWildCard = findControlBehavior.EndingWildcard,
                    SearchColumns = JsonConvert
                        .DeserializeObject<IList<String>>(findControlBehavior.SearchColumns)
                        .ToList(),
                    SearchText = searchDto.SearchText
                };

            return spsp;
        }

        /// <summary>Serializes the parameters to xml.</summary>
        /// <param name="parameters">The parameters.</param>
        protected string SerializeParametersToXml<T>(T parameters)
        {
            // The serializer is built for the static type T, so a
            // List<FindControlSearchParameterItemDto> is written under XmlSerializer's default
            // ArrayOfFindControlSearchParameterItemDto root element.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            string retVal = "";
            // Leaving out the XML declaration keeps only the element text, which is what gets
            // passed as a procedure parameter value.
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true };

            using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(stringWriter, settings))
                {
                    serializer.Serialize(writer, parameters);
                    retVal = stringWriter.ToString();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Can be called directly as well as from GetSearchEntityObjects, so it repeats the
        /// BusinessObject, factory and required-parameter checks before handing the parsed column
        /// config to the overridable GetMFUListImpl.
        /// </summary>
        public override CommandResult<IEntityObjectList> GetMFUListEntityObjects(
            ObjectContext objectContext,
            Guid userId,
            int maxRows,
            FindControlSearchDto searchDto,
            out FindControlColumnsConfigDto cols
        )
        {
            cols = null;

            ListFindControlBehavior find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<IEntityObjectList>(
                    $"Cannot find BusienssObject for find table {find.Name}"
                );
            }

            Neo.Framework.ObjectFactory factory = GetObjectFactory(objectContext, find.BusinessObject);

            if (factory == null)
            {
                return CommandResult.Failure<IEntityObjectList>("Unable to create business object factory.");
            }

            bool isRequiredSearch = IsRequiredSearchParameters(
                find.RequiredSearchParameters,
                searchDto,
                out bool missingRequired
            );

            if (missingRequired)
            {
                return CommandResult.Failure<IEntityObjectList>(
                    $"Missing required search parameter(s)."
                );
            }

            cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);
            IEntityObjectList list = GetMFUListImpl(
                objectContext,
                factory,
                find,
                userId,
                maxRows,
                searchDto,
                isRequiredSearch,
                cols
            );
            return CommandResult.Success(list);
        }

        /// <summary>
        /// Default MFU ordering sorts history rows by Count descending, so the most used come first
        /// and are the ones kept by the maxRows cap.
        /// </summary>
        protected override IEntityObjectList GetMFUListImpl(
            ObjectContext objectContext,
            Neo.Framework.ObjectFactory factory,
            ListFindControlBehavior find,
            Guid userId,
            int maxRows,
            FindControlSearchDto searchDto,
            bool isRequiredSearch,
            FindControlColumnsConfigDto cols
        )
        {
            PropertyComparer propComparer = new PropertyComparer("Count", SortDirection.Descending);

            IEntityObjectList list = GetMFUListWithCompareImpl(
                objectContext,
                factory,
                find,
                userId,
                maxRows,
                searchDto,
                isRequiredSearch,
                cols,
                new PropertyComparer[] { propComparer }
            );
            return list;
        }

        /// <summary>
        /// Shared by the MFU variants: loads the user's MFU rows in the given sort order, passes
        /// the Guid key of each as the in-list, and GetStoredProcedureData keeps matching results
        /// in that order, at most maxRows of them. Example: keys K1 to K5 with maxRows 3, where the
        /// procedure returned K1, K3, K4 and K5, gives K1, K3, K4.
        /// </summary>
        protected IEntityObjectList GetMFUListWithCompareImpl(
            ObjectContext objectContext,
            Neo.Framework.ObjectFactory factory,
            ListFindControlBehavior find,
            Guid userId,
            int maxRows,
            FindControlSearchDto searchDto,
            bool isRequiredSearch,
            FindControlColumnsConfigDto cols,
            PropertyComparer[] propertyComparerMFUList
        )
        {
            FetchSpecification<RelFindTableMFU> fsMFU = new FetchSpecification<RelFindTableMFU>();
            // Only the first 100 history rows are considered, so even with maxRows above 100 the
            // list holds at most 100 items.
            fsMFU.FetchLimit = 100;
            Qualifier mfuQual = CreateMFUQualifier(fsMFU, find, userId);
            fsMFU.Qualifier = mfuQual;

            // An empty comparer array leaves the fetch spec's default ordering; the array itself
            // must not be null.
            if (propertyComparerMFUList.Any())
            {
                fsMFU.SortOrderings = propertyComparerMFUList;
            }

            List<RelFindTableMFU> mfuList = objectContext.GetObjects<RelFindTableMFU>(fsMFU).ToList();
            IEntityObjectList mfuObjectList = GetStoredProcedureData(
                objectContext,
                factory,
                find,
                userId,
                searchDto,
                isRequiredSearch,
                cols,
                mfuList.Cast<IRelFindTableMostUsed>().Select(x => x.GetPrimaryKeyValue<Guid>()).ToList(),
                maxRows
            );

            // The hook runs after ordering and capping, so an override sees the final MFU rows.
            mfuObjectList = CustomListAction(objectContext, mfuObjectList);

            return mfuObjectList;
        }

        /// <summary>
        /// Limits history to this behavior and user and skips rows flagged Exclude; the values go
        /// in through the {0} and {1} placeholders of Qualifier.Format rather than being pasted
        /// into the text.
        /// </summary>
        protected override Qualifier CreateMFUQualifier(
            FetchSpecification fs,
            ListFindControlBehavior find,
            Guid userId
        )
        {
            Qualifier mfuQual = Qualifier.Format(
                "RelFindTableMFU.FindControlBehaviorUid={0} AND RelFindTableMFU.UserUid={1} AND RelFindTableMFU.Exclude=0",
                find.FindControlBehaviorUid,
                userId
            );
            return mfuQual;
        }

        /// <summary>
        /// Same selection as GetMFUListImpl, by Count descending and capped at maxRows, then
        /// re-sorted ascending by the PrimaryDisplayName column, so the cap picks the most used and
        /// the display order is alphabetical. Example: maxRows 2 with counts Zeta 9, Alpha 5, Beta
        /// 1 gives Alpha, Zeta; cols must be non-null for the final sort.
        /// </summary>
        protected override IEntityObjectList GetMFUAlphaListImpl(
            ObjectContext objectContext,
            Neo.Framework.ObjectFactory factory,
            ListFindControlBehavior find,
            Guid userId,
            int maxRows,
            FindControlSearchDto searchDto,
            bool isRequiredSearch,
            FindControlColumnsConfigDto cols
        )
        {
            PropertyComparer propComparer = new PropertyComparer("Count", SortDirection.Descending);

            IEntityObjectList list = GetMFUListWithCompareImpl(
                objectContext,
                factory,
                find,
                userId,
                maxRows,
                searchDto,
                isRequiredSearch,
                cols,
                new PropertyComparer[] { propComparer }
            );

            list.Sort(new PropertyComparer(cols.PrimaryDisplayName, SortDirection.Ascending));
            return list;
        }

        /// <summary>
        /// Mirrors the MFU entry point but reads RelFindTableMRU history newest first by
        /// LastModifiedDate, so the maxRows cap keeps the most recent entries; this path returns
        /// its list without calling CustomListAction.
        /// </summary>
        public override CommandResult<IEntityObjectList> GetMRUListEntityObjects(
            ObjectContext objectContext,
            Guid userId,
            int maxRows,
            FindControlSearchDto searchDto,
            out FindControlColumnsConfigDto cols
        )
        {
            cols = null;

            ListFindControlBehavior find = FindControlBehavior;
            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<IEntityObjectList>(
                    $"Cannot find BusienssObject for find table {find.Name}"
                );
            }

            Neo.Framework.ObjectFactory factory = GetObjectFactory(objectContext, find.BusinessObject);

            if (factory == null)
            {
                return CommandResult.Failure<IEntityObjectList>("Unable to create business object factory.");
            }

            bool isRequiredSearch = IsRequiredSearchParameters(
                find.RequiredSearchParameters,
                searchDto,
                out bool missingRequired
            );

            if (missingRequired)
            {
                return CommandResult.Failure<IEntityObjectList>(
                    $"Missing required search parameter(s)."
                );
            }

            cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);

            // MRU List  ////
            FetchSpecification<RelFindTableMRU> fsMRU = new FetchSpecification<RelFindTableMRU>();
            // As with MFU, at most 100 history rows feed the key list.
            fsMRU.FetchLimit = 100;
            Qualifier mruQual = CreateMRUQualifier(fsMRU, find, userId);
            PropertyComparer propComparerMRU = new PropertyComparer(
                "LastModifiedDate",
                SortDirection.Descending
            );
            fsMRU.Qualifier = mruQual;
            fsMRU.SortOrderings = new PropertyComparer[] { propComparerMRU };
            List<RelFindTableMRU> mruList = objectContext.GetObjects<RelFindTableMRU>(fsMRU).ToList();

            IEntityObjectList mruObjectList = GetStoredProcedureData(
                objectContext,
                factory,
                find,
                userId,
                searchDto,
                isRequiredSearch,
                cols,
                mruList.Cast<IRelFindTableMostUsed>().Select(x => x.GetPrimaryKeyValue<Guid>()).ToList(),
                maxRows
            );
            return CommandResult.Success(mruObjectList);
        }

        /// <summary>
        /// Same filter as CreateMFUQualifier, applied to the MRU table: non-excluded rows for this
        /// behavior and user.
        /// </summary>
        protected override Qualifier CreateMRUQualifier(
            FetchSpecification fs,
            ListFindControlBehavior find,
            Guid userId
        )
        {
            Qualifier mruQual = Qualifier.Format(
                "RelFindTableMRU.Exclude=0 AND RelFindTableMRU.FindControlBehaviorUid={0} AND RelFindTableMRU.UserUid={1}",
                find.FindControlBehaviorUid,
                userId
            );
            return mruQual;
        }

        /// <summary>
        /// Runs the search with no key list and -1 as the cap, so GetStoredProcedureData returns
        /// what the search fetch spec yields, up to 100 objects, and CustomListAction is then
        /// applied.
        /// </summary>
        public override CommandResult<IEntityObjectList> GetAllListEntityObjects(
            ObjectContext objectContext,
            Guid userId,
            int maxRows,
            FindControlSearchDto searchDto,
            out FindControlColumnsConfigDto cols
        )
        {
            cols = null;

            ListFindControlBehavior find = FindControlBehavior;
            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<IEntityObjectList>(
                    $"Cannot find BusienssObject for find table {find.Name}"
                );
            }

            Neo.Framework.ObjectFactory factory = GetObjectFactory(objectContext, find.BusinessObject);

            if (factory == null)
            {
                return CommandResult.Failure<IEntityObjectList>("Unable to create business object factory.");
            }

            bool isRequiredSearch = IsRequiredSearchParameters(
                find.RequiredSearchParameters,
                searchDto,
                out bool missingRequired
            );

            if (missingRequired)
            {
                return CommandResult.Failure<IEntityObjectList>(
                    $"Missing required search parameter(s)."
                );
            }

            cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);

            // ALL List ////
            IEntityObjectList allObjectList = GetStoredProcedureData(
                objectContext,
                factory,
                find,
                userId,
                searchDto,
                isRequiredSearch,
                cols,
                null,
                -1
            );

            allObjectList = CustomListAction(objectContext, allObjectList);
            return CommandResult.Success(allObjectList);
        }

        /// <summary>
        /// Looks up rows for ids the caller already chose; an empty search request and
        /// isRequiredSearch false are used, so the id list, the behavior settings and the user's
        /// security parameter shape the procedure call.
        /// </summary>
        public override CommandResult<FindControlResultDto> GetSelectedItems(
            ObjectContext objectContext,
            Guid userId,
            IEnumerable<Guid> selectedIds
        )
        {
            FindControlResultDto result = new FindControlResultDto();
            ListFindControlBehavior find = FindControlBehavior;

            if (find.BusinessObject == null)
            {
                return CommandResult.Failure<FindControlResultDto>(
                    $"Cannot find BusienssObject for find table {find.Name}"
                );
            }

            Neo.Framework.ObjectFactory factory = GetObjectFactory(objectContext, find.BusinessObject);

            if (factory == null)
            {
                return CommandResult.Failure<FindControlResultDto>(
                    $"Unable to create business object factory."
                );
            }

            // A null list fails here; an empty list passes no keys, and since the key filter is
            // still active it yields no rows.
            if (selectedIds == null)
            {
                return CommandResult.Failure<FindControlResultDto>($"Selected Id list not provided");
            }

            // Convert to FindControlColumnsConfigDto object
            FindControlColumnsConfigDto colConfig = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(
                find.ColumnsConfig
            );

            IEntityObjectList results = GetStoredProcedureData(
                objectContext,
                factory,
                find,
                userId,
                new FindControlSearchDto(),
                false,
                colConfig,
                selectedIds.ToList(),
                -1
            );

            // Rows come back in the order of selectedIds; an id the procedure did not return
            // is omitted.
            result.Rows = ConvertToJObject(results, colConfig);

            return CommandResult.Success(result);
        }

        /// <summary>
        /// Merges the request's additional parameters with one parameter per key in inListPKs,
        /// serializes them with the search and security parameters to XML, runs the procedure, then
        /// reads results back through the search fetch spec. With inListPKs null the fetched list
        /// is returned as is; otherwise it is rebuilt in key order, dropping keys with no result
        /// and stopping at maxRows unless maxRows is -1. cols must be non-null when inListPKs has
        /// entries.
        /// </summary>
        protected IEntityObjectList GetStoredProcedureData(
            ObjectContext objectContext,
            Neo.Framework.ObjectFactory factory,
            ListFindControlBehavior find,
            Guid userId,
            FindControlSearchDto searchDto,
            bool isRequiredSearch,
            FindControlColumnsConfigDto cols,
            List<Guid> inListPKs,
            int maxRows
        )
        {
            List<FindControlSearchParameterItemDto> additionalParameters =
                new List<FindControlSearchParameterItemDto>();

            // The null-conditional chain lets a null searchDto, a null wrapper or a null inner
            // list all fall back to the empty list.
            if (
                searchDto?.AdditionalSearchParameters?.AdditionalSearchParameters != null
                && searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Any()
            )
            {
                // ToList copies the request's items into a new list, so the key parameters added
                // next leave the caller's collection unchanged.
                additionalParameters = searchDto.AdditionalSearchParameters.AdditionalSearchParameters.ToList();
            }

            // Each key is added as its own item naming the primary-key column, so three keys add
            // three items with the same ColumnName and different Guid text values.
            inListPKs?.ForEach(guid =>
            {
                additionalParameters.Add(
                    new FindControlSearchParameterItemDto()
                    {
                        ColumnName = cols.PrimaryKey,
                        Value = guid.ToString()
                    }
                );
            });

            FindControlStoredProcedureSearchParameters spsp = CreateSearchParameters(
                find,
                searchDto
            );
            string xmlSpsp = SerializeParametersToXml(spsp);
            // The security parameters carry only the current user's id.
            FindControlSecurityParameters sp = new FindControlSecurityParameters { CurrentUserUid = userId };
            string xmlsp = SerializeParametersToXml(sp);

            string xmlAdditionalSearchParameters = SerializeParametersToXml(additionalParameters);

            // Arguments alternate parameter name and XML value; this call has to come before
            // GetLocalObjects below, which reads objects already held in the object context.
            objectContext.FetchEntityList(
                find.BusinessObject,
                "@XAdditionalSearchParameters",
                xmlAdditionalSearchParameters,
                "@XFindControlStoredProcedureSearchParameters",
                xmlSpsp,
                "@XFindControlSecurityParameters",
                xmlsp
            );

            cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);
            FetchSpecification fs = CreateSearchFetchSpec(find, factory, isRequiredSearch, cols, searchDto);
            // The local read is capped at 100 objects before any key filtering, so a key whose
            // object is not among those 100 is dropped.
            fs.FetchLimit = 100;

            IEntityObjectList list = objectContext.GetLocalObjects(fs);

            List<IEntityObject> maxRowsList = new List<IEntityObject>();
            if (inListPKs != null)
            {
                inListPKs.ForEach(pk =>
                {
                    // -1 means no cap; any other value stops adding once that many rows are
                    // collected. The return only ends this lambda call, so later keys are still
                    // visited but skipped.
                    if (maxRowsList.Count >= maxRows && maxRows != -1)
                    {
                        return;
                    }

                    // Keys are matched against the Guid primary key of each fetched object; a key
                    // with no match adds nothing.
                    IEntityObject childObject = list
                        .ToArray()
                        .ToList()
                        .FirstOrDefault(spObject => spObject.GetPrimaryKeyValue<Guid>() == pk);

                    if (childObject != null)
                    {
                        maxRowsList.Add(childObject);
                    }
                });

                // The fetched list is emptied and refilled, so the caller gets the same list
                // instance holding only the kept rows, in key order.
                list.Clear();

                maxRowsList.ForEach(x => list.Add(x));
            }

            return list;
        }
    }
}
