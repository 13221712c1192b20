/*
 * Defines the message template for the maintenance call that deletes a data source. Its overrides
 * supply the web route, category, name and diagnostic text, and it returns no object id, so a
 * message of this kind is not tied to any local record.
 */
using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/Maintenance/DeleteDataSource
    /// Use ONLY if told to do so in writing!
    /// </summary>
    public class DeleteDataSource : VendorID
    {
        public DeleteDataSource()
        {
            // Every constructor call throws, so no instance can be built and none of the overrides
            // below can be reached through one. This includes any subclass, since it must chain to
            // this constructor.
            throw new System.NotImplementedException("DeleteDataSource -- should not be run at this time.");
        }

        #region OVERRIDES
        public override Guid? MessageObjectId()
        {
            return null;
        }

        public override string WebApiDirectory()
        {
            return "api/Maintenance/DeleteDataSource";
        }

        public override string MessageCategory()
        {
            return "Maintenance";
        }

        public override string MessageName()
        {
            return "DeleteDataSource";
        }

        public override string DiagnosticMessage()
        {
            return "Delete Data Source: this ALWAYS requires a call to InteliChart before executing this API!";
        }
        #endregion

    }

}
