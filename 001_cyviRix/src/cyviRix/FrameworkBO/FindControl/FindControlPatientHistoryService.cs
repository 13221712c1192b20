/*
 * Find-control search over patient history rows, where several rows share a GroupingUid and only
 * the current one should be shown. Searches get extra conditions for active, current, undeleted
 * rows. When a selection is recorded in the MFU or MRU lists, the selected primary keys are first
 * turned into grouping ids. The MFU and MRU qualifiers then join on GroupingUid and
 * IsCurrentHistoryRow, so a recorded entry keeps matching whichever row of its group is current.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Neo.Framework;
using Neo.Core;
using Neo.Core.Qualifiers;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.FrameworkBO.FindControl
{
    public class FindControlPatientHistoryService : FindControlBaseService
    {
        public FindControlPatientHistoryService(ListFindControlBehavior findControlBehavior, 
            IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper) 
            : base(findControlBehavior, uiBehaviorMapper) { }

        protected override DynamicQualifier CreateSearchQualifier(ListFindControlBehavior find, bool isRequiredSearch, FindControlColumnsConfigDto cols, FindControlSearchDto searchDto)
        {
            var searchQualifier = base.CreateSearchQualifier(find, isRequiredSearch, cols, searchDto);

            AppendPatientHistorySearchParameters(searchQualifier);

            return searchQualifier;
        }

        protected void AppendPatientHistorySearchParameters(DynamicQualifier dq)
        {
            // Column names come from Address; the three conditions require no inactive date, the
            // current history row, and a row not marked deleted.
            dq.AppendCondition(Address.ColumnNames.InactiveDate, DynamicQualifier.ComparisonType.Equal, null);
            dq.AppendCondition(Address.ColumnNames.IsCurrentHistoryRow, DynamicQualifier.ComparisonType.Equal, true);
            dq.AppendCondition(Address.ColumnNames.IsDelete, DynamicQualifier.ComparisonType.Equal, false);
        }

        /// <summary>
        /// Turns selected primary keys into grouping ids. Returns null when the entity type does
        /// not implement IPatientHistoryItem, and that null is then passed on to the base update.
        /// </summary>
        private IList<Guid> GetGroupingIdsFromPk(ObjectContext objectContext, ListFindControlBehavior find, IList<Guid> selectedIds)
        {
            ObjectFactory objectFactory = GetObjectFactory(objectContext, find.BusinessObject);

            bool hasGroupingUid = (typeof(IPatientHistoryItem).IsAssignableFrom(objectFactory.EntityMap.ObjectType));
            if (!hasGroupingUid)
            {
                return null;
            }

            FetchSpecification fs = new FetchSpecification(objectFactory.EntityMap);
            DynamicQualifier dq = new DynamicQualifier();
            dq.AppendInCondition(objectFactory.EntityMap.PrimaryKeyColumns[0], selectedIds.ToList());
            // The type check above makes every 'as' cast succeed, so each list entry is a history
            // item.
            List<IPatientHistoryItem> historyList = objectFactory.Find(fs).ToArray().ToList().Select(x => x as IPatientHistoryItem).ToList();

            // Example: for ids A and B, where A's row has GroupingUid G1 and B matches no loaded
            // row, the result is [G1]. Unmatched ids and empty grouping ids are dropped, and two
            // ids sharing a group both yield that group.
            selectedIds = selectedIds.Select((Guid id) =>
            {
                var historyItem = historyList.FirstOrDefault(history => history.PK == id);
                return historyItem?.GroupingUid ?? Guid.Empty;
            }).Where(x => x != Guid.Empty).ToList();

            return selectedIds;
        }

        protected override void UpdateMFU(Neo.Core.ObjectContext objectContext, ListFindControlBehavior find, Guid userId, IEnumerable<Guid> selectedIds)
        {
            // The base MFU update receives grouping ids rather than row keys, which is what
            // CreateMFUQualifier joins on.
            selectedIds = GetGroupingIdsFromPk(objectContext, find, selectedIds.ToList());
            base.UpdateMFU(objectContext, find, userId, selectedIds);
        }

        protected override void UpdateMRU(Neo.Core.ObjectContext objectContext, ListFindControlBehavior find, Guid userId, IEnumerable<Guid> selectedIds)
        {
            selectedIds = GetGroupingIdsFromPk(objectContext, find, selectedIds.ToList());
            base.UpdateMRU(objectContext, find, userId, selectedIds);
        }

        /// <summary>
        /// Matches non-excluded MFU entries of this user whose Uid equals the row's GroupingUid,
        /// limited to current history rows. Entries are scoped by FindTableUid when one is set, and
        /// by the behavior uid otherwise.
        /// </summary>
        protected override Qualifier CreateMFUQualifier(FetchSpecification fs, ListFindControlBehavior find, Guid userId)
        {
            if (find.FindTableUid != Guid.Empty)
            {
                return Qualifier.Format(
                           "RelFindTableMFU.Exclude=0" +
                           string.Format(" AND RelFindTableMFU.FindTableUid='{0}'", find.FindTableUid) +
                           string.Format(" AND RelFindTableMFU.UserUid='{0}'", userId) +
                           " AND " + fs.EntityMap.TableName + ".GroupingUid=RelFindTableMFU.Uid" +
                           " AND " + fs.EntityMap.TableName + ".IsCurrentHistoryRow=1");
            }
            else
            {
                return Qualifier.Format(
                           "RelFindTableMFU.Exclude=0" +
                           string.Format(" AND RelFindTableMFU.FindControlBehaviorUid='{0}'", find.FindControlBehaviorUid) +
                           string.Format(" AND RelFindTableMFU.UserUid='{0}'", userId) +
                           " AND " + fs.EntityMap.TableName + ".GroupingUid=RelFindTableMFU.Uid" +
                           " AND " + fs.EntityMap.TableName + ".IsCurrentHistoryRow=1");
            }
        }

        /// <summary>
        /// Same join as CreateMFUQualifier but against RelFindTableMRU, with the same choice
        /// between FindTableUid and FindControlBehaviorUid.
        /// </summary>
        protected override Qualifier CreateMRUQualifier(FetchSpecification fs, ListFindControlBehavior find, Guid userId)
        {
            if (find.FindTableUid != Guid.Empty)
            {
                var newMruQualifier = Qualifier.Format(
                           "RelFindTableMRU.Exclude=0" +
                           string.Format(" AND RelFindTableMRU.FindTableUid='{0}'", find.FindTableUid) +
                           string.Format(" AND RelFindTableMRU.UserUid='{0}'", userId) +
                       " AND " + fs.EntityMap.TableName + ".GroupingUid=RelFindTableMRU.Uid" +
                       " AND " + fs.EntityMap.TableName + ".IsCurrentHistoryRow=1");
                return newMruQualifier;
            }
            else
            {
                Qualifier mruQualifier = Qualifier.Format(
                    "RelFindTableMRU.Exclude=0" +
                    string.Format(" AND RelFindTableMRU.FindControlBehaviorUid='{0}'", find.FindControlBehaviorUid) +
                    string.Format(" AND RelFindTableMRU.UserUid='{0}'", userId) +
                    " AND " + fs.EntityMap.TableName + ".GroupingUid=RelFindTableMRU.Uid" +
                    " AND " + fs.EntityMap.TableName + ".IsCurrentHistoryRow=1");

                return mruQualifier;
            }
        }
    }
}
