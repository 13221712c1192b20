/*
 * Find control for patient history items. Searches keep only active, current, non-deleted history
 * rows. Before most-frequently and most-recently used lists are updated, the selected primary keys
 * are turned into grouping ids. The MFU and MRU qualifiers then match those grouping ids against
 * the current history row. The lookup table is keyed by FindTableUid when that is set, and by the
 * behavior uid otherwise.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FindControl;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using System.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlPatientHistoryService : FindControlBaseService
    {
        public FindControlPatientHistoryService(
            FindControlBaseServiceDependencies dependencies
            ) : base(dependencies)
        {
        }

        protected override DynamicQualifier CreateSearchQualifier(
            ListFindControlBehavior find,
            bool isRequiredSearch,
            FindControlColumnsConfigDto cols,
            FindControlSearchDto searchDto,
            IEntityMap entityMap
        )
        {
            var dq = base.CreateSearchQualifier(find, isRequiredSearch, cols, searchDto, entityMap);
            AppendPatientHistorySearchParameters(dq);

            return dq;
        }

        protected void AppendPatientHistorySearchParameters(DynamicQualifier dq)
        {
            // Keeps rows that have no InactiveDate, are marked as the current history row, and are
            // not flagged deleted.
            dq.AppendCondition("InactiveDate", DynamicQualifier.ComparisonType.Equals, null);
            dq.AppendCondition("IsCurrentHistoryRow", DynamicQualifier.ComparisonType.Equals, true);
            dq.AppendCondition("IsDelete", DynamicQualifier.ComparisonType.Equals, false);
        }

        /// <summary>
        /// Returns null, without querying, when the business object type doesn't implement
        /// IPatientHistoryItem.
        /// </summary>
        private IList<Guid> GetGroupingIdsFromPk(ObjectContext objectContext, ListFindControlBehavior find, IList<Guid> selectedIds)
        {
            var factory = GetObjectFactory(objectContext, find.BusinessObject);

            var notPatientHistoryItem = !typeof(IPatientHistoryItem).IsAssignableFrom(factory.EntityMap.ObjectType);
            if (notPatientHistoryItem)
                return null;

            var fs = new FetchSpecification(factory.EntityMap);
            var dq = new DynamicQualifier();
            dq.AppendInCondition(factory.EntityMap.PrimaryKeyColumns[0], selectedIds.ToList());
            var list = factory.Find(fs).ToArray().ToList();
            var historyList = list.Select(x => x as IPatientHistoryItem).ToList();

            // Each selected id is matched by PK against the loaded items. Ids with no match, or
            // with an empty GroupingUid, are dropped. Order and duplicates follow selectedIds; for
            // example, [a, b, a], where only a loads with grouping g, gives [g, g].
            var groupingIds = selectedIds
                .Select(id => historyList.FirstOrDefault(history => history.PK == id)?.GroupingUid ?? Guid.Empty)
                .Where(x => x != Guid.Empty)
                .ToList();

            return groupingIds;
        }

        protected override void UpdateMFU(
            ObjectContext objectContext,
            ListFindControlBehavior find,
            Guid userId,
            IEnumerable<Guid> selectedIds
        )
        {
            // Usage is recorded against grouping ids, so every history row of one item shares a
            // single MFU entry.
            selectedIds = GetGroupingIdsFromPk(objectContext, find, selectedIds.ToList());
            base.UpdateMFU(objectContext, find, userId, selectedIds);
        }

        protected override void UpdateMRU(
            ObjectContext objectContext,
            ListFindControlBehavior find,
            Guid userId,
            IEnumerable<Guid> selectedIds
        )
        {
            selectedIds = GetGroupingIdsFromPk(objectContext, find, selectedIds.ToList());
            base.UpdateMRU(objectContext, find, userId, selectedIds);
        }

        /// <summary>
        /// A non-empty FindTableUid takes precedence over the behavior uid. Both forms skip
        /// excluded rows, filter by the user, and link the entity table's GroupingUid to
        /// RelFindTableMFU.Uid for the current history row only.
        /// </summary>
        protected override Qualifier CreateMFUQualifier(FetchSpecification fs,
            ListFindControlBehavior find,
            Guid userId)
        {
            if (find.FindTableUid != Guid.Empty)
            {
                return Qualifier.Format(
                    "RelFindTableMFU.Exclude=0" +
                    $" AND RelFindTableMFU.FindTableUid='{find.FindTableUid}'" +
                    $" AND RelFindTableMFU.UserUid='{userId}'" +
                    " AND " + fs.EntityMap.TableName +
                    ".GroupingUid=RelFindTableMFU.Uid AND " +
                    fs.EntityMap.TableName + ".IsCurrentHistoryRow=1");
            }

            return Qualifier.Format(
                "RelFindTableMFU.Exclude=0" +
                $" AND RelFindTableMFU.FindControlBehaviorUid='{find.FindControlBehaviorUid}'" +
                $" AND RelFindTableMFU.UserUid='{userId}'" +
                " AND " + fs.EntityMap.TableName +
                ".GroupingUid=RelFindTableMFU.Uid AND " +
                fs.EntityMap.TableName + ".IsCurrentHistoryRow=1");
        }

        /// <summary>
        /// Mirrors the MFU qualifier against RelFindTableMRU, with the same FindTableUid
        /// precedence.
        /// </summary>
        protected override Qualifier CreateMRUQualifier(FetchSpecification fs,
            ListFindControlBehavior find,
            Guid userId)
        {
            if (find.FindTableUid != Guid.Empty)
            {
                return Qualifier.Format(
                    "RelFindTableMRU.Exclude=0" +
                    $" AND RelFindTableMRU.FindTableUid='{find.FindTableUid}'" +
                    $" AND RelFindTableMRU.UserUid='{userId}'" +
                    " AND " + fs.EntityMap.TableName +
                    ".GroupingUid=RelFindTableMRU.Uid" +
                    " AND " + fs.EntityMap.TableName + ".IsCurrentHistoryRow=1");
            }

            return Qualifier.Format(
                "RelFindTableMRU.Exclude=0" +
                $" AND RelFindTableMRU.FindControlBehaviorUid='{find.FindControlBehaviorUid}'" +
                $" AND RelFindTableMRU.UserUid='{userId}'" +
                " AND " + fs.EntityMap.TableName +
                ".GroupingUid=RelFindTableMRU.Uid" +
                " AND " + fs.EntityMap.TableName + ".IsCurrentHistoryRow=1");
        }
    }
}
