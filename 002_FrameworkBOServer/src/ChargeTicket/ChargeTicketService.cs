/*
 * Builds the charge ticket category lists shown for a visit and adds or deletes visit procedures
 * chosen from them. Each Get method returns an empty list for an empty visit id. Otherwise it
 * loads the ticket info from the repository and assembles, in order, an optional patient list, an
 * optional provider most-frequently-used category, a synthetic "All" category and the ticket's own
 * sorted categories. Adding routes each service order to the visit procedure service, or to the
 * DST service when it carries a Dx, and collects every outcome into one shared result object. It
 * then refreshes the provider's "SP_DST" and "SO_DST" lists with the ids that were added. Deleting
 * maps each order and folds each outcome into its own result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.ChargeTicket;
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.FND.FndVisitProcedure;
using AppService.Core.Models.Security;
using AppService.Core.Utilities;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.ChargeTicket;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.ChargeTicket;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.ChargeTicket
{
	/// <summary>
	/// Apart from its injected dependencies the service keeps no fields, so each call builds its
	/// results from scratch.
	/// </summary>
	public class ChargeTicketService : IChargeTicketService
	{
		/// <summary>
		/// Turns an incoming service order into the OrderServiceDetailDto used by both add paths
		/// and by delete.
		/// </summary>
		private readonly IAutoTypeMapper<IChargeTicketServiceOrderDto, OrderServiceDetailDto> orderServiceDetailMapper;
		/// <summary>
		/// Maps a service-ordered row to a proc item, which the repository then turns into a
		/// display detail.
		/// </summary>
		private readonly IAutoTypeMapper<RelChargeTicketSO, IChargeTicketProcItemDto> chargeTicketItemSOMapper;
		/// <summary>
		/// Maps a service-performed row to a proc item, which the repository then turns into a
		/// display detail.
		/// </summary>
		private readonly IAutoTypeMapper<RelChargeTicketSP, IChargeTicketProcItemDto> chargeTicketItemSPMapper;
		/// <summary>
		/// Supplies categories, rows, panels, most-frequently-used lists and provider lookup, and
		/// applies the vaccine procedure types.
		/// </summary>
		private readonly IChargeTicketRepository chargeTicketRepository;
		/// <summary>
		/// Used only for service orders that carry a Dx.
		/// </summary>
		private readonly IDSTService dstService;
		/// <summary>
		/// Used for adds without a Dx and for every delete.
		/// </summary>
		private readonly IFndVisitProcedureService fndVisitProcedureService;

		public ChargeTicketService(IChargeTicketRepository chargeTicketRepository,
			IAutoTypeMapper<RelChargeTicketSP, IChargeTicketProcItemDto> chargeTicketItemSPMapper,
			IAutoTypeMapper<RelChargeTicketSO, IChargeTicketProcItemDto> chargeTicketItemSOMapper,
			IAutoTypeMapper<IChargeTicketServiceOrderDto, OrderServiceDetailDto> orderServiceDetailMapper,
			IFndVisitProcedureService fndVisitProcedureService,
			IDSTService dstService)
		{
			this.chargeTicketRepository = chargeTicketRepository;
			this.chargeTicketItemSPMapper = chargeTicketItemSPMapper;
			this.chargeTicketItemSOMapper = chargeTicketItemSOMapper;
			this.dstService = dstService;
			this.orderServiceDetailMapper = orderServiceDetailMapper;
			this.fndVisitProcedureService = fndVisitProcedureService;
		}

		/// <summary>
		/// Processes each order on its own, and a failed order only adds to result.Errors without
		/// stopping the others. For example, with two performed orders that succeed and one
		/// unperformed order with no Code, AddedSPIds holds two ids, AddedSOIds stays empty and
		/// Errors holds "Procedure Code is required".
		/// </summary>
		public ChargeTicketAddProcedureResult AddVisitProcedure(ObjectContext objectContext, ChargeTicketServiceArguments.AddVisitProcedureArgs args,
			TokenType currentUserTokenType)
		{
			var result = new ChargeTicketAddProcedureResult();
			// The Guid returned here, not args.User, owns the lists refreshed after the loop.
			Guid userId = this.chargeTicketRepository.DetermineProviderForAddVisitProcedures(objectContext, args.User, args.VisitId);

			foreach(IChargeTicketServiceOrderDto serviceOrder in args.ServiceOrders)
			{
				// A null Dx selects the plain visit procedure path, and any non-null Dx selects
				// the DST path.
				if (serviceOrder.Dx == null)
				{
					this.AddVisitProcedure(objectContext, args, serviceOrder, result);
				}
				else
				{
					this.AddVisitProcedureWithDx(objectContext, args, serviceOrder, result);
				}
			}

			// These list names match the ones CreateProviderMfuCategory reads, so added procedures
			// can feed that category. Both calls run even when a list of added ids is empty.
			this.chargeTicketRepository.UpdateMfuMruListForUser(objectContext, userId, "SP_DST", result.AddedSPIds, currentUserTokenType);
			this.chargeTicketRepository.UpdateMfuMruListForUser(objectContext, userId, "SO_DST", result.AddedSOIds, currentUserTokenType);

			return result;
		}

		/// <summary>
		/// Has no Dx branch: every order goes through the visit procedure service, restricted by
		/// args.RestrictedVisitIds.
		/// </summary>
		public ChargeTicketDeleteProcedureResult DeleteVisitProcedure(ObjectContext objectContext, ChargeTicketServiceArguments.DeleteVisitProcedureArgs args)
		{
			var result = new ChargeTicketDeleteProcedureResult();
			foreach (IChargeTicketServiceOrderDto serviceOrder in args.ServiceOrders)
			{
				var orderServiceDetailDto = this.orderServiceDetailMapper.Map(serviceOrder);

				CommandResult<DeletedVisitProcedureResultDto> deleteResult = this.fndVisitProcedureService.DeleteVisitProcedure(
					objectContext, args.RestrictedVisitIds, args.User, orderServiceDetailDto);
				this.AddResultToDeleteProcedureResult(serviceOrder, deleteResult, result);
			}

			return result;
		}

		/// <summary>
		/// Passes straight through to the repository and adds nothing.
		/// </summary>
		public ChargeTicketDetailDto GetChargeTicketProcedureDetail(ObjectContext objectContext, Guid procedureUid)
		{
			ChargeTicketDetailDto result = this.chargeTicketRepository.GetChargeTicketProcedureDetail(objectContext, procedureUid);
			return result;
		}

		/// <summary>
		/// Fetches ticket info as a ServiceOrder ticket, so the provider category later reads the
		/// "SO_DST" list.
		/// </summary>
		public IEnumerable<ChargeTicketCategoryDetail> GetSOChargeTicket(ObjectContext objectContext, ChargeTicketServiceArguments.GetDetailsArgs args)
		{
			if (args.VisitId == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			var chargeTicketInfo = this.chargeTicketRepository.GetChargeTicketInfo(objectContext, args.User, args.VisitId,
				ChargeTicketCategoryDetail.ChargeTicketType.ServiceOrder,
				args.CurrentUserTokenType);

			return this.CreateSOChargeTicketCategoryDetails(objectContext, chargeTicketInfo, args.ChargeTicketConfig);
		}

		/// <summary>
		/// Fetches ticket info as a ServicePerformed ticket, so the provider category later reads
		/// the "SP_DST" list.
		/// </summary>
		public IEnumerable<ChargeTicketCategoryDetail> GetSPChargeTicket(ObjectContext objectContext, ChargeTicketServiceArguments.GetDetailsArgs args)
		{
			if (args.VisitId == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			var chargeTicketInfo = this.chargeTicketRepository.GetChargeTicketInfo(objectContext, args.User, args.VisitId,
				ChargeTicketCategoryDetail.ChargeTicketType.ServicePerformed,
				args.CurrentUserTokenType);

			return this.CreateSPChargeTicketCategoryDetails(objectContext, chargeTicketInfo, args.ChargeTicketConfig);
		}

		/// <summary>
		/// Uses the ServicePerformed ticket type like GetSPChargeTicket, but builds its categories
		/// with the visit checkout filter.
		/// </summary>
		public IEnumerable<ChargeTicketCategoryDetail> GetVisitCheckoutChargeTicket(ObjectContext objectContext, ChargeTicketServiceArguments.GetDetailsArgs args)
		{
			if (args.VisitId == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			var chargeTicketInfo = this.chargeTicketRepository.GetChargeTicketInfo(objectContext, args.User, args.VisitId,
				ChargeTicketCategoryDetail.ChargeTicketType.ServicePerformed,
				args.CurrentUserTokenType);

			return this.CreateVisitCheckoutChargeTicketCategoryDetails(objectContext, chargeTicketInfo, args.ChargeTicketConfig);
		}

		/// <summary>
		/// Builds the categories first because the "All" entry needs their ids. The output order is
		/// patient list, provider list, "All", then the sorted categories.
		/// </summary>
		private IEnumerable<ChargeTicketCategoryDetail> CreateSPChargeTicketCategoryDetails(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
		{
			var chargeTicketCategoryDetails = this.GetSPCategoryDetails(objectContext, chargeTicketInfo);

			var result = new List<ChargeTicketCategoryDetail>();
			if (chargeTicketConfig.PatientConfig.IsIncludePatientCategory)
			{
				result.Add(this.CreatePatientListCategory(objectContext, chargeTicketInfo, chargeTicketConfig));
			}

			if (chargeTicketConfig.ProviderConfig.IsIncludeProviderMfuCategory)
			{
				result.Add(this.CreateProviderMfuCategory(objectContext, chargeTicketInfo, chargeTicketConfig));
			}

			// With an empty ticket id GetSPCategoryDetails has already returned no categories, so
			// "All" is left out. The patient and provider categories can still appear.
			if (chargeTicketInfo.Id != Guid.Empty)
			{
				// Create "All" Buttons
				result.Add(this.CreateAllCategory(chargeTicketCategoryDetails, chargeTicketInfo));
			}

			result.AddRange(chargeTicketCategoryDetails);
			return result;
		}

		/// <summary>
		/// Same assembly as the SP version, but over service-ordered rows.
		/// </summary>
		private IEnumerable<ChargeTicketCategoryDetail> CreateSOChargeTicketCategoryDetails(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
		{
			var chargeTicketCategoryDetails = this.GetSOCategoryDetails(objectContext, chargeTicketInfo);
			var result = new List<ChargeTicketCategoryDetail>();
			if (chargeTicketConfig.PatientConfig.IsIncludePatientCategory)
			{
				result.Add(this.CreatePatientListCategory(objectContext, chargeTicketInfo, chargeTicketConfig));
			}

			if (chargeTicketConfig.ProviderConfig.IsIncludeProviderMfuCategory)
			{
				result.Add(this.CreateProviderMfuCategory(objectContext, chargeTicketInfo, chargeTicketConfig));
			}

			// Mirrors the SP rule: no ticket id means no categories and no "All" entry.
			if (chargeTicketInfo.Id != Guid.Empty)
			{
				// Create "All" Buttons
				result.Add(this.CreateAllCategory(chargeTicketCategoryDetails, chargeTicketInfo));
			}

			result.AddRange(chargeTicketCategoryDetails);
			return result;
		}


		/// <summary>
		/// Differs from the SP builder in three ways: it has no patient category, it drops
		/// categories that have no items, and it marks the kept categories IsHidden. The "All"
		/// entry still lists their ids.
		/// </summary>
		private IList<ChargeTicketCategoryDetail> CreateVisitCheckoutChargeTicketCategoryDetails(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo,
			ChargeTicketConfig chargeTicketConfig)
		{
			// The filter runs before CreateAllCategory, so ChildCategories names only categories
			// that have at least one item.
			var chargeTicketCategoryDetails = this.GetChargeTicketCategoryDetailsForVisitCheckout(objectContext, chargeTicketInfo)
				.Where(c => c.Items.Any())
				.Select(x => x).ToList();
			foreach (ChargeTicketCategoryDetail ctCategoryDetail in chargeTicketCategoryDetails)
			{
				ctCategoryDetail.ChargeTicketCategory.IsHidden = true;
			}

			var result = new List<ChargeTicketCategoryDetail>();

			if (chargeTicketConfig.ProviderConfig.IsIncludeProviderMfuCategory)
			{
				result.Add(this.CreateProviderMfuCategory(objectContext, chargeTicketInfo, chargeTicketConfig));
			}

			if (chargeTicketInfo.Id != Guid.Empty)
			{

				// Create "All" Buttons
				result.Add(this.CreateAllCategory(chargeTicketCategoryDetails, chargeTicketInfo));
			}

			result.AddRange(chargeTicketCategoryDetails);
			return result;
		}

		/// <summary>
		/// Fills the Items of every category before sorting, so the sort reorders categories that
		/// are already complete.
		/// </summary>
		private IList<ChargeTicketCategoryDetail> GetSPCategoryDetails(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo)
		{
			if (chargeTicketInfo.Id == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			IList<ChargeTicketCategoryDetail> chargeTicketCategoryDetails = this.chargeTicketRepository.GetCategoriesForChargeTicketSP(objectContext, chargeTicketInfo);
			foreach (ChargeTicketCategoryDetail chargeTicketCategory in chargeTicketCategoryDetails)
			{
				this.AddChargeTicketDetailsToSPCategory(objectContext, chargeTicketCategory);
			}

			return this.SortChargeTicketCategories(chargeTicketCategoryDetails);
		}

		/// <summary>
		/// Turns each row into a detail. Null details, meaning empty panels or inactive single
		/// procedures, are skipped. The rest are sorted by DisplayName.
		/// </summary>
		private void AddChargeTicketDetailsToSPCategory(ObjectContext objectContext, ChargeTicketCategoryDetail category)
		{
			// Update the details list with procedures or panels
			IEntityObjectList<RelChargeTicketSP> chargeTicketSPList = this.chargeTicketRepository.GetRelChargeTicketSPRows(objectContext, category);
			var details = new List<ChargeTicketDetailDto>();
			foreach (RelChargeTicketSP spRow in chargeTicketSPList)
			{
				ChargeTicketDetailDto detail = this.CreateSPChargeTicketDetails(objectContext, spRow);
				if (detail != null)
				{
					details.Add(detail);
				}
			}

			category.Items = details
				.OrderBy(n => n.DisplayName)
				.ToList();

			// Runs after Items is assigned, so the repository works on the final sorted list.
			this.chargeTicketRepository.AddProcedureTypeOfVaccines(objectContext, category.Items);
		}

		/// <summary>
		/// Service-ordered counterpart of GetSPCategoryDetails, with the same empty-ticket rule.
		/// </summary>
		private IList<ChargeTicketCategoryDetail> GetSOCategoryDetails(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo)
		{
			if (chargeTicketInfo.Id == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			IList<ChargeTicketCategoryDetail> chargeTicketCategoryDetails = this.chargeTicketRepository.GetCategoriesForChargeTicketSO(objectContext, chargeTicketInfo);
			foreach (ChargeTicketCategoryDetail chargeTicketCategory in chargeTicketCategoryDetails)
			{
				this.AddChargeTicketDetailsToSOCategory(objectContext, chargeTicketCategory);
			}

			return this.SortChargeTicketCategories(chargeTicketCategoryDetails);
		}

		/// <summary>
		/// Same as the SP version, but reads service-ordered rows and uses the SO mapper for single
		/// procedures.
		/// </summary>
		private void AddChargeTicketDetailsToSOCategory(ObjectContext objectContext, ChargeTicketCategoryDetail category)
		{
			// Update the details list with procedures or panels
			IEntityObjectList<RelChargeTicketSO> chargeTicketSOList = this.chargeTicketRepository.GetRelChargeTicketSORows(objectContext, category);
			var details = new List<ChargeTicketDetailDto>();
			foreach (RelChargeTicketSO soRow in chargeTicketSOList)
			{
				ChargeTicketDetailDto detail = this.CreateSOChargeTicketDetails(objectContext, soRow);
				if (detail != null)
				{
					details.Add(detail);
				}
			}

			category.Items = details
				.OrderBy(n => n.DisplayName)
				.ToList();

			// Runs after Items is assigned, so the repository works on the final sorted list.
			this.chargeTicketRepository.AddProcedureTypeOfVaccines(objectContext, category.Items);
		}

		/// <summary>
		/// Reads the same service-performed categories as the SP ticket, but fills them through the
		/// visit checkout item filter.
		/// </summary>
		private IList<ChargeTicketCategoryDetail> GetChargeTicketCategoryDetailsForVisitCheckout(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo)
		{
			if (chargeTicketInfo.Id == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			IList<ChargeTicketCategoryDetail> chargeTicketCategoryDetails = this.chargeTicketRepository.GetCategoriesForChargeTicketSP(objectContext, chargeTicketInfo);
			foreach (ChargeTicketCategoryDetail chargeTicketCategory in chargeTicketCategoryDetails)
			{
				this.AddChargeTicketDetailsForVisitCheckout(objectContext, chargeTicketCategory);
			}

			return this.SortChargeTicketCategories(chargeTicketCategoryDetails);
		}

		private void AddChargeTicketDetailsForVisitCheckout(ObjectContext objectContext, ChargeTicketCategoryDetail category)
		{
			// Queries rows directly instead of through the repository. The category id fills the
			// {0} placeholder, and the filter keeps only rows whose procedure is active and
			// flagged IsEM.
			IEntityObjectList<RelChargeTicketSP> chargeTicketSPList = new RelChargeTicketSPFactory(objectContext)
				// Specifically for Visit Checkout we want to show only active EM codes
				.Find("RelChargeTicketCategorySPUid = {0} AND Procedure.Inactive=0 AND Procedure.IsEM=1", category.ChargeTicketCategory.Id);
			var details = new List<ChargeTicketDetailDto>();
			foreach (RelChargeTicketSP spRow in chargeTicketSPList)
			{
				// Panels are still built through CreateSPChargeTicketDetails, so a panel with no
				// procedures is dropped here too.
				ChargeTicketDetailDto detail = this.CreateSPChargeTicketDetails(objectContext, spRow);
				if (detail != null)
				{
					details.Add(detail);
				}
			}

			category.Items = details
				.OrderBy(n => n.DisplayName)
				.ToList();

			this.chargeTicketRepository.AddProcedureTypeOfVaccines(objectContext, category.Items);
		}

		/// <summary>
		/// Builds a synthetic category with an empty Id and DisplayOrder 0 that carries no Items,
		/// only ChildCategories. For categories with ids A and B, ChildCategories is [A, B], in the
		/// order passed in.
		/// </summary>
		private ChargeTicketCategoryDetail CreateAllCategory(IList<ChargeTicketCategoryDetail> categories, ChargeTicketInfo chargeTicketInfo)
		{
			IList<Guid> categoryIds = categories.Select(x => x.ChargeTicketCategory.Id).ToList();
			return new ChargeTicketCategoryDetail
			{
				TicketType = chargeTicketInfo.TicketType,
				ChargeTicketId = chargeTicketInfo.Id,
				ChargeTicketCategory = new ChargeTicketCategoryDto
				{
					Id = Guid.Empty,
					DisplayOrder = 0,
					Name = "All"
				},
				ChildCategories = categoryIds
			};
		}

		/// <summary>
		/// Names the category from the patient: PatientName "Smith" gives "Smith List", and a null
		/// or empty name gives "Frequently used orders". The fixed SystemGuid.KDB_PATIENT_MFU id
		/// sets it apart from the provider category.
		/// </summary>
		private ChargeTicketCategoryDetail CreatePatientListCategory(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
		{
			string categoryName = !string.IsNullOrEmpty(chargeTicketInfo.PatientName) ?
				chargeTicketInfo.PatientName + " List" :
				"Frequently used orders";

			IList<ChargeTicketDetailDto> proceduresOrganizedFromPatientList = this.chargeTicketRepository
				.GetPatientProcedures(objectContext, chargeTicketInfo, chargeTicketConfig);

			return new ChargeTicketCategoryDetail
			{
				TicketType = chargeTicketInfo.TicketType,
				ChargeTicketId = chargeTicketInfo.Id,
				ChargeTicketCategory = new ChargeTicketCategoryDto
				{
					Id = SystemGuid.KDB_PATIENT_MFU,
					DisplayOrder = 0,
					Name = categoryName
				},
				Items = proceduresOrganizedFromPatientList
			};
		}

		/// <summary>
		/// Chooses the list by ticket type: ServicePerformed reads "SP_DST" and any other type
		/// reads "SO_DST", the same names AddVisitProcedure writes.
		/// </summary>
		private ChargeTicketCategoryDetail CreateProviderMfuCategory(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
		{
			var listName = chargeTicketInfo.TicketType == ChargeTicketCategoryDetail.ChargeTicketType.ServicePerformed ? "SP_DST" : "SO_DST";
			IList<ChargeTicketDetailDto> mfuProcedures = this.chargeTicketRepository.GetProviderMfuProcedures(objectContext, listName, chargeTicketInfo, chargeTicketConfig);

			string categoryName = "*Frequently used orders";

			var result = new ChargeTicketCategoryDetail
			{
				TicketType = chargeTicketInfo.TicketType,
				ChargeTicketId = chargeTicketInfo.Id,
			};

			// IsDefaultSelectedCategory is set only on this category among those built here.
			result.ChargeTicketCategory = new ChargeTicketCategoryDto
			{
				Id = SystemGuid.KDB_MFU,
				DisplayOrder = 0,
				Name = categoryName,
				IsDefaultSelectedCategory = true
			};
			result.Items = new List<ChargeTicketDetailDto>();

			result.Items = mfuProcedures;
			return result;
		}

		#region Private Methods

		/// <summary>
		/// Validates, maps and adds through the visit procedure service, then folds the outcome
		/// into the shared result.
		/// </summary>
		private void AddVisitProcedure(ObjectContext objectContext, ChargeTicketServiceArguments.AddVisitProcedureArgs args, IChargeTicketServiceOrderDto serviceOrder,
			ChargeTicketAddProcedureResult chargeTicketAddProcedureResult)
		{
			// A failed check has already recorded its error, so the order is only skipped.
			if (!this.HasAllRequiredFieldsForAddProcedure(serviceOrder, chargeTicketAddProcedureResult))
			{
				return;
			}

			OrderServiceDetailDto orderServiceDetailDto = this.orderServiceDetailMapper.Map(serviceOrder);

			var result = this.fndVisitProcedureService.AddVisitProcedure(objectContext,
				args.RestrictedVisitIds,
				args.User,
				args.CurrentUserSettings,
				args.VisitId,
				orderServiceDetailDto);
			this.AddProcedureResultToAddProcedureResult(serviceOrder, result, chargeTicketAddProcedureResult);
		}

		/// <summary>
		/// Wraps the visit id, Dx and mapped order detail in one DTO for the DST service.
		/// </summary>
		private void AddVisitProcedureWithDx(ObjectContext objectContext, ChargeTicketServiceArguments.AddVisitProcedureArgs args, IChargeTicketServiceOrderDto serviceOrder,
			ChargeTicketAddProcedureResult chargeTicketAddProcedureResult)
		{
			if (!this.HasAllRequiredFieldsForAddProcedure(serviceOrder, chargeTicketAddProcedureResult))
			{
				return;
			}

			OrderServiceDetailDto orderServiceDetailDto = this.orderServiceDetailMapper.Map(serviceOrder);
			var dstDxDataDto = new DstAddVisitProcedureDxDto
			{
				VisitId = args.VisitId,
				Dx = serviceOrder.Dx,
				OrderServiceDetail = orderServiceDetailDto
			};

			// When args.DstConfigId has no value, Guid.Empty is passed as the config id.
			var result = this.dstService.AddVisitProcedure(objectContext,
				args.RestrictedVisitIds,
				args.User,
				args.CurrentUserSettings,
				args.DstConfigId.HasValue ? args.DstConfigId.Value : Guid.Empty,
				dstDxDataDto);
			this.AddProcedureWithDxResultToAddProcedureResult(serviceOrder, result, chargeTicketAddProcedureResult);
		}

		/// <summary>
		/// Checks run in a fixed order and stop at the first failure, so each order adds at most
		/// one error. For example, an empty ProcedureId together with an empty Code yields only
		/// "Procedure Id is required".
		/// </summary>
		private bool HasAllRequiredFieldsForAddProcedure(IChargeTicketServiceOrderDto serviceOrder, ChargeTicketAddProcedureResult chargeTicketAddProcedureResult)
		{
			if (serviceOrder.ProcedureId == Guid.Empty)
			{
				chargeTicketAddProcedureResult.Errors.Add("Procedure Id is required");
				return false;
			}

			if (string.IsNullOrEmpty(serviceOrder.Code))
			{
				chargeTicketAddProcedureResult.Errors.Add("Procedure Code is required");
				return false;
			}

			if (string.IsNullOrEmpty(serviceOrder.ShortDescription))
			{
				chargeTicketAddProcedureResult.Errors.Add("Short Description is required");
				return false;
			}

			return true;
		}

		/// <summary>
		/// On success, IsPerformed decides whether the message, id and code go into the SP lists or
		/// the SO lists. The id lists later drive the provider list refresh.
		/// </summary>
		private void AddProcedureResultToAddProcedureResult(IChargeTicketServiceOrderDto serviceOrder, CommandResult<CreatedVisitProcedureResultDto> result,
			ChargeTicketAddProcedureResult chargeTicketAddProcedureResult)
		{
			if (result.IsSuccess)
			{
				// As in the diagnosis path, the flag is only raised, never cleared, so it stays set
				// for the whole batch once any add changed immunizations.
				if (result.Result.ImmunizationsChanged)
				{
					chargeTicketAddProcedureResult.ImmunizationsChanged = result.Result.ImmunizationsChanged;
				}
				if (serviceOrder.IsPerformed)
				{
					chargeTicketAddProcedureResult.SPsAddedMessages.Add("SP " + this.GetDescriptionFromServiceOrder(serviceOrder));
					chargeTicketAddProcedureResult.AddedSPIds.Add(serviceOrder.ProcedureId);
					chargeTicketAddProcedureResult.AddedSPCodes.Add(serviceOrder.Code);
				}
				else
				{
					chargeTicketAddProcedureResult.SOsAddedMessages.Add("SO " + this.GetDescriptionFromServiceOrder(serviceOrder));
					chargeTicketAddProcedureResult.AddedSOIds.Add(serviceOrder.ProcedureId);
					chargeTicketAddProcedureResult.AddedSOCodes.Add(serviceOrder.Code);
				}
			}
			else
			{
				string errorMessage = result.GetValidationResultErrorMessages();
				// Prefixes the service's messages unless they already say "Failed to add". For
				// example, "Code inactive" for "(99213) Office visit" becomes "Failed to add
				// procedure (99213) Office visit. Code inactive".
				if (!errorMessage.Contains("Failed to add"))
				{
					errorMessage = "Failed to add procedure " + this.GetDescriptionFromServiceOrder(serviceOrder) + ". " + errorMessage;
				}

				chargeTicketAddProcedureResult.Errors.Add(!string.IsNullOrEmpty(errorMessage) ? errorMessage : "Add Procedure Failed!");
			}
		}

		/// <summary>
		/// Same folding as the plain path, but the DST result can also raise
		/// ShouldRunDrugScreening. Like ImmunizationsChanged, that flag is only ever set to true
		/// and never cleared.
		/// </summary>
		private void AddProcedureWithDxResultToAddProcedureResult(IChargeTicketServiceOrderDto serviceOrder, CommandResult<DstDxTextDto> result,
			ChargeTicketAddProcedureResult chargeTicketAddProcedureResult)
		{
			if (result.IsSuccess)
			{
				if (result.Result.ImmunizationsChanged)
				{
					chargeTicketAddProcedureResult.ImmunizationsChanged = result.Result.ImmunizationsChanged;
				}

				if (result.Result.ShouldRunDrugScreening)
				{
					chargeTicketAddProcedureResult.ShouldRunDrugScreening = result.Result.ShouldRunDrugScreening;
				}

				if (serviceOrder.IsPerformed)
				{
					chargeTicketAddProcedureResult.SPsAddedMessages.Add("SP " + this.GetDescriptionFromServiceOrder(serviceOrder));
					chargeTicketAddProcedureResult.AddedSPIds.Add(serviceOrder.ProcedureId);
					chargeTicketAddProcedureResult.AddedSPCodes.Add(serviceOrder.Code);
				}
				else
				{
					chargeTicketAddProcedureResult.SOsAddedMessages.Add("SO " + this.GetDescriptionFromServiceOrder(serviceOrder));
					chargeTicketAddProcedureResult.AddedSOIds.Add(serviceOrder.ProcedureId);
					chargeTicketAddProcedureResult.AddedSOCodes.Add(serviceOrder.Code);
				}
			}
			else
			{
				string errorMessage = result.GetValidationResultErrorMessages();
				if (!errorMessage.Contains("Failed to add"))
				{
					errorMessage = "Failed to add procedure " + this.GetDescriptionFromServiceOrder(serviceOrder) + ". " + errorMessage;
				}

				chargeTicketAddProcedureResult.Errors.Add(!string.IsNullOrEmpty(errorMessage) ? errorMessage : "Add Procedure Failed!");
			}
		}

		/// <summary>
		/// Prefers Description. Otherwise it combines Code and ShortDescription: Code "90471" with
		/// ShortDescription "Immunization admin" gives "(90471) Immunization admin". An empty Code
		/// returns ShortDescription as is, and an empty ShortDescription returns an empty string.
		/// </summary>
		private string GetDescriptionFromServiceOrder(IChargeTicketServiceOrderDto serviceOrder)
		{
			if (!string.IsNullOrEmpty(serviceOrder.Description))
			{
				return serviceOrder.Description;
			}

			if (string.IsNullOrEmpty(serviceOrder.Code))
			{
				return serviceOrder.ShortDescription;
			}

			if (string.IsNullOrEmpty(serviceOrder.ShortDescription))
			{
				return string.Empty;
			}

			return "(" + serviceOrder.Code + ") " + serviceOrder.ShortDescription;
		}

		/// <summary>
		/// Success messages use serviceOrder.Description directly, not
		/// GetDescriptionFromServiceOrder. A failure records only the first validation error.
		/// </summary>
		private void AddResultToDeleteProcedureResult(IChargeTicketServiceOrderDto serviceOrder, CommandResult<DeletedVisitProcedureResultDto> result,
				ChargeTicketDeleteProcedureResult chargeTicketDeleteProcedureResult)
		{
			if (result.IsSuccess)
			{
				// Only raised, never cleared, so any successful delete that changed immunizations
				// keeps the flag set.
				if (result.Result.ImmunizationsChanged)
				{
					chargeTicketDeleteProcedureResult.ImmunizationsChanged = result.Result.ImmunizationsChanged;
				}
				if (serviceOrder.IsPerformed)
				{
					chargeTicketDeleteProcedureResult.SPsDeletedMessages.Add("SP " + serviceOrder.Description);
				}
				else
				{
					chargeTicketDeleteProcedureResult.SOsDeletedMessages.Add("SO " + serviceOrder.Description);
				}
			}
			else
			{
				chargeTicketDeleteProcedureResult.Errors.Add(string.Format("{0}", result.ValidationResult.Errors[0]));
			}
		}

		/// <summary>
		/// A row with a non-empty ProcedurePanelUid becomes a panel detail named after the panel. A
		/// null or empty procedure list returns null, so the caller skips the row.
		/// </summary>
		private ChargeTicketDetailDto CreateSPChargeTicketDetails(ObjectContext objectContext, RelChargeTicketSP relChargeTicketSP)
		{
			if (relChargeTicketSP.ProcedurePanelUid != Guid.Empty)
			{
				// Prepare the panel of procedures
				List<IChargeTicketProcItemDto> chargeTicketPanelItems = this.chargeTicketRepository
					.GetProceduresForPanel(objectContext, relChargeTicketSP.ProcedurePanelUid);
				if (chargeTicketPanelItems == null || !chargeTicketPanelItems.Any())
				{
					return null;
				}

				return new ChargeTicketDetailDto
				{
					DisplayName = relChargeTicketSP.Panel.Name,
					ProcedurePanelId = relChargeTicketSP.ProcedurePanelUid,
					Procedures = chargeTicketPanelItems,
					Color = this.GetChargeTicketColor(relChargeTicketSP.ColorNull)
				};
			}

			// The Inactive check applies only to single procedures; panel rows returned earlier
			// without it.
			if (relChargeTicketSP.Procedure.Inactive)
			{
				return null;
			}

			// Maps the row to a proc item, then lets the repository build the display detail, and
			// sets the color after that.
			IChargeTicketProcItemDto chargeTicketTemp = this.chargeTicketItemSPMapper.Map(relChargeTicketSP);
			var relChargeTicketSPDto = this.chargeTicketRepository.CreateChargeTicketProcedureDetailFromProcItem(chargeTicketTemp);
			relChargeTicketSPDto.Color = this.GetChargeTicketColor(relChargeTicketSP.ColorNull);
			return relChargeTicketSPDto;
		}

		/// <summary>
		/// Service-ordered counterpart of CreateSPChargeTicketDetails, with the same panel and
		/// inactive rules.
		/// </summary>
		private ChargeTicketDetailDto CreateSOChargeTicketDetails(ObjectContext objectContext, RelChargeTicketSO relChargeTicketSO)
		{
			if (relChargeTicketSO.ProcedurePanelUid != Guid.Empty)
			{
				// Prepare the panel of procedures
				List<IChargeTicketProcItemDto> chargeTicketPanelItems = this.chargeTicketRepository
					.GetProceduresForPanel(objectContext, relChargeTicketSO.ProcedurePanelUid);
				if (chargeTicketPanelItems == null || !chargeTicketPanelItems.Any())
				{
					return null;
				}

				return new ChargeTicketDetailDto
				{
					DisplayName = relChargeTicketSO.Panel.Name,
					ProcedurePanelId = relChargeTicketSO.ProcedurePanelUid,
					Procedures = chargeTicketPanelItems,
					Color = this.GetChargeTicketColor(relChargeTicketSO.ColorNull)
				};
			}

			if (relChargeTicketSO.Procedure.Inactive)
			{
				return null;
			}

			IChargeTicketProcItemDto chargeTicketTemp = this.chargeTicketItemSOMapper.Map(relChargeTicketSO);
			var relChargeTicketSPDto = this.chargeTicketRepository.CreateChargeTicketProcedureDetailFromProcItem(chargeTicketTemp);
			relChargeTicketSPDto.Color = this.GetChargeTicketColor(relChargeTicketSO.ColorNull);
			return relChargeTicketSPDto;
		}

		/// <summary>
		/// Returns a new list ordered by DisplayOrder, with Name breaking ties. For example, (2,
		/// "Labs"), (1, "Visits") and (1, "Imaging") sort to Imaging, Visits, Labs.
		/// </summary>
		private IList<ChargeTicketCategoryDetail> SortChargeTicketCategories(IList<ChargeTicketCategoryDetail> categories)
		{
			return categories.Select(c => c)
				.OrderBy(o => o.ChargeTicketCategory.DisplayOrder)
				.ThenBy(n => n.ChargeTicketCategory.Name)
				.ToList();
		}

		/// <summary>
		/// A null stored color stays null; any other value is converted by CustomColorConverter to
		/// an RGBA string.
		/// </summary>
		private string GetChargeTicketColor(int? color)
		{
			return color == null
				? null
				: CustomColorConverter.ConvertFromIntegerToRGBAString(color.Value);
		}

		#endregion Private Methods
	}
}
