/*
 * Reconciles a fetched CdsmReports set against one report request detail and returns the response
 * DTO in a CommandResult.
 */
using AppService.Core.Models.AucCdsm;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions {
	public interface IAucCdsmReconcileReportAction {
		CommandResult<AucCdsmReportResponseDto> Reconcile(
			ObjectContext objectContext,
			AucCdsmGetReportRequestDetailDto getReportDetailDto,
			CdsmReports reports);
	}
}
