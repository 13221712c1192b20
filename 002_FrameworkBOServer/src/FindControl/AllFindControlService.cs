/*
 * Resolves a find control's Id string to its Uid through the ViewAllFindControl view, returning
 * Guid.Empty when no row matches.
 */
using System;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using FrameworkBO.Server.Interfaces.FindControl;

namespace FrameworkBO.Server.FindControl
{
    public class AllFindControlService:IAllFindControlService
    {
        public Guid GetPkFromId(ObjectContext oc, string id)
        {
            var temp = (ViewAllFindControl)new ViewAllFindControlFactory(oc).FindFirst("Id = {0}", id);
            return temp?.Uid ?? Guid.Empty;
        }
    }
}
