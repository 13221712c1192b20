using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email
{
    /// <summary>
    /// Reconciles provider block data with locally known block status.
    /// </summary>
    public interface IEmailProviderSyncService
    {
        /// <summary>
        /// Method does 2 things. First is to sync provider providerBlocksOverride dictionary arrived from database
        /// will then be updated based on local knowledge. Added, changed or removed.
        /// 
        /// If local knowledge is empty sync process when sending a sendgrid email to a email address will 
        /// run email validation to add knowledge about that email. e.g. isDeliverable.
        /// </summary>
        /// <param name="providerBlocksOverride"></param>
        void SyncSendGridProvider(Dictionary<string, EmailBlockStatus> providerBlocksOverride);
    }
}
