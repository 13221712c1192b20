/*
 * Returned by validation. It holds a success flag, a message and a list of typed IDs. AddId
 * appends entries. GetUpdatedId and GetVendorUpdateId find the first entry of a type, so when a
 * type is added twice the earlier entry wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Object returned as a result of validation to be used for app interaction or other decisions
    /// </summary>
    public class UpdateValidationResult
    {
        public bool IsSuccess { get; set; }
        public string ResultMessage { get; set; }
        /// <summary>
        /// Starts empty. AddId never removes entries, so repeated types are kept.
        /// </summary>
        public List<VendorUpdateId> Ids { get; set; } = new List<VendorUpdateId>();

        /// <summary>
        /// With no arguments the result starts as a failure with no message.
        /// </summary>
        public UpdateValidationResult(bool success = false, string resultMessage = null)
        {
            IsSuccess = success;
            ResultMessage = resultMessage;
        }

        public void AddId(VendorUpdateIdType type, Guid? id, string name = null)
        {
            Ids.Add(new VendorUpdateId { IdType = type, Id = id, Name = name } );
        }

        /// <summary>
        /// Returns the Id of the first entry of the given type. It returns null when no entry
        /// matches, when that entry's Id is null, or when Ids itself is null.
        /// </summary>
        public Guid? GetUpdatedId(VendorUpdateIdType updateType)
        {
            return Ids?.Where(id => id.IdType == updateType).Select(id => id.Id).FirstOrDefault();
        }

        /// <summary>
        /// Returns the whole first matching entry, or null if none. Unlike GetUpdatedId, it has no
        /// null guard on Ids.
        /// </summary>
        public VendorUpdateId GetVendorUpdateId(VendorUpdateIdType type)
        {
            return Ids.FirstOrDefault(id => id.IdType == type);
        }
    }

    /// <summary>
    /// One typed ID with an optional name, as stored by AddId.
    /// </summary>
    public class VendorUpdateId
    {
        public VendorUpdateIdType IdType { get; set; }
        public Guid? Id { get; set; }
        public string Name { get; set; }
    }
}
