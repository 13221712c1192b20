using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.AucCsdm.Interfaces;
using cyviRix.FrameworkBO.Services.Cdsm.Persivia.Requests;
using cyviRix.FrameworkBO.Util.Procedure;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions {
	/// <summary>
	/// Reconciles visit procedures against check results, as described by the parameters.
	/// </summary>
	public interface IAucCdsmProcedureService {
		CommandResult<AucCdsmReconcileResult> Reconcile(ObjectContext objectContext, ReconcileParameters rps);
	}
}
