/*
 * Filters a find-control list of problem statuses. It returns a new list that keeps only
 * ListProblemStatus entries whose uid differs from the deleted-status system guid.
 */
using cyviRix.FrameworkBO.FindControl;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlProblemStatusService : FindControlBaseService
    {
        public FindControlProblemStatusService(ListFindControlBehavior findControlBehavior, AppService.Frameworks.Core.Mappers.IAutoTypeMapper<ListFindControlBehavior, AppService.Core.Models.FindControl.FindControlUIBehaviorDto> uiBehaviorMapper) : base(findControlBehavior, uiBehaviorMapper)
        {
        }

        /// <summary>
        /// Builds a fresh list instead of removing from the input, so the caller's list is left
        /// unchanged and the surviving items keep their order.
        /// </summary>
        public override IEntityObjectList CustomListAction(ObjectContext objectContext, IEntityObjectList list)
        {
            IEntityObjectList newList = new Neo.Framework.EntityObjectList<ListProblemStatus>();

            foreach (var item in list)
            {
                var problemStatus = item as ListProblemStatus;
                // Entries that are not ListProblemStatus fail the cast and are dropped, not passed
                // through.
                if (problemStatus != null)
                {
                    // Hard coded because the deleted ProblemStatus should not display in FindControl list
                    if (problemStatus.ProblemStatusUid != SystemGuid.ProblemDiagnosisStatusDeleted)
                    {
                        newList.Add(item);
                    }
                }
            }

            return newList;
        }
    }
}
