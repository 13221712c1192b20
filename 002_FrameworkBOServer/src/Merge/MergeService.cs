/*
 * Wraps the framework merge of one business-object item into another and turns its outcome into a
 * success flag plus a user-facing message; exceptions from the merge are logged with both items'
 * identifiers and reported as false instead of being thrown.
 */
using System;
using AppService.Core.Models.FND.Metric;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Merge;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Util.ImportExport;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Merge
{
    public class MergeService : IMergeService
    {
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly cyviRix.FrameworkBO.Util.ImportExport.IMerge _merge;

        public MergeService(IAppServerDbContext appServerDbContext, cyviRix.FrameworkBO.Util.ImportExport.IMerge merge)
        {
            _appServerDbContext = appServerDbContext;

            _merge = merge;

        }

        /// <summary>
        /// Returns the merge result. On success, mergeMessage says the original item was deleted;
        /// on a false result or an exception, it says the item could not be merged and deleted. The
        /// merge runs against the DBContext of the injected IAppServerDbContext.
        /// </summary>
        public bool MergeItem(string businessObject,
                Guid originalUid,
                string originalName,
                Guid newUid,
                string newName,
                Guid userUid,
                string machineName,
                Guid cacheMachineUidToExclude,
                out string mergeMessage)
        {
            // Assigned before the try so the out parameter has a value on every path.
            mergeMessage = string.Empty;
            var mergeSuccess = false;
            try
            {
                mergeSuccess = _merge.MergeItem(_appServerDbContext.DBContext, businessObject, originalUid, originalName,
                    newUid, newName, userUid, machineName, cacheMachineUidToExclude);

                // The success message is set only when _merge returns true.
                mergeMessage = mergeSuccess
                    ? $"\"{originalName}\" was deleted successfully."
                    : $"Unable to merge and delete item \"{originalName}\".";
            }
            catch (Exception ex)
            {
                // The log text names both items and the table, then appends the exception message
                // when it is non-empty, followed by the full exception text.
                var legacyDetailMsg =
                    $"MergeService.MergeItem:  Unable to merge originalUid:{originalUid}, originalName:{originalName} into newUid:{newUid}, newName:{newName} for table {businessObject}.";
                if (!string.IsNullOrEmpty(ex.Message))
                    legacyDetailMsg += Environment.NewLine + "ERROR: " + ex.Message;
                legacyDetailMsg += Environment.NewLine + ex;
                Logging.LogError(Logging.MyAppLogger, legacyDetailMsg, ex);

                // Callers get the same message as for a false result; the exception detail goes
                // only to the log.
                mergeMessage = $"Unable to merge and delete item \"{originalName}\".";
                mergeSuccess = false;
            }
            return mergeSuccess;
        }
    }
}
