/*
 * Declares permission checks for a ListFindControlBehavior. It covers a DTO of system-level
 * permissions and a check on whether one item may be deleted.
 */
using System;
using System.Linq;
using Neo.Core;
using Neo.Framework;
using AppService.Core.Exceptions;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using AppService.Core.Services.Users;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Security;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FrameworkBO.Server.FindControl;

namespace FrameworkBO.Server.Interfaces.FindControl
{
    public interface IFindControlSystemPermissionsService
    {
        FindControlSystemPermissionsDto GetSystemPermissions(ListFindControlBehavior find);
        /// <summary>
        /// The bool answers whether itemId may be deleted, and deleteMessage carries the
        /// accompanying text. This check needs an ObjectContext, while GetSystemPermissions works
        /// from the behavior alone.
        /// </summary>
        bool IsDeleteAllowed(ObjectContext oc, ListFindControlBehavior find, Guid itemId, out string deleteMessage);
    }
}
