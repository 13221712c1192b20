using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using log4net;

namespace cyviRix.FrameworkBO.ServerLogging
{
    /// <summary>
    /// The portal integration's own log4net logger ("InteliChart").
    /// </summary>
    public class InteliChartLogger : IInteliChartLogger
    {
        public ILog Instance()
        {
            return LogManager.GetLogger("InteliChart");
        }
    }
}
