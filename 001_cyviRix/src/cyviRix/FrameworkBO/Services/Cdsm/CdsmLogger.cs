using log4net;

namespace cyviRix.FrameworkBO.Services.Cdsm {
	/// <summary>
	/// The clinical decision support code's own log4net logger.
	/// </summary>
	public class CdsmLogger : ICdsmLogger {
		public ILog Instance() {
			return LogManager.GetLogger("Cdsm");
		}
	}
}
