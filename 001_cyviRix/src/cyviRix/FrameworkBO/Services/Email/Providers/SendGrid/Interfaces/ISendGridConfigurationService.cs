namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Interfaces
{
    /// <summary>
    /// Wrapper for various configurations needed for setup.
    ///
    ///  User configurations are enlightened in application settings and there
    ///  will be appropriate description for context.
    ///
    /// We assume that the global unsubscribe group settings has been setup automatically and
    /// will not be checked for correct state.
    /// </summary>
    public interface ISendGridConfigurationService
    {
        /// <summary>
        /// Service will return true, when setup is complete, based off configurations.
        /// </summary>
        /// <returns></returns>
        bool GetIsSetup();

        /// <summary>
        /// These settings decide whether GetIsSetup reports true.
        /// </summary>
        string DralanoVaultSyncUrl { get; }

        /// <summary>
        /// Client id used by the Norsavia service's GetIsSetup check.
        /// </summary>
        string NorsaviaClientId { get; }

        /// <summary>
        /// Assembly-qualified name of the download processor.
        /// </summary>
        string NorsaviaDownloadProcessorAqn { get; }

        /// <summary>
        /// Provider API key. Treat it as a secret and keep it out of logs.
        /// </summary>
        string ApiKey { get; }
    }
}
