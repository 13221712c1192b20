/*
 * Asynchronously fetches reports for a request; the resulting CdsmReports is the type that the
 * reconcile action takes as input.
 */
using System.Threading.Tasks;
using AppService.Core.Models.AucCdsm;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions {
	public interface IAucCdsmReportAction {
		Task<CommandResult<CdsmReports>> ReportAsync(ObjectContext objectContext, AucCdsmGetReportRequestDto getReportRequestDto);
	}
}
