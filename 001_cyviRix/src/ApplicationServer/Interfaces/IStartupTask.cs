using log4net;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// A task the application server starts once when it starts, and stops when it stops.
    /// </summary>
    public interface IStartupTask
    {
        bool Startup(ILog appServerLogger, params object[] parameters);
        bool Stop();
    }
}
