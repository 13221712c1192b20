using AppService.Core.Models.EventDrivenData;
using FrameworkBO.EventDrivenData.Interfaces;
using FrameworkBO.EventDrivenData.Utils;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.EventDrivenData;
using cyviRix.FrameworkBO.EventDrivenData.Filters;
using cyviRix.FrameworkBO.EventDrivenData.Utils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace FrameworkBO.EventDrivenData.ClientProfile
{
    /// <summary>
    /// One connected client's subscription to changes on a single table. It starts in the
    /// DataIsStable state.
    /// </summary>
    public class EDDClientProfile
    {
        public EDDClientProfile(string tableName, string filter, Guid profileId, string appserverName)
        {
            this.AppserverName = appserverName;
            this.DataState = EDDDataStates.DataIsStable;
            this.Filter = filter;
            this.ProfileId = profileId;
            this.TableName = tableName;
        }

        /// <summary>
        /// Name of the app server that holds this client profile.
        /// </summary>
        public string AppserverName { get; set; }

        /// <summary>
        /// Property that indicates whether the data is changed or stable
        /// </summary>
        public EDDDataStates DataState { get; set; }

        /// <summary>
        /// Stable counts as changed too, so a new profile reports changes until ResetDataChanged
        /// sets it to DataIsRead.
        /// </summary>
        public bool DataChanged => DataState == EDDDataStates.DataChanged || DataState == EDDDataStates.DataIsStable;

        /// <summary>
        /// String representation for the filter
        /// </summary>
        public string Filter { get; set; }

        public string TableName { get; }
        public Guid ProfileId { get; }
    }

    /// <summary>
    /// An in-memory registry of client profiles keyed by profile id. It is per app server instance,
    /// and the name is derived from the server port.
    /// </summary>
    public class EDDClientProfileService : IEDDClientProfileService
    {
        #region private fields

        private ConcurrentDictionary<Guid, EDDClientProfile> clientProfiles;

        private string appserverName;

        #endregion

        #region constructor

        public EDDClientProfileService()
        {
            appserverName = $"PRMAppService{((ServerContext)ServerRuntimeContext.CurrentRuntimeContext).Port.ToString()}";
            clientProfiles = new ConcurrentDictionary<Guid, EDDClientProfile>();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Add a new api client profile with Filter settings.
        /// </summary>
        /// <returns>The Guid id of the api client profile</returns>
        public Guid AddClientProfile(Guid profileId, string tableName, string filter, string appserverName)
        {
            EDDClientProfile clientProfile = new EDDClientProfile(tableName, filter, profileId, appserverName);
            // A duplicate profileId keeps the existing profile, and the new filter is ignored. The
            // id is returned either way.
            clientProfiles.TryAdd(profileId, clientProfile);
            return profileId;
        }

        /// <summary>
        /// Get all client profiles
        /// </summary>
        /// <returns>Client profile list</returns>
        public List<EDDClientProfile> GetClientProfiles()
        {
            return clientProfiles.Values.ToList();
        }

        /// <summary>
        /// Delegate method to get the data status, which will return the data status object.
        /// </summary>
        /// <returns>EDD Data Status object</returns>
        public AppService.Core.Models.EventDrivenData.EDDDataStatusDto GetDataChangedStatus(Guid profileId, string tableName, string criteria, string appserverName)
        {
            // An unknown or empty profile id returns a default status object. The tableName,
            // criteria and appserverName parameters are not used.
            AppService.Core.Models.EventDrivenData.EDDDataStatusDto dataStatus = new AppService.Core.Models.EventDrivenData.EDDDataStatusDto();

            // Step 1.1: Retrieve the client record that has all the profileId and the filter associated with it
            EDDClientProfile clientProfile = GetClientProfile(profileId);

            if (clientProfile != null)
            {
                dataStatus.ProfileId = clientProfile.ProfileId;
                dataStatus.DataState = clientProfile.DataState;
            }
            return dataStatus;
        }

        /// <summary>
        /// Event handler thats call here to report any data change. It will update EDDTableRequest 
        /// with any changes detected for a specific Model Type.
        /// </summary>
        /// <param name="changeDetails">Details of all the changes in the table</param>
        public void ReportDataChange(ObjectContext objContext, EDDChangeEventDetails changeDetails)
        {
            //Step 1: Get all the clients that has filter applied to the tablemodeltype.
            bool dataChanged = false;
            var eddTableRequestFactory = new EDDTableRequestFactory(objContext);

            // Matches by exact, case-sensitive table name.
            var matchingClients = clientProfiles.Where(x => x.Value.TableName == changeDetails.TableName);

            foreach (var item in matchingClients)
            {
                // Looks up the model type by feature table name. With no match, the default key
                // falls through the switch and leaves dataChanged unchanged.
                var tableType = EDDDefinitions.ModelTypeFeature.FirstOrDefault(x => x.Value == item.Value.TableName).Key;

                // dataChanged is declared outside the loop, so a client whose type matches no case
                // inherits the previous client's result.
                switch (tableType)
                {
                    case TableModelTypes.AppointmentModelType:
                        var apptFilter = new EDDAppointmentQueueFilter(item.Value.Filter);
                        dataChanged = apptFilter.IsDataEventApplyToFilter(changeDetails, null);
                        break;
                    case TableModelTypes.MessageModelType:
                        var messageFilter = new EDDMessageFilter(item.Value.Filter);
                        dataChanged = messageFilter.IsDataEventApplyToFilter(changeDetails, objContext);
                        break;
                    case TableModelTypes.HospitalRoundModelType:
                        var hospitalRoundFilter = new EDDHospitalRoundFilter(item.Value.Filter);
                        dataChanged = hospitalRoundFilter.IsDataEventApplyToFilter(changeDetails, null);
                        break;
                    case TableModelTypes.VisitModelType:
                        var visitNoteFilter = new EDDVisitNoteFilter(item.Value.Filter);
                        dataChanged = visitNoteFilter.IsDataEventApplyToFilter(changeDetails, objContext);
                        break;
                }

                // Step 1.2: Notify the client that has the same model type about data change event
                if (dataChanged)
                {
                    // Step 1.2.1: Update the record to indicate that data is changed and needs to run the underlying query without the filter to get the changes into a cached object.
                    item.Value.DataState = EDDDataStates.DataChanged;

                    // Check if the client already exists in Database
                    var eddTableRequest = eddTableRequestFactory.FindFirst("ProfileUid={0}", item.Value.ProfileId);
                    // The in-memory state is flagged even when no database row exists. The
                    // database flag is persisted with one SaveChanges per matching client.
                    if (eddTableRequest != null)
                    {
                        Logging.LogMessage(Logging.MyLogger, "EDData: Data change detected for ProfileId = " + item.Value.ProfileId + " on " + appserverName);
                        // Update the record to indicate that data is changed
                        eddTableRequest.ChangeDetected = true;
                        objContext.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the client profile info given the id of the profile.
        /// </summary>
        public EDDClientProfile GetClientProfile(Guid profileId)
        {
            EDDClientProfile eddClientProfile = null;

            // Guid.Empty is never looked up and yields null.
            if (EDDUtils.IsGuidValid(profileId))
            {
                clientProfiles.TryGetValue(profileId, out eddClientProfile);
            }

            return eddClientProfile;
        }

        /// <summary>
        /// Checks if a specified client has new data change.
        /// </summary>
        /// <param name="profileId">Client's profile id</param>
        /// <returns>True if client is changed, false otherwise or client id not found</returns>
        public bool HasChanges(Guid profileId)
        {
            bool hasChanges = false;

            //check if there's a profile for the specified profileId
            //if there is, then assign the dataChange result
            EDDClientProfile clientProfile;
            if (clientProfiles.TryGetValue(profileId, out clientProfile))
            {
                // This returns true for stable as well as changed states; only DataIsRead gives
                // false.
                hasChanges = clientProfile.DataChanged;
            }

            return hasChanges;
        }

        /// <summary>
        /// Returns the number of client profiles
        /// </summary>
        /// <returns>An integer representing the number of client profiles</returns>
        public int GetProfileCount()
        {
            int count = clientProfiles.Count();
            return count;
        }

        /// <summary>
        /// Removes a client's profile given their unique id.
        /// </summary>
        /// <param name="profileId">Client's profile identifier</param>
        /// <returns>True if profile removed, false otherwise or if client's profile is not found.</returns>
        public bool RemoveClientProfile(Guid profileId)
        {
            bool removed = false;

            EDDClientProfile removeClientProfile = null;
            // Returns false when the id is not registered.
            removed = clientProfiles.TryRemove(profileId, out removeClientProfile);

            return removed;
        }

        /// <summary>
        /// Resets the data state (used after client got the new data)
        /// </summary>
        public void ResetDataChanged(Guid profileId)
        {
            //check if there's a profile for the specified profileId
            //if there is, then reset the data change to false to indicate that the new data is read.
            EDDClientProfile clientProfile;
            if (clientProfiles.TryGetValue(profileId, out clientProfile))
            {
                // Marking the profile DataIsRead is what makes HasChanges false until the next
                // matching change.
                clientProfile.DataState = EDDDataStates.DataIsRead;
            }
        }

        /// <summary>
        /// Updates a client profile's filter given the id and new filter string
        /// </summary>
        public void UpdateClientProfileFilter(Guid profileId, string filter)
        {
            EDDClientProfile eddClientProfile;
            if (clientProfiles.TryGetValue(profileId, out eddClientProfile))
            {
                eddClientProfile.Filter = filter;
            }
        }
        #endregion

        #region private methods
        #region Event evaluation methods

        private bool CompareDataChangeToMessageFilter(ObjectContext objContext, EDDChangeEventDetails changeDetails, string filterJSON)
        {
            bool dataChanged = false;
            // The filter arrives as JSON, while the criteria come from the ListFilter row's XML.
            var filter = filterJSON.ConvertFromJSON<EDDMessageFilter>();

            var doc = new XmlDocument();
            var listFilterFactory = new ListFilterFactory(objContext);
            var listFilter = listFilterFactory.FindObject(filter.GetFilterValues().FilterId);
            if (listFilter != null)
            {
                XmlNode controlElement = null;
                // Criteria are stored as a sequence of Control elements, so they are wrapped in a
                // root for parsing.
                doc.LoadXml("<Controls>" + listFilter.Criteria + "</Controls>");
                bool strikeOut = false;

                var msgTypeUid = Guid.Empty;
                var msgSubTypeUid = Guid.Empty;
                var msgUrgencyUid = Guid.Empty;
                var msgStatusUid = Guid.Empty;
                var personUid = Guid.Empty;

                var messageTypeValue = changeDetails.EntityDetails.FirstOrDefault(x => x.ColumnName == "MessageTypeUid");
                if (messageTypeValue != null)
                {
                    // Each column value must be a valid Guid string, or the Guid constructor
                    // throws.
                    msgTypeUid = new Guid(messageTypeValue.ColumnValue);
                }

                var messageSubTypeValue = changeDetails.EntityDetails.FirstOrDefault(x => x.ColumnName == "MessageSubTypeUid");
                if (messageSubTypeValue != null)
                {
                    msgSubTypeUid = new Guid(messageSubTypeValue.ColumnValue);
                }

                var messageUrgencyValue = changeDetails.EntityDetails.FirstOrDefault(x => x.ColumnName == "MessageUrgencyUid");
                if (messageUrgencyValue != null)
                {
                    msgUrgencyUid = new Guid(messageUrgencyValue.ColumnValue);
                }

                var statusValue = changeDetails.EntityDetails.FirstOrDefault(x => x.ColumnName == "MessageStatusUid");
                if (statusValue != null)
                {
                    msgStatusUid = new Guid(statusValue.ColumnValue);
                }

                var personDetail = changeDetails.EntityDetails.FirstOrDefault(x => x.ColumnName == "PersonUid");
                if (personDetail != null)
                {
                    personUid = new Guid(personDetail.ColumnValue);
                }

                var messageObjectGuid = changeDetails.EntityDetails.FirstOrDefault(x => x.ColumnName == "MessageGuid");
                if (messageObjectGuid != null)
                {
                    controlElement = doc.SelectSingleNode("//Control[@Name='_checkBoxStrikeOut']");
                    if (controlElement != null)
                    {
                        strikeOut = controlElement.Attributes["Value"].Value.ToLower() == "true" ? true : false;
                    }
                }
            }
            return dataChanged;
        }

        private string GetFilterFieldValue(ObjectContext objContext, Guid filterUid, string controlName)
        {
            var listFilterFactory = new ListFilterFactory(objContext);
            var listFilter = listFilterFactory.FindObject(filterUid);
            if (listFilter != null)
            {
                var doc = new XmlDocument();
                doc.LoadXml("<Controls>" + listFilter.Criteria + "</Controls>");
                // The control name is spliced into the XPath literal, so a name containing an
                // apostrophe breaks the query.
                var controlElement = doc.SelectSingleNode("//Control[@Name='" + controlName + "']");
                if (controlElement != null)
                {
                    // Assumes the matched control carries a Guid attribute; null is returned when
                    // the filter or control is missing.
                    return controlElement.Attributes["Guid"].Value;
                }
            }
            return null;
        }
        #endregion
        #endregion
    }
}
