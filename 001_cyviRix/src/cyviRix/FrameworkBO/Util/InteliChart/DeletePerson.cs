/*
 * Defines a person-delete message under the reference data category. PersonUid is left out of the
 * JSON by JsonIgnore and serves only as the local object id, while VendorPersonId is serialized
 * and names the person.
 */
using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{

    /// <summary>
    /// Does not exist in this Bootstrap 
    /// </summary>
    public class DeletePerson : VendorID
    {
        /// <summary>Message Category = "BootstrapReferenceData"</summary>
        /// <summary>Message Name     = "DeletePerson"</summary>

        [Newtonsoft.Json.JsonIgnore]
        public Guid PersonUid;   

        public string VendorPersonId;

        #region OVERRIDES
        public override string DiagnosticMessage()
        {
            return "DeletePerson";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "DeletePerson";
        }

        public override Guid? MessageObjectId()
        {
            // The return value is never null, even if PersonUid was never set: an unset Guid field
            // holds Guid.Empty.
            return PersonUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/DeletePerson";
        }
        #endregion
    }

}
