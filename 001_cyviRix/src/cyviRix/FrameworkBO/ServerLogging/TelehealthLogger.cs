using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using log4net;

namespace cyviRix.FrameworkBO.ServerLogging
{
    /// <summary>
    /// Telehealth's own log4net logger ("Telehealth").
    /// </summary>
    public class TelehealthLogger : ITelehealthLogger
    {
        public ILog Instance()
        {
            return LogManager.GetLogger("Telehealth");
        }
    }
}
