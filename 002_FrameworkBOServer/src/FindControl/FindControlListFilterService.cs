/*
 * Filters a fetched list of list filters down to those whose UserPRMUid is empty or belongs to the
 * current user. The foreach casts each element to ListFilter, so the input list must hold only
 * ListFilter objects.
 */
using System;
using AppService.Core.Models.FindControl;
using FrameworkBO.Server.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using Newtonsoft.Json;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlListFilterService : FindControlBaseService
    {
        public FindControlListFilterService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        public override IEntityObjectList CustomListAction(ObjectContext objectContext, IEntityObjectList list)
        {
            EntityObjectList<ListFilter> returnlist = new EntityObjectList<ListFilter>();
            foreach (ListFilter b in list)
            {
                if (b.UserPRMUid == Guid.Empty || b.UserPRMUid == _currentUserContext.CurrentUser.UserId)
                {
                    returnlist.Add(b);
                }
            }
            return returnlist;
        }
    }
}
