namespace cyviRix.FrameworkBO.DesktopFilters
{
    /// <summary>
    /// Creates the message filters that count a user's messages; the caller disposes each one.
    /// </summary>
    public interface IMessageFilterFactory
    {
        MessageFilter Create();
    }
}
