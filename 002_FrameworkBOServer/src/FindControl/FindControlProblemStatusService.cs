/*
 * Post-processes a problem status list. It drops items that are not ListProblemStatus and items
 * that carry the deleted problem/diagnosis status, and keeps the order of the rest.
 */
using AppService.Core.Models.FindControl;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlProblemStatusService : FindControlBaseService
    {
        public FindControlProblemStatusService(
            FindControlBaseServiceDependencies dependencies
        ) : base(dependencies)
        {
        }

        public override IEntityObjectList CustomListAction(ObjectContext objectContext, IEntityObjectList list)
        {
            var consolidatedListItems = new EntityObjectList<ListProblemStatus>();

            foreach (var item in list)
            {
                var listItem = item as ListProblemStatus;

                // The `as` cast yields null for other item types, so those items are skipped
                // without an error.
                if (listItem != null && listItem.ProblemStatusUid != SystemGuid.ProblemDiagnosisStatusDeleted)
                {
                    consolidatedListItems.Add(listItem);
                }
            }

            return consolidatedListItems;
        }
    }
}
