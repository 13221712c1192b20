/*
 * Data access for procedure reconciliation: lookups of visits, visit procedures, list procedures
 * and modifiers by Guid or code, plus creating and deleting visit procedures. All lookups and
 * writes run in a caller-supplied ObjectContext. The two methods that only touch an existing
 * VisitProcedure's modifiers take no context.
 */
using System;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions {
	public interface IAucCdsmProceduresRepository {
		/// <summary>
		/// Returns a bool, so callers can tell whether the modifier was added.
		/// </summary>
		bool AddModifier(VisitProcedure vp, Guid procedureModifierUid);
		ListProcedure AddSelectedProcedureIfNotDefined(ObjectContext objectContext, CdsmReports.CdsmReport report);
		/// <summary>
		/// Builds the new visit procedure from the request while using origVisitProcedure as its
		/// source record; failures come back in the CommandResult rather than as a null.
		/// </summary>
		CommandResult<VisitProcedure> CreateFromExistingVisitProcedure(ObjectContext objectContext, AucCdsmVisitProcedureCreateRequest vpcr, VisitProcedure origVisitProcedure);
		CommandResult<VisitProcedure> CreateVisitProcedure(ObjectContext objectContext, AucCdsmVisitProcedureCreateRequest vpcr);
		void DeleteVisitProcedure(ObjectContext objectContext, AucCdsmVisitProcedureDeleteRequest vpdr);
		ListProcedure GetListProcedure(ObjectContext objectContext, string code);
		ListProcedureModifier GetListProcedureModifier(ObjectContext objectContext, string modifier);
		Visit GetVisit(ObjectContext objectContext, Guid visitUid);
		Visit GetVisit(ObjectContext objectContext, VisitProcedure visitProcedure);
		VisitProcedure GetVisitProcedure(ObjectContext objectContext, Guid visitProcedureUid);
		/// <summary>
		/// isPerformed narrows the code match, so the same code can resolve to different visit
		/// procedures depending on the flag.
		/// </summary>
		VisitProcedure GetVisitProcedureByCode(ObjectContext objectContext, Guid visitUid, string code, bool isPerformed);
		/// <summary>
		/// Lets callers check for an existing modifier before AddModifier, so the same modifier
		/// Guid is not added twice to one visit procedure.
		/// </summary>
		bool HasModifierAlreadyBeenAdded(VisitProcedure vp, Guid procedureModifierUid);
		/// <summary>
		/// A separate read by visit procedure Guid next to GetVisitProcedure, so the two may load
		/// records differently.
		/// </summary>
		VisitProcedure GetVisitProcedureCareTrak(ObjectContext objectContext, Guid visitProcedureUid);     
	}
}
