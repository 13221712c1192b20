using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.EventDrivenData;

namespace FrameworkBO.EventDrivenData.Utils
{
    /// <summary>
    /// Helpers for event-driven data: parsing filters, extracting changes, mapping table names and
    /// model types, and toggling request inactivity.
    /// </summary>
    public static class EDDUtils
    {
        #region BL Utilities
        /// <summary>
        /// Generate the filter object based on the comma separated string. String is in the format: 
        /// ColumnName1 = ColumnValue1, ..., ColumnNameN = ColumnValueN
        /// </summary>
        public static List<EDDEntityDetail> CreateFilter(string criteria)
        {
            var filterList = new List<EDDEntityDetail>();

            if (!string.IsNullOrEmpty(criteria))
            {
                // Each part must hold an "="; a part without one makes the index 1 access throw.
                // Values themselves cannot contain commas. "A=1, B=2" yields (A,1) and (B,2).
                // Whitespace around "=" is kept.
                var colNameValueList = criteria.Split(",".ToCharArray()).ToList();
                colNameValueList = colNameValueList.Select(t => t.Trim()).ToList();
                foreach (var colNameValue in colNameValueList)
                {
                    EDDEntityDetail detail = new EDDEntityDetail(colNameValue.Split("=".ToCharArray())[0], colNameValue.Split("=".ToCharArray())[1]);
                    filterList.Add(detail);
                }
            }
            return filterList;
        }

        /// <summary>
        /// Generate the entity detail from the passed in entity object
        /// </summary>
        public static List<EDDEntityDetail> ExtractEntityDetails(object entity)
        {
            // The entity is treated as a wrapper: only its first reflected property is read, and
            // that object's properties become the details. Reflection does not guarantee property
            // order. A null property value throws at ToString.
            var entityDetailList = new List<EDDEntityDetail>();
            PropertyInfo[] typeInfo = entity.GetType().GetProperties();
            var objPropertyInfo = entity.GetType().GetProperty(typeInfo[0].Name);
            var objObjectInfo = objPropertyInfo.GetValue(entity);
            PropertyInfo[] objTypeInfo = objObjectInfo.GetType().GetProperties();
            foreach (var property in objTypeInfo)
            {
                EDDEntityDetail detail = new EDDEntityDetail(property.Name, property.GetValue(objObjectInfo).ToString());
                entityDetailList.Add(detail);
            }
            return entityDetailList;
        }

        /// <summary>
        /// This event is thrown when there is a new value added or changed. The event consists of the name of the 
        /// table and the values for that table. We use this event information to determine whether there is a data change
        /// for which client app has registered for
        /// </summary>
        public static EDDChangeEventDetails CreateDataChangeEventDetails(string tableName, object entity)
        {
            var entityDetailList = ExtractEntityDetails(entity);
            EDDChangeEventDetails changeEventDetail = new EDDChangeEventDetails(tableName, entityDetailList);
            return changeEventDetail;
        }

        /// <summary>
        /// Compares two lists of guids.
        /// </summary>
        /// <param name="firstList">first list of guids</param>
        /// <param name="secondList">second list of guids</param>
        /// <returns>true if the lists differ, false otherwise.</returns>
        public static bool CompareLists(List<Guid> firstList, List<Guid> secondList)
        {
            //check if they're different by using Except method which is a set operation, 
            //it will return an empty list if there is no difference.
            bool different = firstList.Except(secondList).ToList().Any() || secondList.Except(firstList).ToList().Any();
            return different;
        }

        /// <summary>
        /// Return the model type for the respective table name.
        /// </summary>
        public static TableModelTypes GetModelTypeFromTableName(string tableName)
        {
            TableModelTypes modelType = TableModelTypes.UndefinedModelType;

            if (!string.IsNullOrEmpty(tableName))
            {
                // The match ignores case. Only Appointment and Message are mapped; every other
                // name is UndefinedModelType.
                switch (tableName.ToUpper())
                {
                    case "APPOINTMENT":
                        modelType = TableModelTypes.AppointmentModelType;
                        break;
                    case "MESSAGE":
                        modelType = TableModelTypes.MessageModelType;
                        break;
                }
            }

            return modelType;
        }

