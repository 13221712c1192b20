namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Where email block status data is read from.
    /// </summary>
    public enum BlockStatusSourceEnum
    {
        /// <summary>
        /// Local reads block status from locally stored data.
        /// </summary>
        Local = 0,
        /// <summary>
        /// Provider reads block status from the email provider.
        /// </summary>
        Provider = 1,
    }
}
