/*
 * Declares one lookup that turns a string id into a Guid primary key, read through the given
 * ObjectContext.
 */
using System;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using FrameworkBO.Server.FindControl;

namespace FrameworkBO.Server.Interfaces.FindControl
{
    public interface IAllFindControlService
    {
        Guid GetPkFromId(ObjectContext oc, string id);
    }
}