        /// <summary>
        /// Return the table name as a string based on its model type enum passed in.
        /// </summary>
        /// <param name="modelType">TableModelType</param>
        /// <returns>String table name</returns>
        public static string GetTableNameFromModelType(TableModelTypes modelType)
        {
            // Model types other than Appointment and Message give an empty string.
            string tableName = string.Empty;
            switch (modelType)
            {
                case TableModelTypes.AppointmentModelType:
                    tableName = "Appointment";
                    break;
                case TableModelTypes.MessageModelType:
                    tableName = "Message";
                    break;
                default:
                    break;
            }
            return tableName;
        }

        public static bool IsGuidValid(Guid uid)
        {
            bool valid = uid != Guid.Empty;
            return valid;
        }

        /// <summary>
        /// Update the ProductInactive field in all tables in EDDTableRequest Table.
        /// </summary>
        public static void SetEDDProductInactiveStatus(ObjectContext objContext, bool isInactive)
        {
            var tableRequestFactory = new EDDTableRequestFactory(objContext);
            var tableRequests = tableRequestFactory.FindAllObjects();
            // SaveChanges runs only when at least one request exists.
            if (tableRequests.Count > 0)
            {
                // Update each rows status
                foreach (var request in tableRequests)
                {
                    request.Inactive = isInactive;
                }
                objContext.SaveChanges();
            }
        }

        /// <summary>
        /// Utility method to get the lpp xml value for product setting of Event Driven Data.
        /// </summary>
        /// <param name="objContext">objContext</param>
        /// <returns>LPP xml data</returns>
        public static string GetLPPXmlValue(ObjectContext objContext)
        {
            var lppFactory = new ListProductParameterFactory(objContext);
            var lppInfo = lppFactory.FindObject(SystemGuid.EDDProductParameter);
            // Assumes the product parameter row exists; FindObject returning null would throw
            // here.
            return lppInfo.XMLValue;
        }

        /// <summary>
        /// Update the ProductInactive field in all tables in EDDTableRequest Table based on the EDDProductFeatures values.
        /// </summary>
        public static void UpdateEDDTableRequestInactiveStatus(ObjectContext objContext, EDDProductFeatures features)
        {
            var tableRequestFactory = new EDDTableRequestFactory(objContext);
            var tableRequests = tableRequestFactory.FindAllObjects();
            if (tableRequests.Count > 0)
            {
                // Update each rows status
                foreach (var request in tableRequests)
                {
                    // TableModelType is stored as an int, hence the casts. Unlisted model types
                    // keep their current Inactive value.
                    switch (request.TableModelType)
                    {
                        case (int)TableModelTypes.AppointmentModelType:
                            request.Inactive = features.ProductInactive || features.AppointmentInactive;
                            break;
                        case (int)TableModelTypes.MessageModelType:
                            request.Inactive = features.ProductInactive || features.MessageInactive;
                            break;
                        default:
                            break;
                    }
                }
                objContext.SaveChanges();
            }
        }

        /// <summary>
        /// Utility method to get the EDD data back from database by the profile id
        /// </summary>
        /// <param name="objContext">ObjectContext</param>
        /// <param name="profileId">Guid of profile id</param>
        /// <returns>EDDTableRequest</returns>
        public static EDDTableRequest GetTableRequestEntryByProfileId(ObjectContext objContext, Guid profileId)
        {
            // An empty Guid returns null without querying the database.
            if (IsGuidValid(profileId))
            {
                var factory = new EDDTableRequestFactory(objContext);
                var tableReq = factory.FindFirst("ProfileUid={0}", profileId);
                return tableReq;
            }
            return null;
        }

        #endregion
    }
}
