/*
 * Declares merging one business object item into another. The original and new items are given by
 * uid and name, together with the user uid, the machine name and a cache machine uid to exclude.
 * The bool reports the outcome and mergeMessage carries the text.
 */
using System;
using AppService.Core.Models.FND.Metric;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Util.ImportExport;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Merge;

namespace FrameworkBO.Server.Interfaces.Merge
{
    public interface IMergeService
    {
        bool MergeItem(string businessObject, Guid originalUid, string originalName, Guid newUid, string newName, Guid userUid, string machineName, Guid cacheMachineUidToExclude, out string mergeMessage);
    }
}
