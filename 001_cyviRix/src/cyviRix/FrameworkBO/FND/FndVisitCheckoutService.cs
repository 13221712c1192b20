/*
 * Backs the checkout step of a visit note. It builds and saves the billing panel (superbills and
 * EM procedures), the orders panel, the visit detail (appointment status and note completion) and
 * the co-sign panel, and it runs the checks shown before a note is completed. Most public methods
 * take an id, load the Visit or Patient from the caller's ObjectContext and return a failure
 * result when it is absent. Update methods change entities in that shared context and then call
 * SaveChanges. Procedures, orders, order actions, prescriptions and CDSM status are handled by the
 * injected services, and superbill creation goes through a financials processor on its own
 * DBContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.MobileLogging;
using cyviRix.Framework.Reporting;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.FNC;
using cyviRix.FrameworkBO.Financials;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using Neo.Database;
using Neo.Extensions;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using cyviRix.FrameworkBO.Interfaces.Cdsm;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.FrameworkBO.WebServices;
using AppService.Frameworks.Validation;
using AppService.Frameworks.Core.Extensions;
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.FND.VisitCheckout;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Security;
using AppService.Core.Models.VisitProcedures;
using AppService.Core.Models.Visits;
using AppService.Core.Models.AucCdsm;
using AppService.Core.Models.Users.Settings;
using ApplicationServer.Interfaces;
using Framework.Activation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.FND
{
	/// <summary>
	/// Holds no state apart from the injected services and the logger. All entity state lives in
	/// the ObjectContext passed to each call.
	/// </summary>
	public class FndVisitCheckoutService : IFndVisitCheckoutService
	{
		private readonly IFndVisitCommentService _fndVisitCommentService;

		private readonly IVisitProcedureService _visitProcedureService;

		private readonly IBillTimeTrackingServer _billTimeTrackingServer;

		private readonly IPrescribeService _prescribeService;

		private readonly IFndVisitProcedureService _fndVisitProcedureService;

		private readonly IFndDpnService _fndDpnService;

		private readonly IDelegateSecurityService _delegateSecurityService;

		private readonly ICdsmCodeService _cdsmCodeService;

		/// <summary>
		/// Taken from MobileLogger.Current when the instance is created. CanCloseAddinsWarning is
		/// the only code here that writes to it.
		/// </summary>
		protected readonly IMobileLog _logger = MobileLogger.Current;

		/// <summary>
		/// Stores the collaborators as given, without checking them.
		/// </summary>
		public FndVisitCheckoutService(IFndVisitCommentService fndVisitCommentService, IVisitProcedureService visitProcedureService, 
			IBillTimeTrackingServer billTimeTrackingServer, IPrescribeService prescribeService, IFndVisitProcedureService fndVisitProcedureService, 
			IFndDpnService fndDpnService, IDelegateSecurityService delegateSecurityService, ICdsmCodeService cdsmCodeService)
		{
			_fndVisitCommentService = fndVisitCommentService;
			_visitProcedureService = visitProcedureService;
			_billTimeTrackingServer = billTimeTrackingServer;
			_prescribeService = prescribeService;
			_fndVisitProcedureService = fndVisitProcedureService;
			_fndDpnService = fndDpnService;
			_delegateSecurityService = delegateSecurityService;
			_cdsmCodeService = cdsmCodeService;
		}

		/// <summary>
		/// Adds one EM row from the billing panel as a visit procedure. The provider's auto-link
		/// setting is copied only when it is non-zero, otherwise No is used. Duplicates are
		/// allowed, so the same code can be added twice. The call blocks on the async service with
		/// .Result, and the outcome of a failed create is not passed back to ProcessEM.
		/// </summary>
		private void AddVisitProcedure(Visit visit, OrderServiceDetailDto addEM, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings)
		{
			ProviderBase.AutoLinkDxCpts autoLinkDxCpts = ProviderBase.AutoLinkDxCpts.No;
			if (visit != null && visit.Provider != null && visit.Provider.AutoLinkDxCpt != 0)
			{
				autoLinkDxCpts = visit.Provider.AutoLinkDxCpt;
			}
			ProcedureDto procedure = new ProcedureDto
			{
				ProcedureId = addEM.ProcedureUid,
				Code = addEM.Code,
				ShortDescription = addEM.ShortDescription,
				Notes = addEM.Notes
			};
			var createDto = new VisitProcedureCreateDto
			{
				IsPerformed = addEM.IsPerformed,
				ProcedureCategoryId = addEM.ProcedureCategoryId,
				ProcedurePanelId = addEM.ProcedurePanelUid,
				IsAutoLinkDxCpt = autoLinkDxCpts,
				IsAllowDuplicates = true
			};
			var createRequestDto = new VisitProcedureCreateRequestDto { Procedure = procedure, CreateDto = createDto };
			CommandResult<CreatedVisitProcedure> createVisitProcedureResult = _visitProcedureService.CreateVisitProcedure(visit.Context, user, currentUserSettings, visit, createRequestDto).Result;
			if (createVisitProcedureResult.IsSuccess)
			{
				// Setting IsEM is what makes the new row show up in GetEMList's IsEM = 1 query on
				// the next read.
				createVisitProcedureResult.Result.VisitProcedure.IsEM = addEM.IsEM;
			}
		}

		/// <summary>
		/// Re-fetches the procedure by its uid from the visit's context, so a row that is no longer
		/// in that context is skipped without error. The delete passes the visit's completed state
		/// and leaves lab orders un-struck. The returned tuple is not inspected.
		/// </summary>
		private void DeleteVisitProcedure(Visit visit, VisitProcedure addEM, CurrentUserDto user)
		{
			VisitProcedure objectInContext = visit.Context.GetObject<VisitProcedure>(addEM.VisitProcedureUid);
			if (objectInContext == null)
			{
				return;
			}
			var deleteRequestDto = new VisitProcedureDeleteRequestDto { IsCompleted = visit.IsCompleted, StrikeoutLabOrder = false };
			(bool, DeletedVisitProcedure) tuple = _visitProcedureService.DeleteVisitProcedure(visit.Context, user, visit, objectInContext, deleteRequestDto);
		}

		/// <summary>
		/// Returns the superbill's DefaultBatchUid, or Guid.Empty when no superbill matches the
		/// uid. GetCheckoutBillingPanel uses it to fill BatchId for each listed superbill.
		/// </summary>
		private Guid GetBatchIdFromSuperbill(ObjectContext oc, Guid superbillUid)
		{
			Superbill superbill = GetSuperbill(oc, superbillUid);
			if (superbill == null)
			{
				return Guid.Empty;
			}
			return superbill.DefaultBatchUid;
		}

		/// <summary>
		/// Fetches the visit's procedures whose IsEM column is 1. Both conditions go into a single
		/// qualifier.
		/// </summary>
		private IEntityObjectList<VisitProcedure> GetEMList(ObjectContext objectContext, Guid visitId)
		{
			var fetchSpecification = new FetchSpecification(typeof(VisitProcedure));
			var dynamicQualifier = new DynamicQualifier();
			dynamicQualifier.AppendCondition("VisitUid", visitId);
			dynamicQualifier.AppendCondition("IsEM", 1);
			fetchSpecification.Qualifier = dynamicQualifier.Qualifer;
			return objectContext.GetObjects<VisitProcedure>(fetchSpecification);
		}

		/// <summary>
		/// Makes the visit's EM procedures match the requested list in two passes. First, each
		/// stored EM row whose VisitProcedureUid is not the Pk of any requested row is deleted.
		/// Then the list is fetched again, and each requested row whose Pk is not found is added.
		/// Example: stored A and B, requested A plus a new row C gives B deleted, A kept and C
		/// added. A null list changes nothing, while an empty list deletes every EM row.
		/// </summary>
		private void ProcessEM(ObjectContext objectContext, Visit visit, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings, List<OrderServiceDetailDto> emDto)
		{
			if (emDto == null)
			{
				return;
			}
			IEntityObjectList<VisitProcedure> eMList = GetEMList(objectContext, visit.VisitUid);
			// Rows are collected first and deleted after the loop, so the list being walked is not
			// changed by the deletes.
			Queue<VisitProcedure> queue = new Queue<VisitProcedure>();
			foreach (VisitProcedure existingProcedure in eMList)
			{
				bool found = false;
				foreach (OrderServiceDetailDto requestedProcedure in emDto)
				{
					if (requestedProcedure.Pk == existingProcedure.VisitProcedureUid)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					queue.Enqueue(existingProcedure);
				}
			}
			while (queue.Count > 0)
			{
				VisitProcedure visitProcedure = queue.Dequeue();
				if (visitProcedure != null)
				{
					DeleteVisitProcedure(visit, visitProcedure, user);
				}
			}
			// Queries again after the deletes so the lookups below see the current set of EM rows.
			eMList = GetEMList(objectContext, visit.VisitUid);
			foreach (OrderServiceDetailDto requestedProcedure in emDto)
			{
				// A row added on the client has a Pk that matches no stored VisitProcedureUid, so
				// it goes to AddVisitProcedure. Pk is not passed to the create call, so the new
				// procedure gets a uid of its own.
				VisitProcedure visitProcedure2 = eMList.FindFirst("VisitProcedureUid = {0}", requestedProcedure.Pk);
				if (visitProcedure2 == null)
				{
					AddVisitProcedure(visit, requestedProcedure, user, currentUserSettings);
				}
			}
		}

		/// <summary>
		/// Creates a superbill for the visit under a fresh WorkflowLog. The finally block writes
		/// that log as an audit entry even when creation throws; in that case the description holds
		/// an empty external id and the exception still propagates. The relation audit for the
		/// superbill is suppressed.
		/// </summary>
		private Superbill NewVisitSuperbillWithAudit(Guid visitUid, ObjectContext objectContext, Guid currentUserUid, Guid defaultBatchUid)
		{
			WorkflowLog workflowLog = WorkflowLog.Create("New Visit Superbill (FndVisitCheckoutService.NewSuperbill)");
			string superbillExternalId = string.Empty;
			Superbill result;
			try
			{
				Superbill superbill = Superbill.NewVisitSuperbill(visitUid, objectContext, currentUserUid, defaultBatchUid, workflowLog);
				superbillExternalId = superbill.ExternalID;
				result = superbill;
			}
			finally
			{
				WorkflowAuditWriteArgs args = new WorkflowAuditWriteArgs
				{
					WorkflowDescription = "New Superbill: " + superbillExternalId + " ",
					WorkflowLog = workflowLog,
					SupressRelAuditSuperbill = true
				};
				AuditWorkflowLog.WriteWorkflowAuditWithSafeSave(objectContext, args);
			}
			return result;
		}

		/// <summary>
		/// Asks SuperbillProcedure which batch to use, passing true as its last flag. Whether a
		/// batch was created comes back through didCreateBatch, which is not read here.
		/// </summary>
		private ARBatch GetAutoAssignedBatchForNewSuperbillProcedure(ObjectContext objectContext, FinancialCenter financialCenter, Guid proposedARBatchUid, Guid currentUserUid)
		{
			bool flag = true;
			bool didCreateBatch = false;
			ARBatch result = SuperbillProcedure.GetAutoAssignedBatchForNewSuperbillProcedure(objectContext, currentUserUid, proposedARBatchUid, financialCenter, ref didCreateBatch, flag);
			return result;
		}

		/// <summary>
		/// Chains the two helpers. It picks the batch for the visit's financial center, then
		/// creates the superbill with that batch's uid as its default batch.
		/// </summary>
		private Superbill CreateFakeSuperbill(ObjectContext objectContext, Visit visit, Guid proposedARBatchUid, Guid currentUserUid)
		{
			ARBatch autoAssignedBatchForNewSuperbillProcedure = GetAutoAssignedBatchForNewSuperbillProcedure(objectContext, visit.FinancialCenter, proposedARBatchUid, currentUserUid);
			return NewVisitSuperbillWithAudit(visit.VisitUid, objectContext, currentUserUid, autoAssignedBatchForNewSuperbillProcedure.ARBatchUid);
		}

		/// <summary>
		/// Builds the single superbill row shown when the visit has no superbills yet. Provider
		/// names fall back to empty strings when the uid is empty or no ViewProvider matches.
		/// SuperbillId is set to Guid.Empty, not to the new superbill's uid.
		/// </summary>
		private FndCheckoutSuperbillDto CreateFakeSuperbillDto(ObjectContext objectContext, Visit visit, Guid proposedARBatchUid, Guid currentUserUid)
		{
			Superbill superbill = CreateFakeSuperbill(objectContext, visit, proposedARBatchUid, currentUserUid);
			string text = "";
			if (superbill.ClaimingProviderUid != Guid.Empty)
			{
				ViewProvider viewProvider = GetViewProvider(objectContext, superbill.ClaimingProviderUid);
				if (viewProvider != null)
				{
					text = viewProvider.InternalName;
				}
			}
			string text2 = "";
			if (superbill.RenderingProviderUid != Guid.Empty)
			{
				ViewProvider viewProvider2 = GetViewProvider(objectContext, superbill.RenderingProviderUid);
				if (viewProvider2 != null)
				{
					text2 = viewProvider2.InternalName;
				}
			}
			// The status name is read only when a status uid is set, so an empty status gives an
			// empty name without touching the related status object.
			return new FndCheckoutSuperbillDto
			{
				ExternalID = superbill.ExternalID,
				VisitCompleted = visit.IsCompleted,
				ClaimingProviderName = text,
				ReferingProviderName = text2,
				SuperbillId = Guid.Empty,
				SuperbillStatusName = ((superbill.SuperbillStatusUid == Guid.Empty) ? "" : superbill.SuperbillStatus.Name),
				SuperbillStatusId = superbill.SuperbillStatusUid,
				BatchId = superbill.ARBatchUid,
				Notes = superbill.Notes,
				ProviderSuperbillStatusId = (int)visit.Provider.SuperbillStatusID
			};
		}

		/// <summary>
		/// Reads the superbill view rows for the visit. These rows already carry provider and
		/// status names, so the billing panel takes them as they are.
		/// </summary>
		private IEntityObjectList<ViewSuperbill> GetViewSuperbills(ObjectContext objectContext, Guid visitId)
		{
			var fetchSpecification = new FetchSpecification(typeof(ViewSuperbill));
			var dynamicQualifier = new DynamicQualifier();
			dynamicQualifier.AppendCondition("VisitUid", visitId);
			fetchSpecification.Qualifier = dynamicQualifier.Qualifer;
			return objectContext.GetObjects<ViewSuperbill>(fetchSpecification);
		}

		private IEntityObjectList<Superbill> GetSuperbills(ObjectContext objectContext, Guid visitId)
		{
			var fetchSpecification = new FetchSpecification(typeof(Superbill));
			var dynamicQualifier = new DynamicQualifier();
			dynamicQualifier.AppendCondition("VisitUid", visitId);
			fetchSpecification.Qualifier = dynamicQualifier.Qualifer;
			return objectContext.GetObjects<Superbill>(fetchSpecification);
		}

		/// <summary>
		/// Looks up one superbill by its uid. GetBatchIdFromSuperbill treats a null result as no
		/// match.
		/// </summary>
		private Superbill GetSuperbill(ObjectContext objectContext, Guid superbillId)
		{
			var fetchSpecification = new FetchSpecification(typeof(Superbill));
			var dynamicQualifier = new DynamicQualifier();
			dynamicQualifier.AppendCondition("SuperbillUid", superbillId);
			fetchSpecification.Qualifier = dynamicQualifier.Qualifer;
			return objectContext.GetObject<Superbill>(fetchSpecification);
		}

		/// <summary>
		/// Providers are matched on PersonUid, so a superbill's provider uid is looked up as a
		/// person uid.
		/// </summary>
		private ViewProvider GetViewProvider(ObjectContext objectContext, Guid providerId)
		{
			var fetchSpecification = new FetchSpecification(typeof(ViewProvider));
			var dynamicQualifier = new DynamicQualifier();
			dynamicQualifier.AppendCondition("PersonUid", providerId);
			fetchSpecification.Qualifier = dynamicQualifier.Qualifer;
			return objectContext.GetObject<ViewProvider>(fetchSpecification);
		}

		/// <summary>
		/// Maps each superbill's ExternalID to the status id chosen in the panel. This map is the
		/// only superbill data from the panel that CreateSuperbill passes on.
		/// </summary>
		private SuperbillStatusMap BuildSuperbillStatusMap(IEnumerable<FndCheckoutSuperbillDto> superbillsForStatusMap)
		{
			var superbillStatusMap2 = new SuperbillStatusMap();
			foreach (FndCheckoutSuperbillDto superbills in superbillsForStatusMap)
			{
				superbillStatusMap2.AddMapping(superbills.ExternalID, superbills.SuperbillStatusId);
			}
			return superbillStatusMap2;
		}

		/// <summary>
		/// Hands superbill creation to VisitSuperbillFinancialsProcessor on a new DBContext for the
		/// same server and database as the object context. The status map is passed as a serialized
		/// string, and each call is tagged with a section name that contains a new GUID. Any
		/// exception is caught and written only to the workflow log, so the calling update still
		/// goes on. The log is then saved as an audit.
		/// </summary>
		private void CreateSuperbill(ObjectContext objectContext, Guid visitUid, IEnumerable<FndCheckoutSuperbillDto> superbillsForStatus)
		{
			var workflowLog = WorkflowLog.Create("FndVisitCheckoutService - CreateSuperbill");
			try
			{
				workflowLog.Add("buildSuperbillStatusMap - Start");
				SuperbillStatusMap superbillStatusMap = BuildSuperbillStatusMap(superbillsForStatus);
				workflowLog.Add("buildSuperbillStatusMap - Complete");
				var text = $"FinancialsProcessor.CalledFromFndVisitCheckoutService-CreateSuperbill CallUid: {Guid.NewGuid()}";
				workflowLog.Add($"Calling Async ExecuteFromClient with Visit: {visitUid}");
				workflowLog.Add("With Section Name: " + text);
				VisitSuperbillFinancialsProcessor visitSuperbillFinancialsProcessor = new VisitSuperbillFinancialsProcessor();
				// The cast expects the context's data store to be an ISqlDataStore; the new
				// DBContext reuses its server and database names.
				DBContext dbContext = new DBContext(((ISqlDataStore)objectContext.DbDataStore).DatabaseServer, ((ISqlDataStore)objectContext.DbDataStore).Database);
				visitSuperbillFinancialsProcessor.ExecuteFromFnd(dbContext, visitUid, superbillStatusMap.ToSerializedString(), text);
				workflowLog.Add("Called Async ExecuteFromClient");
			}
			catch (Exception ex)
			{
				workflowLog.Add("Exception In CreateSuperbill");
				workflowLog.Add("Message: " + ex.Message);
				workflowLog.Add("Call Stack: " + ex.StackTrace);
			}
			finally
			{
				// The audit is written through a sibling context rather than objectContext itself.
				// That context is disposed once the write returns.
				using (ObjectContext context = objectContext.CreateSiblingContext())
				{
					WorkflowAuditWriteArgs args = new WorkflowAuditWriteArgs
					{
						WorkflowDescription = "FndVisitCheckoutService - CreateSuperbill",
						WorkflowLog = workflowLog
					};
					AuditWorkflowLog.WriteWorkflowAuditWithSafeSave(context, args);
				}
			}
		}

		/// <summary>
		/// Returns the rendering provider uid, or the visit's ProviderUid when no rendering
		/// provider is set, or Guid.Empty for a null visit.
		/// </summary>
		private Guid ProviderRenderingUid(Visit visit)
		{
			if (visit == null)
			{
				return Guid.Empty;
			}
			if (visit.RenderingProviderUid == Guid.Empty)
			{
				return visit.ProviderUid;
			}
			return visit.RenderingProviderUid;
		}

		/// <summary>
		/// Parses the partner's outbound XML and checks each settings/ProviderOptOut/Provider
		/// element. The Guid attribute is tested with Contains against the uid's lowercase
		/// hyphenated string, so an attribute holding several uids also matches. XDocument.Parse
		/// throws if the XML is not well formed.
		/// </summary>
		private bool IsProviderOptedOutOfRecommendations(string additionalOutboundXML, Guid provUid)
		{
			XDocument xDocument = XDocument.Parse(additionalOutboundXML);
			List<Guid> list = new List<Guid>();
			foreach (XElement item in xDocument.XPathSelectElements("settings/ProviderOptOut/Provider"))
			{
				string attributeValue = item.GetAttributeValue<string>("Guid", "");
				if (!string.IsNullOrEmpty(attributeValue) && attributeValue.Contains(provUid.ToString()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when an education form on the visit has a name containing the marker text and also
		/// has non-empty notes.
		/// </summary>
		private bool OptimizeRXCouponFound(Visit visit)
		{
			foreach (VisitEduForm item in visit.VisitEduFormVisit)
			{
				if (!string.IsNullOrEmpty(item.Name) && item.Name.Contains("OptimizeRX") && !string.IsNullOrEmpty(item.Notes))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Looks up the integration partner row by its system GUID, skipping it when Inactive is
		/// "1". Unless the rendering provider, or the visit provider as fallback, is in that
		/// partner's opt-out XML, it sends the post-administered request for the visit and patient.
		/// No active partner means nothing is sent.
		/// </summary>
		private void SendCRXAdministeredConfirmation(Visit visit)
		{
			ListIntegrationPartnerFactory listIntegrationPartnerFactory = new ListIntegrationPartnerFactory(visit.Context);
			ListIntegrationPartner item = listIntegrationPartnerFactory.FindUnique("IntegrationPartnerUid={0} AND Inactive != {1}", SystemGuid.ListIntegrationPartnerConnectiveRxUid, "1");
			if (item != null && !IsProviderOptedOutOfRecommendations(item.AdditionalOutboundXML, ProviderRenderingUid(visit)))
			{
				ConnectiveRxService.SendPostAdministeredRequest(visit.Context, item, visit, visit.Patient);
			}
		}

		/// <summary>
		/// Unlike IsProviderOptedOutOfRecommendations, this matches the Guid attribute exactly
		/// against the uid's string form. It searches for settings/PortalOptOut anywhere in the
		/// document.
		/// </summary>
		private bool RXCouponCheckPortalOptOut(XmlDocument xMapping, Guid providerUid)
		{
			XmlNodeList xmlNodeList = xMapping.SelectNodes("//settings/PortalOptOut/Provider");
			foreach (XmlNode item in xmlNodeList)
			{
				if (item.Attributes["Guid"] != null && providerUid.ToString() == item.Attributes["Guid"].Value)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs the side effects of closing the note after the caller has set IsCompleted. It
		/// merges plans, sets the appointment to ready-to-discharge unless it is already
		/// discharged, approves co-signs sent to this user and sends the administered confirmation
		/// for immunizations. It then runs the accession-number command. Entity changes wait in
		/// objectContext for the caller's SaveChanges.
		/// </summary>
		private void CompleteVisitNote(ObjectContext objectContext, Visit visit, Guid userId)
		{
			// CompletedDate is set only when the column is DB null, so a completion date that is
			// already stored is not overwritten.
			if (visit.IsDBNullValue("CompletedDate"))
			{
				visit.CompletedDate = DateTime.Now;
			}
			_fndVisitCommentService.MergeDSTPlansToPlanTile(visit);
			if (visit.Appointment != null && visit.Appointment.AppointmentStatusUid != SystemGuid.DischargedAppointmentStatusUid)
			{
				visit.Appointment.AppointmentStatusUid = SystemGuid.ReadyToDischageAppointmentStatusUid;
			}
			if (visit.VisitCoSignVisit.Count > 0)
			{
				foreach (VisitCoSign item in visit.VisitCoSignVisit)
				{
					// Only co-sign rows assigned to the completing user and still in the Sent
					// state are approved. Each one gets that user's newest signature. When
					// IsMessage is set, an approval message also goes to the row's CompletedUid.
					if (item.CosignUid.Equals(userId) && item.IsApproved == VisitCoSign.IsApproveds.Sent)
					{
						item.IsApproved = VisitCoSign.IsApproveds.Approved;
						if (item.IsMessage)
						{
							CreateApproveMessage(objectContext, visit, userId, item.CompletedUid);
						}
						item.CosignSignatureUid = FindProviderSignature(objectContext, item.CosignUid);
					}
				}
			}
			if (visit.ImmunizationHistoryVisit?.Count > 0 && visit.IsCompleted)
			{
				_ = visit.CompletedDate;
				// The confirmation is sent only when the completion date is today's local date. A
				// visit whose stored completion date is from an earlier day sends nothing.
				if (visit.CompletedDate.Date == DateTime.Now.Date)
				{
					SendCRXAdministeredConfirmation(visit);
				}
			}
			// The command runs on the database right away, before the caller's SaveChanges.
			DbObjectContextCommand dbObjectContextCommand = new DbObjectContextCommand("hl7GetImmzAccessionNumber");
			dbObjectContextCommand.AddParameter("@VisitUid", visit.VisitUid);
			objectContext.ExecuteNonQuery(dbObjectContextCommand);
		}

		/// <summary>
		/// Reads the user's usermessagedefaults setting and returns the inner XML of the best
		/// match. Example: for type T and subtype S it tries (T, S), then (T, empty), then any
		/// element whose type is empty. With an empty subtype only the first lookup runs. Returns
		/// null when the setting is missing or no lookup matches.
		/// </summary>
		private string GetMessageUserDefaults(Guid messageTypeUid, Guid messageSubTypeUid, UserPRM currentUser)
		{
			XmlElement settingElement = currentUser.GetSettingElement("usermessagedefaults");
			if (settingElement == null)
			{
				return null;
			}
			XmlElement xmlElement = (XmlElement)settingElement.SelectSingleNode($"//*[@MessageTypeUid='{messageTypeUid.ToString()}' and @MessageSubTypeUid='{messageSubTypeUid.ToString()}']");
			if (xmlElement != null)
			{
				return xmlElement.InnerXml;
			}
			if (messageSubTypeUid != Guid.Empty)
			{
				xmlElement = (XmlElement)settingElement.SelectSingleNode($"//*[@MessageTypeUid='{messageTypeUid.ToString()}' and @MessageSubTypeUid='{Guid.Empty.ToString()}']");
				if (xmlElement != null)
				{
					return xmlElement.InnerXml;
				}
				xmlElement = (XmlElement)settingElement.SelectSingleNode($"//*[@MessageTypeUid='{Guid.Empty.ToString()}']");
				if (xmlElement != null)
				{
					return xmlElement.InnerXml;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the uid of the provider's most recently modified signature, or Guid.Empty when
		/// there is none. The fetch runs inside an ObjectContextUnloadType scope for
		/// ProviderSignature, and only the uid is kept once that scope is disposed.
		/// </summary>
		private Guid FindProviderSignature(ObjectContext objectContext, Guid providerUid)
		{
			Guid result = Guid.Empty;
			using (new ObjectContextUnloadType(objectContext, typeof(ProviderSignature)))
			{
				// Sorting newest first with a limit of one picks the latest signature.
				IEntityObjectList<ProviderSignature> objects = new FetchSpecification<ProviderSignature>(objectContext)
				{
					Qualifier = new DynamicQualifier().AppendCondition("ProviderUid", providerUid).Qualifer,
					SortOrderings = new PropertyComparer[1] { new PropertyComparer("LastModifiedDate", SortDirection.Descending) },
					FetchLimit = 1
				}.GetObjects(queryDbForFirstValuesOnly: false);
				if (objects.Count > 0)
				{
					result = objects[0].ProviderSignatureUid;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the person's FullName, or an empty string when no person has that uid. Only the
		/// name string is kept outside the unload scope.
		/// </summary>
		private string GetUserName(Guid LastModifiedUid, ObjectContext oContext)
		{
			using (new ObjectContextUnloadType(oContext, typeof(Person)))
			{
				PersonFactory personFactory = new PersonFactory(oContext);
				Person person = personFactory.FindFirst("PersonUid", LastModifiedUid);
				if (person != null)
				{
					return person.FullName;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Creates an unsaved message about the patient, addressed to RecieverUid. A MessageAN row
		/// is created with the message's uid, and MessageANMessage is then used to set its visit
		/// and note. The note holds the visit date and the approving user's full name.
		/// </summary>
		private Message CreateApproveMessage(ObjectContext objectContext, Visit visit, Guid userId, Guid RecieverUid)
		{
			Message message = null;
			message = (Message)objectContext.CreateObject(typeof(Message), Guid.NewGuid());
			message.PersonUid = visit.PatientUid;
			message.MessageTypeUid = SystemGuid.ANMessageType;
			message.AddAssignedToUserOrGroup(RecieverUid);
			message.CreatedByUid = userId;
			objectContext.CreateObject(typeof(MessageAN), message.MessageUid);
			message.MessageANMessage.VisitUid = visit.VisitUid;
			message.MessageANMessage.Note = "The visit note (" + visit.VisitDate.ToShortDateString() + ") for this patient has been approved by " + GetUserName(message.CreatedByUid, objectContext);
			return message;
		}

		/// <summary>
		/// Checks whether a lab order request message for this visit already names the recipient.
		/// The uid is resolved first as a person and then as a user group to get a display name.
		/// Each existing message's AssignedToString is then searched for that name as a substring.
		/// A uid that resolves to no name returns false, so it counts as not yet sent.
		/// </summary>
		private bool LabOrderTaskMsgPrevSent(Guid personUid, Visit visit)
		{
			string text = string.Empty;
			PersonFactory personFactory = new PersonFactory(visit.Context);
			if (personFactory != null)
			{
				Person person = personFactory.FindObject(personUid);
				if (person == null)
				{
					ListUserGroupFactory listUserGroupFactory = new ListUserGroupFactory(visit.Context);
					if (listUserGroupFactory != null)
					{
						ListUserGroup listUserGroup = listUserGroupFactory.FindObject(personUid);
						if (listUserGroup != null)
						{
							text = listUserGroup.Name;
						}
					}
				}
				else
				{
					text = person.FullName;
				}
				if (text.Length > 0)
				{
					MessageFactory messageFactory = new MessageFactory(visit.Context);
					if (messageFactory != null)
					{
						IEntityObjectList<Message> entityObjectList = messageFactory.Find("VisitUid={0} and MessageTypeUid={1} and MessageSubTypeUid={2}", visit.VisitUid, SystemGuid.PatientLabOrderMessageType, SystemGuid.PatientLabOrderRequestSubType);
						if (entityObjectList != null)
						{
							foreach (Message item in entityObjectList)
							{
								if (item.AssignedToString.Contains(text))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Creates at most one lab order request message for the visit. It is assigned to each
		/// requested user or group that no earlier message names, and nothing is created when none
		/// remain. The message and its MessagePatientLabOrder row share one uid. Each assignee is
		/// added with a flag saying whether it is a single user. The caller saves the context.
		/// </summary>
		private void CreateLabOrderTaskMsg(ObjectContext objectContext, Visit visit, Guid userId, FndCheckoutOrdersPanelDto ordersPanelDto)
		{
			if (ordersPanelDto.SendOrderTaskUsers.Count <= 0)
			{
				return;
			}
			ICollection<Guid> collection = new List<Guid>();
			// The recipient lookups below run inside an unload scope for the view, user group and
			// person types they load.
			using (new ObjectContextUnloadType(visit.Context, typeof(ViewFindUserAndUserGroup), typeof(ListUserGroup), typeof(Person)))
			{
				foreach (Guid sendOrderTaskUser in ordersPanelDto.SendOrderTaskUsers)
				{
					if (!LabOrderTaskMsgPrevSent(sendOrderTaskUser, visit))
					{
						collection.Add(sendOrderTaskUser);
					}
				}
				if (collection.Count <= 0)
				{
					return;
				}
				MessageFactory messageFactory = new MessageFactory(objectContext);
				Message message = messageFactory.CreateObject();
				message.MessageTypeUid = SystemGuid.PatientLabOrderMessageType;
				message.MessageSubTypeUid = SystemGuid.PatientLabOrderRequestSubType;
				message.PersonUid = visit.PatientUid;
				message.CreatedByUid = userId;
				message.VisitUid = visit.VisitUid;
				objectContext.CreateObject(typeof(MessagePatientLabOrder), message.MessageUid);
				message.MessagePatientLabOrderMessage.VisitUid = visit.VisitUid;
				message.MessagePatientLabOrderMessage.Note = "Complete the patient's outgoing lab order(s)";
				foreach (Guid item in collection)
				{
					bool isUser = GetIsUser(objectContext, item);
					message.AddAssignedToUserOrGroup(item, isUser);
				}
			}
		}

		/// <summary>
		/// Returns the first performed procedure that has no linked diagnosis, or null when every
		/// performed procedure has one.
		/// </summary>
		private static VisitProcedure ServicePerformedHasNoDiagnosis(Visit visit)
		{
			IEntityObjectList<VisitProcedure> entityObjectList = visit.VisitProcedureVisit.Find("IsPerformed={0}", true);
			foreach (VisitProcedure item in entityObjectList)
			{
				if (item.VisitProcedureDiagnosisVisitProcedure.Count == 0)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true when the reimbursement rules' ProcessVisitProcedureDiagnosis succeeds for
		/// the visit, and false otherwise. The error text it produces is dropped.
		/// </summary>
		private bool FlagProceduresWithoutDiagnosisBeforeLabsCanBeSent(Visit visit)
		{
			string transactionError = string.Empty;
			if (!ProcessReimbursementRulesServer.ProcessVisitProcedureDiagnosis(visit, out transactionError))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// True only when the view row for the uid has UserGroupType "User". A missing row is
		/// treated as not a user.
		/// </summary>
		private bool GetIsUser(ObjectContext objectContext, Guid uid)
		{
			ViewFindUserAndUserGroup objectFromTable = objectContext.GetObject<ViewFindUserAndUserGroup>(uid);
			if (objectFromTable != null)
			{
				return objectFromTable.UserGroupType == "User";
			}
			return false;
		}

		/// <summary>
		/// Returns the procedure's fee schedule fee only for a performed procedure and only when
		/// the practice shows superbill start/stop times. The lookup goes from the visit's
		/// insurance plan, to the allowed fee schedule period for the visit date, to that period's
		/// fee for the procedure, then to the first PracticeSettings row. If any step finds
		/// nothing, it returns false with a null fee.
		/// </summary>
		private bool IsBillingRuleActive(ObjectContext objectContext, VisitProcedure visitProcedure, out FeeScheduleFee feeScheduleFee)
		{
			feeScheduleFee = null;
			if (visitProcedure.IsPerformed && visitProcedure.Visit.GetInsurancePlan() != null)
			{
				FeeSchedulePeriod allowedSchedulePeriod = FeeSchedule.GetAllowedSchedulePeriod(visitProcedure.Visit.GetInsurancePlan(), visitProcedure.Visit.VisitDate, visitProcedure.Visit.VisitDate, out var _);
				if (allowedSchedulePeriod != null)
				{
					FeeScheduleFee procedureFeeScheduleFee = allowedSchedulePeriod.GetProcedureFeeScheduleFee(visitProcedure.ProcedureUid);
					if (procedureFeeScheduleFee != null)
					{
						PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(objectContext);
						IEntityObjectList<PracticeSettings> entityObjectList = practiceSettingsFactory.FindAllObjects();
						if (entityObjectList.Count > 0)
						{
							PracticeSettings practiceSettings = entityObjectList[0];
							if (practiceSettings != null && practiceSettings.DisplaySBStartStopTimes)
							{
								feeScheduleFee = procedureFeeScheduleFee;
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// For each performed procedure whose fee uses the bill time rule, asks the time tracking
		/// server to check its billing time XML against the visit's default start and end times. A
		/// result of -1 adds the procedure name to the warning. A result of 1 with new XML stores
		/// that XML and recalculates units. The warning is returned only when some procedure gave
		/// -1 and the provider validates billing time, but XML and unit updates are made either
		/// way.
		/// </summary>
		private string CheckProcBillingTimesWarnings(Visit visit)
		{
			StringBuilder stringBuilder = new StringBuilder();
			bool flag = false;
			foreach (VisitProcedure item in visit.VisitProcedureVisit)
			{
				if (item == null || !item.IsPerformed)
				{
					continue;
				}
				// A fresh list for each procedure holds at most the one qualifying fee, so the
				// check below just asks whether this procedure has a bill time rule.
				IEntityObjectList<FeeScheduleFee> entityObjectList = ObjectContext.EntityMapFactory.CreateEntityList<FeeScheduleFee>();
				FeeScheduleFee feeScheduleFee = null;
				if (IsBillingRuleActive(item.Context, item, out feeScheduleFee) && feeScheduleFee != null && feeScheduleFee.UseBillTimeRule)
				{
					entityObjectList.Add(feeScheduleFee);
				}
				if (entityObjectList == null || entityObjectList.Count <= 0)
				{
					continue;
				}
				int qty = 1;
				bool applyDefaultStartEndTime = _billTimeTrackingServer.GetApplyDefaultStartEndTime(item.BillTimeXml);
				switch (_billTimeTrackingServer.FixBillTimeRecords(item.Visit.DefaultStartTime, item.Visit.DefaultEndTime, item.Visit.VisitDate, item.BillTimeXml, out var xmlNotesOut, applyDefaultStartEndTime))
				{
				case -1:
					flag = true;
					// Each failing procedure name is followed by a newline and two tabs, which
					// indents it under the message heading.
					stringBuilder.Append(item.Procedure.Name + "\n\t\t");
					break;
				case 1:
				{
					if (xmlNotesOut == null)
					{
						break;
					}
					item.BillTimeXml = xmlNotesOut;
					// Unit changes only when CalculateQtyUnits reports success; the starting qty
					// of 1 is not used otherwise.
					if (_billTimeTrackingServer.CalculateQtyUnits(item, out qty))
					{
						item.Unit = qty;
					}
					break;
				}
				}
			}
			if (flag && visit.Provider.ValidateBillingTime)
			{
				return "The Billing Start/End times for each Services Performed code require correction. Make modifications in the procedure detail per code:\n" + stringBuilder;
			}
			return string.Empty;
		}

		/// <summary>
		/// Reads only the first PracticeSettings row. No rows means diagnoses are not required.
		/// </summary>
		private bool IsDxRequiredBeforeOrdersCanBeSent(ObjectContext oc)
		{
			PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(oc);
			IEntityObjectList<PracticeSettings> entityObjectList = practiceSettingsFactory.FindAllObjects();
			if (0 < entityObjectList.Count && entityObjectList[0].RequireDiagnosisBeforeOrdersCanBeSent)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the first procedure problem found, checked in this order. First, a performed
		/// procedure lacks a diagnosis and the practice requires one. Second, the provider does not
		/// allow procedures without a diagnosis and one lacks it. Third, a lab procedure lacks a
		/// billing code. Example: a performed procedure without a diagnosis, with the practice not
		/// requiring one and the provider not allowing it, gives "Required SP Diagnosis Missing".
		/// Returns an empty string when none apply.
		/// </summary>
		private string ProcedureWarnings(Visit visit)
		{
			string result = string.Empty;
			if (ServicePerformedHasNoDiagnosis(visit) != null)
			{
				bool flag = IsDxRequiredBeforeOrdersCanBeSent(visit.Context);
				if (flag)
				{
					return "Required Procedure Diagnosis is missing (SP)";
				}
			}
			if (!visit.Provider.AllowProcedureWithoutDiag && ServicePerformedHasNoDiagnosis(visit) != null)
			{
				return "Required SP Diagnosis Missing";
			}
			string laboratoryName = string.Empty;
			string procedureCode = string.Empty;
			if (VisitProcedure.OrderInfo_FlagProceduresWithoutBillCode(visit, ref laboratoryName, ref procedureCode))
			{
				return "Required Laboratory Billing Code Missing: " + procedureCode;
			}
			return result;
		}

		/// <summary>
		/// Runs a command that reports whether a VXU interface is active. Only when it returns 1
		/// does it ask the patient whether immunizations on this visit lack required fields. The
		/// scalar is cast directly to int.
		/// </summary>
		private string ImmunizationRequiredFieldsWarning(Visit visit)
		{
			DbObjectContextCommand dbObjectContextCommand = new DbObjectContextCommand("CheckForActiveVXUInterface");
			if ((int)visit.Context.ExecuteScalar(dbObjectContextCommand) == 1 && visit.Patient.CheckVXURequiredFieldsMissing(visit.VisitUid))
			{
				return "Missing required fields for immunizations recorded in this visit. Please enter data for all required fields in the vaccine administration card.";
			}
			return string.Empty;
		}

		/// <summary>
		/// Gives the dictation message when the visit has a voice attachment whose
		/// ReadyToTranscribe is false, and an empty string otherwise.
		/// </summary>
		public string TranscriptionWarning(Visit visit)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (visit.VoiceAttachment != null && !visit.VoiceAttachment.ReadyToTranscribe)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(" and ");
				}
				stringBuilder.Append("voice dictation is ready to be transcribed");
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Collects the non-empty Dpn completion messages from every procedure on the visit, one
		/// per line, in procedure order.
		/// </summary>
		public string DpnRequiredCompleteWarning(Visit visit, TokenType currentUserTokenType)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (VisitProcedure item in visit.VisitProcedureVisit)
			{
				string text = _fndVisitProcedureService.CheckVisitProcedureDpnRequiredComplete(item, currentUserTokenType);
				if (!string.IsNullOrEmpty(text))
				{
					if (stringBuilder.Length > 0)
					{
						stringBuilder.Append(Environment.NewLine);
					}
					stringBuilder.Append(text);
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// The wording follows the prescription count, which is asked from the service twice.
		/// Example: 1 gives "There is a prescription ready to prescribe", and 3 gives "There are
		/// prescriptions ready to prescribe". Nothing is written unless the service reports items
		/// not ready to prescribe.
		/// </summary>
		public string PrescribeWarning(Visit visit)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (_prescribeService.HasNotReadyToPrescribeItems(visit))
			{
				stringBuilder.Append("There ");
				if (_prescribeService.PrescriptionCount(visit) == 1)
				{
					stringBuilder.Append("is a");
				}
				else
				{
					stringBuilder.Append("are");
				}
				stringBuilder.Append(" prescription");
				if (_prescribeService.PrescriptionCount(visit) > 1)
				{
					stringBuilder.Append("s");
				}
				stringBuilder.Append(" ready to prescribe");
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Joins each orders problem found with ", ". The diagnosis message is added when the
		/// practice requires diagnoses and FlagProceduresWithoutDiagnosisBeforeLabsCanBeSent
		/// returns true. Then comes a missing lab billing code, then at most one "Has unsent
		/// orders" however many procedures have unsent orders. Example: a missing code and two
		/// unsent procedures give "Required laboratory billing code is missing, Has unsent orders".
		/// </summary>
		private string OrdersWarning(Visit visit)
		{
			string laboratoryName = string.Empty;
			string text = string.Empty;
			string displayText = string.Empty;
			if (IsDxRequiredBeforeOrdersCanBeSent(visit.Context) && FlagProceduresWithoutDiagnosisBeforeLabsCanBeSent(visit))
			{
				if (displayText.Length > 0)
				{
					displayText += ", ";
				}
				displayText += "Required Procedure Diagnosis is missing (SO)";
			}
			if (VisitProcedure.OrderInfo_FlagProceduresWithoutBillCode(visit, ref laboratoryName, ref text))
			{
				if (displayText.Length > 0)
				{
					displayText += ", ";
				}
				displayText += "Required laboratory billing code is missing";
			}
			foreach (VisitProcedure item in visit.VisitProcedureVisit)
			{
				if (item.OrderInfo_HasUnsentOrders)
				{
					if (displayText.Length > 0)
					{
						displayText += ", ";
					}
					displayText += "Has unsent orders";
					break;
				}
			}
			return displayText;
		}

		/// <summary>
		/// Runs each requested add-in's complete-note validator in list order. The validator object
		/// is created from the assembly-qualified name stored on its ListAddIn row. Success
		/// continues the loop, and a canceled result is logged as a warning and also continues. The
		/// first other result stops the loop and returns its message, or "Unknown error." when it
		/// has none.
		/// </summary>
		private string CanCloseAddinsWarning(Visit visit, List<Guid> listAddinsToRun)
		{
			if (listAddinsToRun == null || listAddinsToRun.Count == 0)
			{
				return string.Empty;
			}
			foreach (Guid item in listAddinsToRun)
			{
				ListAddIn objectFromTable = visit.Context.GetObjectFromTable<ListAddIn>((object)item, (ObjectContext.LoadRules)3);
				string acquirerAssemblyQualifiedName = objectFromTable.AcquirerAssemblyQualifiedName;
				string name = objectFromTable.Name;
				// The cast throws if the created type does not implement
				// IAddInFncCompleteNoteValidator.
				IAddInFncCompleteNoteValidator addIn = (IAddInFncCompleteNoteValidator)TypeResolver.CreateInstance(acquirerAssemblyQualifiedName);
				ActionResult actionResult = addIn.CanCompletNote(visit.Context, visit, visit.Patient, visit.Patient.Person, item);
				if (actionResult.IsSuccess)
				{
					continue;
				}
				if (actionResult.IsCanceled)
				{
					if (!string.IsNullOrEmpty(actionResult.ResultMessage))
					{
						_logger.Warn("Validation canceled - Allow note to complete. " + actionResult.ResultMessage);
					}
					else
					{
						_logger.Warn("Validation canceled - Allow note to complete, no details.");
					}
					continue;
				}
				string message = ((!string.IsNullOrEmpty(actionResult.ResultMessage)) ? actionResult.ResultMessage : "Unknown error.");
				_logger.Error("RunCompleteNoteValidatorIfNeeded failed " + name + " - FNC cannot be closed. \n " + message);
				return "Add in " + name + " failed. " + message;
			}
			return string.Empty;
		}

		/// <summary>
		/// Lists the visit's superbills from the superbill view. When there are none, it creates a
		/// superbill in the context and returns it as the only row. EM procedures are then mapped
		/// to rows whose Pk is the VisitProcedureUid, which ProcessEM later uses to tell kept rows
		/// from new ones. When there are no EM rows, EMProcedures is not assigned here.
		/// </summary>
		public CommandResult<FndCheckoutBillingPanelDto> GetCheckoutBillingPanel(ObjectContext objectContext, CurrentUserDto user, Guid visitId, Guid proposedARBatchUid)
		{
			var fndCheckoutBillingPanelDto = new FndCheckoutBillingPanelDto();
			Visit visit = objectContext.GetObject<Visit>(visitId);
			if (visit == null)
			{
				return CommandResult.Failure<FndCheckoutBillingPanelDto>("visitId is invalid");
			}
			fndCheckoutBillingPanelDto.VisitDate = visit.VisitDate;
			fndCheckoutBillingPanelDto.EMReminder = visit.Provider.EMCodeReminder;
			IEntityObjectList<ViewSuperbill> viewSuperbills = GetViewSuperbills(objectContext, visitId);
			IEntityObjectList<VisitProcedure> eMList;
			if (viewSuperbills != null && viewSuperbills.Count > 0)
			{
				fndCheckoutBillingPanelDto.Superbills = new List<FndCheckoutSuperbillDto>();
				foreach (ViewSuperbill item in viewSuperbills)
				{
					fndCheckoutBillingPanelDto.Superbills.Add(new FndCheckoutSuperbillDto
					{
						ExternalID = item.ExternalID,
						VisitCompleted = visit.IsCompleted,
						ClaimingProviderName = item.ClaimingProviderName,
						ReferingProviderName = item.ReferingProviderName,
						SuperbillId = item.SuperbillUid,
						SuperbillStatusName = item.SuperbillStatusName,
						SuperbillStatusId = item.SuperbillStatusUid,
						BatchId = GetBatchIdFromSuperbill(objectContext, item.SuperbillUid),
						Notes = item.Notes,
						ProviderSuperbillStatusId = (int)visit.Provider.SuperbillStatusID
					});
				}
			}
			else
			{
				fndCheckoutBillingPanelDto.Superbills = new List<FndCheckoutSuperbillDto>();
				fndCheckoutBillingPanelDto.Superbills.Add(CreateFakeSuperbillDto(objectContext, visit, proposedARBatchUid, user.UserUid));
			}
			eMList = GetEMList(objectContext, visitId);
			if (eMList != null && eMList.Count > 0)
			{
				fndCheckoutBillingPanelDto.EMProcedures = new List<OrderServiceDetailDto>();
				foreach (VisitProcedure emProcedure in eMList)
				{
					fndCheckoutBillingPanelDto.EMProcedures.Add(new OrderServiceDetailDto
					{
						Pk = emProcedure.VisitProcedureUid,
						ProcedureUid = emProcedure.ProcedureUid,
						DisplayOrder = emProcedure.DisplayOrder,
						IsPerformed = emProcedure.IsPerformed,
						Qty = emProcedure.Unit,
						ShortDescription = emProcedure.Procedure.Name,
						Description = emProcedure.Description,
						Code = emProcedure.Code
					});
				}
			}
			return CommandResult.Success(fndCheckoutBillingPanelDto);
		}

		/// <summary>
		/// Applies the panel, saves the context and returns the panel read back from the store. The
		/// read passes Guid.Empty as the proposed batch, which matters only if no superbill exists
		/// yet.
		/// </summary>
		public CommandResult<FndCheckoutBillingPanelDto> UpdateCheckoutBillingPanel(ObjectContext objectContext, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings, Guid visitId, Guid proposedARBatchUid, FndCheckoutBillingPanelDto billingPanelDto)
		{
			Visit visit = objectContext.GetObject<Visit>(visitId);
			if (visit == null)
			{
				return CommandResult.Failure<FndCheckoutBillingPanelDto>("visitId is invalid");
			}
			UpdateCheckoutBilling(objectContext, user, currentUserSettings, visit, billingPanelDto);
			objectContext.SaveChanges();
			return GetCheckoutBillingPanel(objectContext, user, visitId, Guid.Empty);
		}

		/// <summary>
		/// EM rows are synced before superbill creation runs. Both happen before the callers'
		/// SaveChanges, so the financials processor, which uses its own DBContext, runs before the
		/// EM changes are saved.
		/// </summary>
		private void UpdateCheckoutBilling(ObjectContext objectContext, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings, Visit visit, FndCheckoutBillingPanelDto billingPanelDto)
		{
			ProcessEM(objectContext, visit, user, currentUserSettings, billingPanelDto.EMProcedures);
			CreateSuperbill(objectContext, visit.VisitUid, billingPanelDto.Superbills);
		}

		/// <summary>
		/// Lists the visit's procedures that generate an observation order, newest order date
		/// first, leaving out negated ones and deleted ones without an observation order. It builds
		/// two warnings from procedure codes: one for codes that have a laboratory but no lab order
		/// code, and one for codes with no laboratory. The first technician found becomes the
		/// panel's LabTechnician. Example: X with a lab but no order code and Y with no lab puts X
		/// in the first warning and Y in the second.
		/// </summary>
		public CommandResult<FndCheckoutOrdersPanelDto> GetCheckoutOrdersPanel(ObjectContext objectContext, CurrentUserDto user, Guid visitId)
		{
			var fndCheckoutOrdersPanelDto = new FndCheckoutOrdersPanelDto();
			fndCheckoutOrdersPanelDto.orders = new List<FndCheckoutOrderDto>();
			Visit visit = objectContext.GetObject<Visit>(visitId);
			if (visit == null)
			{
				return CommandResult.Failure<FndCheckoutOrdersPanelDto>("visitId is invalid");
			}
			fndCheckoutOrdersPanelDto.VisitDate = visit.VisitDate;
			DynamicQualifier dynamicQualifier = new DynamicQualifier();
			dynamicQualifier.AppendCondition("VisitUid", visit.VisitUid);
			dynamicQualifier.AppendCondition("NegationReasonUid", null);
			var fetchSpecification = new FetchSpecification<VisitProcedure>(objectContext);
			fetchSpecification.Qualifier = dynamicQualifier.Qualifer;
			fetchSpecification.SortOrderings = new PropertyComparer[1] { new PropertyComparer("BusinessObject.OrderInfo.OrderDate", SortDirection.Descending) };
			// The spans name the related objects to load with each procedure: the procedure, its
			// laboratory order definitions and laboratories, and the observation orders with their
			// laboratories.
			fetchSpecification.Spans = new string[6] { "Procedure", "Procedure.RelProcedureLaboratoryOrderProcedure", "Procedure.RelProcedureLaboratoryOrderProcedure.LaboratoryOrder", "Procedure.RelProcedureLaboratoryOrderProcedure.LaboratoryOrder.Laboratory", "ObservationOrderVisitProcedure", "ObservationOrderVisitProcedure.Laboratory" };
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = new StringBuilder();
			IEntityObjectList<VisitProcedure> objects = fetchSpecification.GetObjects(queryDbForFirstValuesOnly: false);
			foreach (VisitProcedure visitProcedure in objects)
			{
				// A deleted procedure stays listed while it still has observation orders.
				bool flag = visitProcedure.IsDelete && visitProcedure.ObservationOrderVisitProcedure.Count == 0;
				if (visitProcedure.Procedure.GenerateObservationOrder && visitProcedure.NegationReasonUid == Guid.Empty && !flag)
				{
					FndCheckoutOrderDto item = new FndCheckoutOrderDto
					{
						VisitProcedureId = visitProcedure.VisitProcedureUid
					};
					if (visitProcedure.OrderInfo.Technician != string.Empty)
					{
						item.Technician = visitProcedure.OrderInfo.Technician;
						if (string.IsNullOrEmpty(fndCheckoutOrdersPanelDto.LabTechnician))
						{
							fndCheckoutOrdersPanelDto.LabTechnician = visitProcedure.OrderInfo.Technician;
						}
					}
					if (!string.IsNullOrEmpty(visitProcedure.OrderInfo_LaboratoryName))
					{
						item.LabName = visitProcedure.OrderInfo_LaboratoryName;
					}
					else
					{
						if (stringBuilder2.Length > 0)
						{
							stringBuilder2.Append(", ");
						}
						stringBuilder2.Append(visitProcedure.Procedure.Code);
					}
					if (!string.IsNullOrEmpty(visitProcedure.OrderInfo_LaboratoryOrderCode))
					{
						item.OrderCode = visitProcedure.OrderInfo_LaboratoryOrderCode;
					}
					if (!string.IsNullOrEmpty(visitProcedure.OrderInfo_LaboratoryName) && string.IsNullOrEmpty(visitProcedure.OrderInfo_LaboratoryOrderCode))
					{
						if (stringBuilder.Length > 0)
						{
							stringBuilder.Append(", ");
						}
						stringBuilder.Append(visitProcedure.Procedure.Code);
					}
					item.ProcedureCode = visitProcedure.Procedure.Code;
					item.ProcedureId = visitProcedure.ProcedureUid;
					item.ProcedureDescription = visitProcedure.Procedure.ShortDescription;
					// Sent is true only when the procedure has no unsent orders.
					item.Sent = !visitProcedure.OrderInfo_HasUnsentOrders;
					fndCheckoutOrdersPanelDto.orders.Add(item);
				}
			}
			if (stringBuilder.Length > 0)
			{
				fndCheckoutOrdersPanelDto.LabOrderWarningMessage = "Procedure codes require a laboratory order definition. Check configuration for procedure code(s): " + stringBuilder.ToString();
			}
			if (stringBuilder2.Length > 0)
			{
				fndCheckoutOrdersPanelDto.LaboratoryWarningMessage = "A laboratory is required for procedure code(s): " + stringBuilder2.ToString();
			}
			// SendOrderTaskMessage is copied only when the provider's setting is not null;
			// otherwise the DTO keeps its default.
			if (visit.Provider.AutoSendLabOrderMsgsNull.HasValue)
			{
				fndCheckoutOrdersPanelDto.SendOrderTaskMessage = visit.Provider.AutoSendLabOrderMsgs;
			}
			// The user row is checked only for presence. When it exists and the provider has a
			// default reviewer, that reviewer is the one preselected recipient; otherwise
			// SendOrderTaskUsers is not assigned here.
			UserPRM objectFromTable = objectContext.GetObjectFromTable<UserPRM>(user.UserUid, (ObjectContext.LoadRules)3);
			if (objectFromTable != null && visit.Provider.DefaultReviewerUid != Guid.Empty)
			{
				fndCheckoutOrdersPanelDto.SendOrderTaskUsers = new List<Guid>();
				fndCheckoutOrdersPanelDto.SendOrderTaskUsers.Add(visit.Provider.DefaultReviewerUid);
			}
			return CommandResult.Success(fndCheckoutOrdersPanelDto);
		}

		/// <summary>
		/// Reports whether the visit is completed, its appointment status, and whether the provider
		/// may complete the note. Status fields are filled only when the visit has an appointment
		/// that has a status.
		/// </summary>
		public CommandResult<FndCheckoutVisitDetailDto> GetCheckoutVisitDetail(ObjectContext objectContext, Guid visitId)
		{
			CommandResult<FndCheckoutVisitDetailDto> result;
			var fndCheckoutVisitDetailDto = new FndCheckoutVisitDetailDto();
			Visit visit = objectContext.GetObject<Visit>(visitId);
			if (visit == null)
			{
				result = CommandResult.Failure<FndCheckoutVisitDetailDto>("visitId is invalid");
			}
			else
			{
				fndCheckoutVisitDetailDto.IsCompleted = visit.IsCompleted;
				if (visit.AppointmentUid != Guid.Empty)
				{
					fndCheckoutVisitDetailDto.AppointmentUid = visit.AppointmentUid;
					if (visit.Appointment.AppointmentStatusUid != Guid.Empty)
					{
						fndCheckoutVisitDetailDto.AppointmentStatusName = visit.Appointment.AppointmentStatus.Name;
						fndCheckoutVisitDetailDto.AppointmentStatusUid = visit.Appointment.AppointmentStatusUid;
					}
				}
				// AsNullable is used with ?? so the visit's ProviderUid is used in place of the
				// rendering provider uid.
				Guid userUid = visit.RenderingProviderUid.AsNullable() ?? visit.ProviderUid;
				fndCheckoutVisitDetailDto.CanCompleteNote = _delegateSecurityService.CanCompleteNoteAsEmrProvider(objectContext, userUid);
				result = CommandResult.Success(fndCheckoutVisitDetailDto);
			}
			return result;
		}

		/// <summary>
		/// Saves only when the update succeeded. On failure, changes already made, such as a new
		/// appointment status, stay unsaved in the context.
		/// </summary>
		public CommandResult<bool> UpdateCheckoutVisitDetail(ObjectContext objectContext, CurrentUserDto user, Guid visitId, FndCheckoutVisitDetailDto visitDetailDto, IChartAccessUtility cau)
		{
			Visit visit = objectContext.GetObject<Visit>(visitId);
			if (visit == null)
			{
				return CommandResult.Failure<bool>("visitId is invalid");
			}
			CommandResult<bool> commandResult = UpdateCheckoutVisit(objectContext, user, visit, visitDetailDto, cau);
			if (commandResult.IsSuccess)
			{
				objectContext.SaveChanges();
			}
			return commandResult;
		}

		/// <summary>
		/// Billing is applied only after the visit detail update succeeds, and one SaveChanges
		/// covers both.
		/// </summary>
		public CommandResult<bool> UpdateCheckoutVisit(ObjectContext objectContext, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings, Guid visitId, Guid proposedARBatchUid, FndCheckoutVisitDto checkoutVisitDto, IChartAccessUtility cau)
		{
			Visit visit = objectContext.GetObject<Visit>(visitId);
			if (visit == null)
			{
				return CommandResult.Failure<bool>("visitId is invalid");
			}
			CommandResult<bool> result = UpdateCheckoutVisit(objectContext, user, visit, checkoutVisitDto.visitDetailDto, cau);
			if (result.IsSuccess)
			{
				UpdateCheckoutBilling(objectContext, user, currentUserSettings, visit, checkoutVisitDto.billingPanelDto);
				objectContext.SaveChanges();
			}
			return result;
		}

		/// <summary>
		/// Sets the appointment status from the DTO, then runs the EveryChange order action. When
		/// the DTO asks to complete a visit that is still open, it marks the visit completed, runs
		/// the OnClose order action and then the note completion steps. A failed order action
		/// returns at once and leaves earlier changes in the context. A completed visit is never
		/// reopened here.
		/// </summary>
		private CommandResult<bool> UpdateCheckoutVisit(ObjectContext objectContext, CurrentUserDto user, Visit visit, FndCheckoutVisitDetailDto visitDetailDto, IChartAccessUtility cau)
		{
			// An empty AppointmentUid or an unknown appointment leaves the status alone. Otherwise
			// the status uid is copied even when it is Guid.Empty.
			if (visitDetailDto.AppointmentUid != Guid.Empty)
			{
				Appointment appointment = objectContext.GetObject<Appointment>(visitDetailDto.AppointmentUid);
				if (appointment != null)
				{
					appointment.AppointmentStatusUid = visitDetailDto.AppointmentStatusUid;
				}
			}
			CommandResult<bool> commandResult = _fndDpnService.CreateOrderAction(objectContext, visit.VisitUid, RelDpnGroupOrderActionBase.OrderActionTimes.EveryChange, user, cau);
			if (!commandResult.IsSuccess)
			{
				return commandResult;
			}
			if (visitDetailDto.IsCompleted && !visit.IsCompleted)
			{
				// IsCompleted is set before the OnClose action and CompleteVisitNote, which checks
				// visit.IsCompleted before sending the immunization confirmation.
				visit.IsCompleted = true;
				CommandResult<bool> commandResult2 = _fndDpnService.CreateOrderAction(objectContext, visit.VisitUid, RelDpnGroupOrderActionBase.OrderActionTimes.OnClose, user, cau);
				if (!commandResult2.IsSuccess)
				{
					return commandResult2;
				}
				CompleteVisitNote(objectContext, visit, user.UserUid);
			}
			return CommandResult.Success(data: true);
		}

		/// <summary>
		/// Sends the orders through the procedure service first, and stops there if that fails. A
		/// task message is created and saved only when sending is turned on and recipients are
		/// listed. Otherwise this method calls no SaveChanges.
		/// </summary>
		public CommandResult<bool> UpdateCheckoutOrdersPanel(ObjectContext objectContext, IChartAccessUtility cau, CurrentUserDto user, Guid visitId, FndCheckoutOrdersPanelDto ordersPanelDto)
		{
			Visit visit = objectContext.GetObject<Visit>(visitId);
			if (visit == null)
			{
				return CommandResult.Failure<bool>("visitId is invalid");
			}
			CommandResult<bool> commandResult = _fndVisitProcedureService.SendOrders(objectContext, cau, user, visitId, ordersPanelDto.MarkAllOrdersReadyToSend, ordersPanelDto.orders);
			if (!commandResult.IsSuccess)
			{
				return commandResult;
			}
			if (ordersPanelDto.SendOrderTaskUsers != null && ordersPanelDto.SendOrderTaskMessage && ordersPanelDto.SendOrderTaskUsers.Count > 0)
			{
				CreateLabOrderTaskMsg(objectContext, visit, user.UserUid, ordersPanelDto);
				objectContext.SaveChanges();
			}
			return CommandResult.Success(data: true);
		}

		/// <summary>
		/// Uses the rendering provider, or the visit provider when there is none.
		/// MandatoryCosignature is true only when that provider requires co-signature and has at
		/// least one supervisor. When co-sign rows exist, each is listed with its supervisor link
		/// found by CosignUid, or Guid.Empty ids if the cosigner is no longer a supervisor. With no
		/// rows, every supervisor is offered with IsMessage false.
		/// </summary>
		public CommandResult<FndVisitCoSignPanelDto> GetVisitCoSignPanel(ObjectContext objectContext, Guid visitId)
		{
			Visit visit = objectContext.GetObject<Visit>(visitId);
			if (visit == null)
			{
				return CommandResult.Failure<FndVisitCoSignPanelDto>("visitId is invalid");
			}
			bool flag = false;
			Provider provider = visit.RenderingProvider;
			if (provider == null)
			{
				provider = visit.Provider;
			}
			if (provider != null && provider.MandatoryCosignature && provider.RelProviderSupervisorProvider.Count > 0)
			{
				flag = provider.MandatoryCosignature;
			}
			var fndVisitCoSignPanelDto = new FndVisitCoSignPanelDto();
			List<FndVisitCoSignDto> list = new List<FndVisitCoSignDto>();
			fndVisitCoSignPanelDto.MandatoryCosignature = flag;
			fndVisitCoSignPanelDto.ProviderId = visit.RenderingProviderUid.AsNullable();
			if (provider != null)
			{
				if (visit.VisitCoSignVisit != null && visit.VisitCoSignVisit.Count > 0)
				{
					foreach (VisitCoSign item in visit.VisitCoSignVisit)
					{
						RelProviderSupervisor relProviderSupervisor = provider.RelProviderSupervisorProvider.FindFirst("SupervisorUid = {0}", item.CosignUid);
						var fndVisitCoSignDto = new FndVisitCoSignDto
						{
							Name = ((item.CosignUid != Guid.Empty) ? item.Cosign.Name : string.Empty),
							CoSignId = ((relProviderSupervisor != null) ? relProviderSupervisor.SupervisorUid : Guid.Empty),
							RelProviderSupervisorId = ((relProviderSupervisor != null) ? relProviderSupervisor.RelProviderSupervisorUid : Guid.Empty),
							IsMessage = item.IsMessage,
							HasCosign = true
						};
						list.Add(fndVisitCoSignDto);
					}
				}
				else
				{
					List<RelProviderSupervisor> list2 = provider.RelProviderSupervisorProvider.ToList();
					if (list2 != null && list2.Count > 0)
					{
						list = list2.Select((RelProviderSupervisor relProvider) => new FndVisitCoSignDto
						{
							Name = ((relProvider.Supervisor != null) ? relProvider.Supervisor.Person.Name : string.Empty),
							CoSignId = relProvider.SupervisorUid,
							RelProviderSupervisorId = relProvider.RelProviderSupervisorUid,
							IsMessage = false,
							HasCosign = true
						}).ToList();
					}
				}
			}
			fndVisitCoSignPanelDto.VisitCoSign = list;
			return CommandResult.Success(fndVisitCoSignPanelDto);
		}

		/// <summary>
		/// Works on at most one co-sign row. It updates the first existing row, or creates a new
		/// one from the first DTO entry. An empty CoSignId is taken from the RelProviderSupervisor
		/// row named in that entry. The row is then removed, given a new cosigner or refreshed, and
		/// the context is saved whenever the visit exists.
		/// </summary>
		public CommandResult<bool> UpdateVisitCoSignPanel(ObjectContext objectContext, CurrentUserDto user, Guid visitId, FndVisitCoSignPanelDto coSignPanelDto)
		{
			Visit visit = objectContext.GetObject<Visit>(visitId);
			if (visit == null)
			{
				return CommandResult.Failure<bool>("visitId is invalid");
			}
			bool flag = false;
			VisitCoSign visitCoSign = null;
			if (visit.VisitCoSignVisit != null && visit.VisitCoSignVisit.Count > 0)
			{
				visitCoSign = visit.VisitCoSignVisit[0];
				// flag is set only when an existing row was found. A newly created row leaves it
				// false, so the remove and new-cosigner steps below skip it.
				flag = true;
			}
			else if (coSignPanelDto.VisitCoSign.Count > 0)
			{
				Guid coSignId = coSignPanelDto.VisitCoSign[0].CoSignId;
				if (coSignId == Guid.Empty)
				{
					RelProviderSupervisor objectFromTable = objectContext.GetObject<RelProviderSupervisor>(coSignPanelDto.VisitCoSign[0].RelProviderSupervisorId);
					if (objectFromTable != null)
					{
						coSignId = objectFromTable.SupervisorUid;
					}
				}
				if (coSignId != Guid.Empty)
				{
					VisitCoSignFactory visitCoSignFactory = new VisitCoSignFactory(objectContext);
					visitCoSign = visitCoSignFactory.CreateObject(Guid.NewGuid());
					visitCoSign.VisitUid = visit.VisitUid;
					visitCoSign.ForwardDate = DateTime.Today;
					visitCoSign.CosignUid = coSignId;
					visitCoSign.IsMessage = coSignPanelDto.VisitCoSign[0].IsMessage;
					visitCoSign.CosignSignatureUid = FindProviderSignature(objectContext, visitCoSign.CosignUid);
					visitCoSign.IsApproved = VisitCoSign.IsApproveds.Sent;
					visit.VisitCoSignVisit.Add(visitCoSign);
				}
			}
			// An existing row is deleted when the panel sends no cosigner, and the current user is
			// not the cosigner but is the one who completed the row. Example: user U completed a
			// row sent to supervisor S and then clears the panel, so the row is removed and
			// deleted.
			if (flag && coSignPanelDto.VisitCoSign.Count == 0 && !visitCoSign.CosignUid.Equals(user.UserUid) && visitCoSign.CompletedUid.Equals(user.UserUid))
			{
				visit.VisitCoSignVisit.Remove(visitCoSign);
				visitCoSign.Delete();
				flag = false;
			}
			// A new cosigner gets today's forward date and that cosigner's latest signature. The
			// approval state is handled below.
			if (flag && coSignPanelDto.VisitCoSign.Count > 0 && !visitCoSign.CosignUid.Equals(coSignPanelDto.VisitCoSign[0].CoSignId))
			{
				visitCoSign.ForwardDate = DateTime.Today;
				visitCoSign.CosignUid = coSignPanelDto.VisitCoSign[0].CoSignId;
				visitCoSign.CosignSignatureUid = FindProviderSignature(objectContext, visitCoSign.CosignUid);
			}
			// Deleted or detached rows are skipped, so a row removed above is not touched again.
			if (visitCoSign != null && visitCoSign.Row.RowState != System.Data.DataRowState.Deleted && visitCoSign.Row.RowState != System.Data.DataRowState.Detached)
			{
				// While the visit is open the row goes back to Incompleted. Once the visit is
				// completed, the row keeps its current state.
				if (!visit.IsCompleted)
				{
					visitCoSign.IsApproved = VisitCoSign.IsApproveds.Incompleted;
				}
				// CompletedUid becomes the current user unless the row is approved and already has
				// someone in CompletedUid.
				if (visitCoSign.IsApproved != VisitCoSign.IsApproveds.Approved || visitCoSign.CompletedUid.Equals(Guid.Empty))
				{
					visitCoSign.CompletedUid = user.UserUid;
				}
				if (coSignPanelDto.VisitCoSign.Count > 0)
				{
					visitCoSign.IsMessage = coSignPanelDto.VisitCoSign[0].IsMessage;
				}
				visitCoSign.IsCompleted = visit.IsCompleted;
			}
			objectContext.SaveChanges();
			return CommandResult.Success(data: true);
		}

		/// <summary>
		/// Runs the checks in a fixed order and returns one entry, tagged with its FixItType, for
		/// each check that produced text. An empty list means no check produced text. The billing
		/// time check runs first and can change procedure billing time XML and units in the
		/// context, though this method does not save.
		/// </summary>
		public CommandResult<List<CompleteNoteValidationDto>> CompleteNoteValidation(ObjectContext objectContext, Guid visitId, List<Guid> listAddinsToRun, TokenType currentUserTokenType)
		{
			Visit visit = objectContext.GetObject<Visit>(visitId);
			if (visit == null)
			{
				return CommandResult.Failure<List<CompleteNoteValidationDto>>("visitId is invalid");
			}
			var list = new List<CompleteNoteValidationDto>();
			string text = CheckProcBillingTimesWarnings(visit);
			if (!string.IsNullOrEmpty(text))
			{
				list.Add(new CompleteNoteValidationDto
				{
					FixItErrorMsg = text,
					FixItType = FixItTypes.ProcedureBillingTime
				});
			}
			text = CanCloseAddinsWarning(visit, listAddinsToRun);
			if (!string.IsNullOrEmpty(text))
			{
				list.Add(new CompleteNoteValidationDto
				{
					FixItErrorMsg = text,
					FixItType = FixItTypes.CanCloseAddins
				});
			}
			text = ProcedureWarnings(visit);
			if (!string.IsNullOrEmpty(text))
			{
				list.Add(new CompleteNoteValidationDto
				{
					FixItErrorMsg = text,
					FixItType = FixItTypes.Procedure
				});
			}
			text = ImmunizationRequiredFieldsWarning(visit);
			if (!string.IsNullOrEmpty(text))
			{
				list.Add(new CompleteNoteValidationDto
				{
					FixItErrorMsg = text,
					FixItType = FixItTypes.ImmunizationRequiredFields
				});
			}
			text = PrescribeWarning(visit);
			if (!string.IsNullOrEmpty(text))
			{
				list.Add(new CompleteNoteValidationDto
				{
					FixItErrorMsg = text,
					FixItType = FixItTypes.Prescriptions
				});
			}
			text = OrdersWarning(visit);
			if (!string.IsNullOrEmpty(text))
			{
				list.Add(new CompleteNoteValidationDto
				{
					FixItErrorMsg = text,
					FixItType = FixItTypes.Orders
				});
			}
			text = TranscriptionWarning(visit);
			if (!string.IsNullOrEmpty(text))
			{
				list.Add(new CompleteNoteValidationDto
				{
					FixItErrorMsg = text,
					FixItType = FixItTypes.VoiceTranscription
				});
			}
			text = DpnRequiredCompleteWarning(visit, currentUserTokenType);
			if (!string.IsNullOrEmpty(text))
			{
				list.Add(new CompleteNoteValidationDto
				{
					FixItErrorMsg = text,
					FixItType = FixItTypes.DpnRequiredComplete
				});
			}
			return CommandResult.Success(list);
		}

		/// <summary>
		/// Runs the ApplyHMRulesToPatients stored procedure for the patient with a null rule uid
		/// and a timeout of 0, which means no time limit. It returns the scalar when that is an
		/// int, and 0 otherwise.
		/// </summary>
		public CommandResult<int> ClinicalDecisionSupportRulesApply(ObjectContext objectContext, Guid patientId)
		{
			CommandResult<int> result;
			Patient objectFromTable = objectContext.GetObject<Patient>(patientId);
			if (objectFromTable == null)
			{
				result = CommandResult.Failure<int>("patientId is invalid");
			}
			else
			{
				int num = 0;
				DbObjectContextCommand dbObjectContextCommand = new DbObjectContextCommand("ApplyHMRulesToPatients");
				dbObjectContextCommand.CommandType = System.Data.CommandType.StoredProcedure;
				dbObjectContextCommand.CommandTimeout = 0;
				dbObjectContextCommand.AddParameter("@PatientUid", patientId);
				dbObjectContextCommand.AddParameter("@HMRuleUid", DBNull.Value);
				object obj = objectContext.ExecuteScalar(dbObjectContextCommand);
				if (obj != null && obj is int)
				{
					num = (int)obj;
				}
				result = CommandResult.Success(num);
			}
			return result;
		}

		/// <summary>
		/// Runs the OnSave order action for the visit. The visit id is not checked here, and this
		/// method saves nothing.
		/// </summary>
		public CommandResult SaveNote(ObjectContext objectContext, CurrentUserDto user, Guid visitId, IChartAccessUtility cau)
		{
			CommandResult<bool> result = _fndDpnService.CreateOrderAction(objectContext, visitId, RelDpnGroupOrderActionBase.OrderActionTimes.OnSave, user, cau);
			return result;
		}

		public CommandResult<bool> HasIncompleteCdsm(ObjectContext objectContext, Guid visitId)
		{
			CommandResult<bool> result;
			Visit objectFromTable = objectContext.GetObject<Visit>(visitId);
			if (objectFromTable == null)
			{
				result = CommandResult.Failure<bool>("visitId is invalid");
			}
			else
			{
				// Performed procedures are checked first, and the ordered check runs only when the
				// performed check finds nothing.
				result = (CommandResult<bool>)(HasIncompleteCdsm(objectContext, objectFromTable, isPerformed: true) || HasIncompleteCdsm(objectContext, objectFromTable, isPerformed: false));
			}
			return result;
		}

		/// <summary>
		/// Runs the same two checks as HasIncompleteCdsm but reports them separately: performed
		/// procedures as SpCdsm and ordered ones under FixItTypes.Orders.
		/// </summary>
		public CommandResult<List<CompleteNoteValidationDto>> IncompleteNoteValidation(ObjectContext objectContext, Guid visitId)
		{
			CommandResult<List<CompleteNoteValidationDto>> result;
			Visit objectFromTable = objectContext.GetObject<Visit>(visitId);
			if (objectFromTable == null)
			{
				result = CommandResult.Failure<List<CompleteNoteValidationDto>>("visitId is invalid");
			}
			else
			{
				var list = new List<CompleteNoteValidationDto>();
				if (HasIncompleteCdsm(objectContext, objectFromTable, isPerformed: true))
				{
					list.Add(new CompleteNoteValidationDto
					{
						FixItErrorMsg = "Services Performed CDSM has not been completed",
						FixItType = FixItTypes.SpCdsm
					});
				}
				if (HasIncompleteCdsm(objectContext, objectFromTable, isPerformed: false))
				{
					list.Add(new CompleteNoteValidationDto
					{
						FixItErrorMsg = "Services Ordered CDSM has not been completed",
						FixItType = FixItTypes.Orders
					});
				}
				result = CommandResult.Success(list);
			}
			return result;
		}

		/// <summary>
		/// Looks at non-deleted procedures with the requested IsPerformed value. It returns true at
		/// the first one whose CDSM button status is Required, found from its code, up to four
		/// modifiers (null when absent) and the visit.
		/// </summary>
		private bool HasIncompleteCdsm(ObjectContext objectContext, Visit visit, bool isPerformed)
		{
			foreach (VisitProcedure item in visit.VisitProcedureVisit)
			{
				if (!item.IsDelete && item.IsPerformed == isPerformed)
				{
					AucCdsmStatus aucCdsmButtonStatus = _cdsmCodeService.GetAucCdsmButtonStatus(objectContext, item.Code, item.ProcedureModifier1?.Modifier, item.ProcedureModifier2?.Modifier, item.ProcedureModifier3?.Modifier, item.ProcedureModifier4?.Modifier, visit.VisitUid);
					if (aucCdsmButtonStatus == AucCdsmStatus.Required)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
