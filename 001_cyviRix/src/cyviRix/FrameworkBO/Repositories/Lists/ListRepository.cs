/*
 * Reads message lookup lists. Each query runs in its own named default context and is fully
 * materialised with ToList before that context is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Repositories;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.MobileNeo;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Lists
{
    public class ListRepository : RepositoryBase, IListRepository
    {
        public ListRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        public IEnumerable<ListMessageSubType> GetMessageSubTypes(Guid? messageTypeId)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("ListRepository.GetMessageSubTypes"))
            {
                // With a type id, only that type's sub-types are fetched; without one, every
                // sub-type is returned. Both are sorted by name.
                var subTypes = messageTypeId.HasValue
                    ? new ListMessageSubTypeFactory(objectContext).Find("MessageTypeUid = {0}", messageTypeId.Value)
                    : new ListMessageSubTypeFactory(objectContext).FindAllObjects();
                return subTypes.OrderBy(subType => subType.Name).ToList();
            }
        }

        public IEnumerable<ListMessageUrgency> GetMessageUrgencies(bool activeOnly, int urgencyLimit = -1)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("ListRepository.GetMessageUrgencies"))
            {
                IEnumerable<ListMessageUrgency> urgencies = new ListMessageUrgencyFactory(objectContext).FindAllObjects()
                    .Where(urgency => !activeOnly || !urgency.Inactive)
                    .OrderBy(urgency => urgency.DisplayOrder);
                // A limit of zero or less, including the default -1, means no limit. For example,
                // 3 keeps the first three by display order, after inactive ones are dropped when
                // activeOnly is true.
                return (urgencyLimit > 0 ? urgencies.Take(urgencyLimit) : urgencies).ToList();
            }
        }
    }
}
