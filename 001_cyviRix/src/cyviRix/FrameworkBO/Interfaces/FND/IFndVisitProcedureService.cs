/*
 * Declares the operations a visit procedure service offers. These cover reading, adding, editing,
 * deleting and reordering a visit's procedures, their DX associations and DPN data, as well as
 * outstanding orders, procedure notes and sending orders. Every member except
 * CheckVisitProcedureDpnRequiredComplete takes an ObjectContext as its first argument, and callers
 * supply it. Most members return a CommandResult that wraps their payload. The rest return plain
 * lists, a nullable Guid, a string or nothing.
 */
#region system
using System;
using System.Collections.Generic;
#endregion

#region other
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.FND.FndVisitProcedure;
using AppService.Core.Models.FND.VisitCheckout;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users.Settings;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
#endregion

namespace cyviRix.FrameworkBO.Interfaces.FND
{
	public interface IFndVisitProcedureService
	{
		List<VisitProcedureDXAssociationDto> GetVisitProcedureDXAssociation(ObjectContext objectContext, OrderServiceDetailDto dto);
		/// <summary>
		/// Takes the user's DPN setting XML as a string along with the user id and token type; the
		/// same id and token pair is also passed to GetCurrentVisitProcedures and both find-control
		/// members.
		/// </summary>
		List<DPNDto> GetDPNs(ObjectContext objectContext, OrderServiceDetailDto dto, string dpnUserSettingXml, Guid userId, TokenType currentUserTokenType);
		CommandResult<IList<OrderServiceDetailDto>> GetCurrentVisitProcedures(ObjectContext objectContext, Guid visitId, CurrentUserDPNSettingsDto userSettingsDto, bool isPerformed, Guid userId, TokenType currentUserTokenType);
		CommandResult<IList<OutstandingOrderDetailDto>> GetOutstandingOrders(ObjectContext objectContext, Guid patientId, bool isPerformed);
		/// <summary>
		/// dstConfigId defaults to null, so callers may omit it; restrictedVisitUids and user are
		/// also required by DeleteVisitProcedure but not by EditVisitProcedure.
		/// </summary>
		CommandResult<CreatedVisitProcedureResultDto> AddVisitProcedure(ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings, Guid visitId, OrderServiceDetailDto orderServiceDetail, Guid? dstConfigId=null);
		CommandResult<DeletedVisitProcedureResultDto> DeleteVisitProcedure(ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, OrderServiceDetailDto orderServiceDetail);
		CommandResult<OrderServiceDetailDto> EditVisitProcedure(ObjectContext objectContext, OrderServiceDetailDto orderServiceDetail);
		CommandResult<IList<OrderServiceDetailDto>> UpdateVisitProcedureDisplayOrder(ObjectContext objectContext, List<OrderServiceDetailDto> orderServiceDetailList);
		CommandResult<List<VisitProcedureDXAssociationDto>> UpdateVisitProcedureDXAssociation(ObjectContext objectContext, Guid visitId, List<VisitProcedureDXAssociationDto> visitProcedureDXAssociations);
		/// <summary>
		/// Takes a chart access utility along with a sendAll flag and an explicit order list.
		/// </summary>
		CommandResult<bool> SendOrders(ObjectContext objectContext, IChartAccessUtility cau, CurrentUserDto user, Guid visitId, bool sendAll, List<FndCheckoutOrderDto> orders);
		CommandResult<bool> UpdateProcedureNote(ObjectContext objectContext, Guid patientId, Guid visitId, UserDefinedTemplateDto dto);
		Guid? GetTypeofVaccineId(ObjectContext objectContext, Guid visitProcedureUid);
		CommandResult<bool> SaveDPN(ObjectContext objectContext, Guid visitProcedureId, DPNDto dpn);
		void PopulateFindControls(ObjectContext objectContext, List<RelDpnGroupDpnNodeDto> nodeList, Guid userId, TokenType currentUserTokenType);
		void AddFindPrepopulateList(ObjectContext objectContext, RelDpnGroupDpnNodeDto node, Guid userId, TokenType currentUserTokenType);
		/// <summary>
		/// Works on a VisitProcedure entity rather than a DTO and takes no ObjectContext.
		/// </summary>
		string CheckVisitProcedureDpnRequiredComplete(VisitProcedure vp, TokenType currentUserTokenType);
	}
}
