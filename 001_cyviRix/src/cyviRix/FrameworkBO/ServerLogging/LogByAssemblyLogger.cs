using log4net;

namespace cyviRix.FrameworkBO.ServerLogging
{
    /// <summary>
    /// The log named after this product's assembly, for services that log under their assembly's name.
    /// </summary>
    public class LogByAssemblyLogger : ILogByAssemblyLogger
    {
        public ILog Instance()
        {
            return LogManager.GetLogger(typeof(LogByAssemblyLogger).Assembly.GetName().Name);
        }
    }
}
