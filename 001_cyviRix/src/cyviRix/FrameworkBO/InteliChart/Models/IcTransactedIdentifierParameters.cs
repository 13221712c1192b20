using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// This is to set parameters for sending to TransactedIdentifierQueue
    /// </summary>
    public class IcTransactedIdentifierParameter
    {
        /// <summary>
        /// The table name is passed through as given and is never checked here.
        /// </summary>
        public string TableName { get; set; }


        /// <summary>
        /// r.TransactedIdentifier.ForeignObjectId = ForeignObjectUId.InteliChartIPersonId;
        /// This needs to be provided as the number that Response will need to look up in TransactedIdentifier API.
        /// TransactedIdentifier.ForeignObjectId = 1; (IC PersonId)
        /// </summary>
        public Guid ForeignObjectUid { get; set; } = Guid.Empty;

        /// <summary>
        ///  Service needs to know what to compare when a new item has been updated. This is because IC has no information inside Fa.
        ///  r.TransactedIdentifier.DeleteByObjectId = OBJ_PersonId
        ///  This is compared to objectKeyUid
        ///  Condition Service: var deleteQueueObjectkey = Rec["ObjectKeyUid"];
        ///  If 1 :     delete r from dbo.TransactedIdentifier r where r.ForeignObjectId = 1 and r.DeleteByObjectId = @objectKeyUid  (PersonId)
        ///  If 3 :     delete r from dbo.TransactedIdentifier r where r.ForeignObjectId = 3 and r.DeleteByObjectId = @objectKeyUid (AppointmentID)
        /// </summary>
        public Guid DeleteByObjectUid { get; set; } = Guid.Empty;
    }

    /// <summary>
    /// Wrapper for one or more IcTransactedIdentifierUid creation parameters.
    /// </summary>
    public class IcTransactedIdentifierParameters
    {
        /// <summary>
        /// The API name of the call the identifiers belong to, for example "SaveFamilyHistory".
        /// </summary>
        public string ApiName { get; set; }

        /// <summary>
        /// Creates one entry with DeleteByObjectUid left as Guid.Empty, so the entry is found by
        /// its foreign object id.
        /// </summary>
        public static IcTransactedIdentifierParameters CreateWithForeignObjectUid(string apiName, string tableName, Guid foreignObjectUid)
        {
            return new IcTransactedIdentifierParameters
            {
                ApiName = apiName,
                Parameters = new List<IcTransactedIdentifierParameter>
                {
                    new()
                    {
                        TableName = tableName,
                        ForeignObjectUid = foreignObjectUid,
                        DeleteByObjectUid = Guid.Empty
                    }
                }
            };
        }

        /// <summary>
        /// Creates one entry with ForeignObjectUid left as Guid.Empty, so the entry is found by its
        /// delete-by object id.
        /// </summary>
        public static IcTransactedIdentifierParameters CreateWithDeleteByObjectUid(string apiName, string tableName, Guid deleteByObjectUid)
        {
            return new IcTransactedIdentifierParameters
            {
                ApiName = apiName,
                Parameters = new List<IcTransactedIdentifierParameter>
                {
                    new()
                    {
                        TableName = tableName,
                        ForeignObjectUid = Guid.Empty,
                        DeleteByObjectUid = deleteByObjectUid
                    }
                }
            };
        }

        /// <summary>
        /// Two-table version. The entries keep their argument order: tableName1 comes first.
        /// </summary>
        public static IcTransactedIdentifierParameters CreateWithForeignObjectUid(string apiName, string tableName1, Guid foreignObjectUid1, string tableName2, Guid foreignObjectUid2)
        {
            return new IcTransactedIdentifierParameters
            {
                ApiName = apiName,
                Parameters = new List<IcTransactedIdentifierParameter>
                {
                    new()
                    {
                        TableName = tableName1,
                        ForeignObjectUid = foreignObjectUid1,
                        DeleteByObjectUid = Guid.Empty
                    },
                    new()
                    {
                        TableName = tableName2,
                        ForeignObjectUid = foreignObjectUid2,
                        DeleteByObjectUid = Guid.Empty
                    }
                }
            };
        }

        /// <summary>
        /// Two-table delete-by version. The entries keep their argument order.
        /// </summary>
        public static IcTransactedIdentifierParameters CreateWithDeleteByObjectUid(string apiName, string tableName1, Guid deleteByObjectUid1, string tableName2, Guid deleteByObjectUid2)
        {
            return new IcTransactedIdentifierParameters
            {
                ApiName = apiName,
                Parameters = new List<IcTransactedIdentifierParameter>
                {
                    new()
                    {
                        TableName = tableName1,
                        ForeignObjectUid = Guid.Empty,
                        DeleteByObjectUid = deleteByObjectUid1
                    },
                    new()
                    {
                        TableName = tableName2,
                        ForeignObjectUid = Guid.Empty,
                        DeleteByObjectUid = deleteByObjectUid2
                    }
                }
            };
        }

        /// <summary>
        /// Starts empty; every factory here replaces it with a list of one or two entries.
        /// </summary>
        public List<IcTransactedIdentifierParameter> Parameters { get; set; } = new();
    }
}
