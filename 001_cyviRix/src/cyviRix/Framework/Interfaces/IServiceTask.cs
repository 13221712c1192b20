namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// A task the application server starts with parameters and contexts, and whose status it polls.
    /// </summary>
    public interface IServiceTask
    {
        object Start(object[] parameters, IContext[] contexts);
        bool Cancel { get; set; }
        string StatusMessage { get; }
        int StatusPercentComplete { get; }
    }
}
