/*
 * Operations over EDD table requests, identified by a profile Guid or an app server name: adding
 * requests, checking and resetting a data-changed flag, saving and running cleanup stored
 * procedure names, and switching inactive status. Each method takes the ObjectContext first, and
 * ProcessDataChangedCheck returns a tuple that pairs a changed flag with an EDDResultStatusDto.
 */
using AppService.Core.Models.EventDrivenData;
using cyviRix.FrameworkBO.EventDrivenData;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.EventDrivenData
{
    public interface IEDDService
    {
        EDDResultStatusDto AddTableRequestEntry(ObjectContext objContext, TableModelTypes modelType, string appserverName, string filter);
        EDDResultStatusDto GetDataChangedStatus(ObjectContext objContext, System.Guid profileId);
        void ExecuteCleanupStoredProcedures(ObjectContext objContext, string appserverName);
        /// <summary>
        /// Returns the EDDTableRequest itself, not a bool.
        /// </summary>
        EDDTableRequest ProfileExists(ObjectContext objContext, System.Guid profileId);
        (bool dataChanged, EDDResultStatusDto result) ProcessDataChangedCheck(ObjectContext objContext, TableModelTypes modelType, object request, string appserverName);
        void RemoveCleanupStoredProcedures(ObjectContext objContext, string appserverName);
        void RemoveTableRequestEntries(ObjectContext objContext, string appserverName);
        void ResetDataChanged(ObjectContext objContext, System.Guid profileId);
        /// <summary>
        /// Returns bool, while the other cleanup-related methods return void.
        /// </summary>
        bool SaveStoredProcedureName(ObjectContext objContext, string appserverName, string storedProcedureName);
        void SetChangeDetected(ObjectContext objContext, System.Guid profileId);
        /// <summary>
        /// Two overloads: this one takes no profile Guid, and the next targets a single profileId.
        /// </summary>
        void UpdateEDDTableRequestInactiveStatus(ObjectContext objContext, bool inactive);
        void UpdateEDDTableRequestInactiveStatus(ObjectContext objContext, System.Guid profileId, bool inactive);
        EDDProductFeatures GetCurrentFeatures(ObjectContext objContext);
        bool IsFeatureInactive(ObjectContext objContext, TableModelTypes modelType);
    }
}
