/*
 * Reconciles procedures from ReconcileParameters and returns the outcome in a CommandResult.
 */
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions {
	public interface IAucCdsmProcedureService {
		CommandResult<AucCdsmReconcileResult> Reconcile(ObjectContext objectContext, ReconcileParameters rps);
	}
}
