/*
 * Supplies the log4net ILog used for report-service logging.
 */
using log4net;

namespace cyviRix.FrameworkBO.Services.Cdsm {
	public interface ICdsmLogger {
		ILog Instance();
	}
}
