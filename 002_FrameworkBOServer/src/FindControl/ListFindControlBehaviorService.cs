/*
 * Filters the list editor's list of find control behaviors, keeping only those flagged
 * ShowInListEditor.
 */
using Neo.Core;
using Neo.Framework;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.FindControl;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.FindControl
{
    public class ListFindControlBehaviorService : FindControlBaseService
    {

        public ListFindControlBehaviorService(FindControlBaseServiceDependencies dependencies) : base(dependencies) { }

        /// <summary>
        /// Returns a new list in input order and leaves the input list unchanged; each item is cast
        /// to ListFindControlBehavior as it is read.
        /// </summary>
        public override IEntityObjectList CustomListAction(ObjectContext objectContext, IEntityObjectList list)
        {
            var viewableList = new EntityObjectList<ListFindControlBehavior>();
            foreach (ListFindControlBehavior item in list)
            {
                if (item.ShowInListEditor)
                {
                    viewableList.Add(item);
                }
            }
            return viewableList;
        }
    }
}
