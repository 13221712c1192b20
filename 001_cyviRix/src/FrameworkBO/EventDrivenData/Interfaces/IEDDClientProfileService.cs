using System;
using System.Collections.Generic;
using AppService.Core.Models.EventDrivenData;
using FrameworkBO.EventDrivenData.ClientProfile;
using Neo.Core;

namespace FrameworkBO.EventDrivenData.Interfaces
{
    /// <summary>
    /// The app server's registry of API client profiles (a table and a filter each) that the table dependencies
    /// report data changes to.
    /// </summary>
    public interface IEDDClientProfileService
    {
        Guid AddClientProfile(Guid profileId, string tableName, string filter, string appserverName);
        List<EDDClientProfile> GetClientProfiles();
        EDDDataStatusDto GetDataChangedStatus(Guid profileId, string tableName, string criteria, string appserverName);
        void ReportDataChange(ObjectContext objContext, EDDChangeEventDetails changeDetails);
        EDDClientProfile GetClientProfile(Guid profileId);
        bool HasChanges(Guid profileId);
        int GetProfileCount();
        bool RemoveClientProfile(Guid profileId);
        void ResetDataChanged(Guid profileId);
        void UpdateClientProfileFilter(Guid profileId, string filter);
    }
}
