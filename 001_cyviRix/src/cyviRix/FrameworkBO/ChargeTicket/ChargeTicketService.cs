/*
 * Builds the category lists shown on a visit's charge ticket and adds or deletes visit procedures
 * in batches. On the read path, each public getter returns an empty list for an empty visit id;
 * otherwise it loads ticket info from the repository and assembles categories in a fixed order: an
 * optional patient list, an optional provider frequently-used list, a synthetic "All" category,
 * then the ticket's own categories sorted, with items built from SP or SO relation rows. On the
 * write path, each service order goes either to the visit procedure service or, when it carries a
 * Dx, to the DST service. Outcomes of every order go into one shared result object; after the
 * loop, the ids added as SP and SO are sent to the repository's MFU/MRU update. Deletes go through
 * the visit procedure service one order at a time, and their messages and errors are collected the
 * same way.
 */
using AppService.Core.Models.ChargeTicket;
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.FND.FndVisitProcedure;
using AppService.Core.Models.Security;
using AppService.Core.Utilities;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.ChargeTicket;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using static cyviRix.FrameworkBO.Interfaces.ChargeTicket.ChargeTicketServiceArguments;

namespace cyviRix.FrameworkBO.ChargeTicket
{
	/// <summary>
	/// Holds no state beyond the injected collaborators, and each public call builds its own result
	/// or list, so calls do not share data.
	/// </summary>
	public class ChargeTicketService : IChargeTicketService
	{
		/// <summary>
		/// Converts a charge-ticket service order into the OrderServiceDetailDto that both the add
		/// paths and the delete path pass on to the procedure and DST services.
		/// </summary>
		private readonly IAutoTypeMapper<IChargeTicketServiceOrderDto, OrderServiceDetailDto> orderServiceDetailMapper;
		/// <summary>
		/// Used only for single-procedure SO rows, not panel rows, before the repository turns the
		/// mapped item into a detail DTO.
		/// </summary>
		private readonly IAutoTypeMapper<RelChargeTicketSO, IChargeTicketProcItemDto> chargeTicketItemSOMapper;
		/// <summary>
		/// SP counterpart of the SO mapper, used both by the SP ticket and by the visit checkout
		/// ticket.
		/// </summary>
		private readonly IAutoTypeMapper<RelChargeTicketSP, IChargeTicketProcItemDto> chargeTicketItemSPMapper;
		/// <summary>
		/// Supplies ticket info, categories, relation rows, panel procedures, patient and provider
		/// lists, and the MFU/MRU update used after adds.
		/// </summary>
		private readonly IChargeTicketRepository chargeTicketRepository;
		/// <summary>
		/// Receives only those added orders that carry a Dx.
		/// </summary>
		private readonly IDSTService dstService;
		/// <summary>
		/// Receives the added orders without a Dx and every delete.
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
		/// Each order is handled on its own, so a missing field or a failed add only appends to
		/// Errors and the loop continues. For example, with three orders where one performed order
		/// succeeds, one unperformed order succeeds and one lacks a Code, the result holds one id
		/// in AddedSPIds, one in AddedSOIds and the error "Procedure Code is required".
		/// </summary>
		public ChargeTicketAddProcedureResult AddVisitProcedure(ObjectContext objectContext, AddVisitProcedureArgs args, TokenType currentUserTokenType)
		{
			var chargeTicketAddProcedureResult = new ChargeTicketAddProcedureResult();
			// The provider is resolved once, before any order is added, and that same id is used
			// for both list updates after the loop.
			var providerId = chargeTicketRepository.DetermineProviderForAddVisitProcedures(objectContext, args.User, args.VisitId);

			foreach (var serviceOrder in args.ServiceOrders)
			{
				// A null Dx selects the plain procedure path; any other value goes through the DST
				// path, which also carries the Dx.
				if (serviceOrder.Dx == null)
				{
					AddVisitProcedure(objectContext, args, serviceOrder, chargeTicketAddProcedureResult);
					continue;
				}

				AddVisitProcedureWithDx(objectContext, args, serviceOrder, chargeTicketAddProcedureResult);
			}

			// Both updates run even if no order succeeded. Which list gets an id depends on the
			// order's IsPerformed flag, as set in the result handlers; these keys match the ones
			// CreateProviderMfuCategory reads back.
			chargeTicketRepository.UpdateMfuMruListForUser(objectContext, providerId, "SP_DST", chargeTicketAddProcedureResult.AddedSPIds, currentUserTokenType);
			chargeTicketRepository.UpdateMfuMruListForUser(objectContext, providerId, "SO_DST", chargeTicketAddProcedureResult.AddedSOIds, currentUserTokenType);

			return chargeTicketAddProcedureResult;
		}
		/// <summary>
		/// Unlike adds, deletes skip the required-field check and do not touch the frequently-used
		/// lists; each mapped order is deleted and its outcome is recorded before the next one.
		/// </summary>
		public ChargeTicketDeleteProcedureResult DeleteVisitProcedure(ObjectContext objectContext, DeleteVisitProcedureArgs args)
		{
			var chargeTicketDeleteProcedureResult = new ChargeTicketDeleteProcedureResult();

			foreach (var serviceOrderToDelete in args.ServiceOrders)
			{
				var orderServiceDetailDto = orderServiceDetailMapper.Map(serviceOrderToDelete);
				CommandResult<DeletedVisitProcedureResultDto> deleteResult = fndVisitProcedureService.DeleteVisitProcedure(objectContext, args.RestrictedVisitIds, args.User, orderServiceDetailDto);
				AddResultToDeleteProcedureResult(serviceOrderToDelete, deleteResult, chargeTicketDeleteProcedureResult);
			}

			return chargeTicketDeleteProcedureResult;
		}
		/// <summary>
		/// Passes straight through to the repository with no extra shaping.
		/// </summary>
		public ChargeTicketDetailDto GetChargeTicketProcedureDetail(ObjectContext objectContext, Guid procedureUid)
		{
			var chargeTicketDetailDto = chargeTicketRepository.GetChargeTicketProcedureDetail(objectContext, procedureUid);
			return chargeTicketDetailDto;
		}
		public IEnumerable<ChargeTicketCategoryDetail> GetSOChargeTicket(ObjectContext objectContext, cyviRix.FrameworkBO.Interfaces.ChargeTicket.ChargeTicketServiceArguments.GetDetailsArgs args)
		{
			// An empty visit id returns an empty list, not null, without touching the repository.
			if (args.VisitId == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			// Requests SO ticket info and builds the categories from SO relation rows.
			var chargeTicketInfo = chargeTicketRepository.GetChargeTicketInfo(objectContext, args.User, args.VisitId, ChargeTicketCategoryDetail.ChargeTicketType.SO, args.CurrentUserTokenType);
			var chargeTicketCategories = CreateSOChargeTicketCategoryDetails(objectContext, chargeTicketInfo, args.ChargeTicketConfig);

			return chargeTicketCategories;
		}
		public IEnumerable<ChargeTicketCategoryDetail> GetSPChargeTicket(ObjectContext objectContext, cyviRix.FrameworkBO.Interfaces.ChargeTicket.ChargeTicketServiceArguments.GetDetailsArgs args)
		{
			if (args.VisitId == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			// Requests SP ticket info and builds the categories from SP relation rows.
			var chargeTicketInfo = chargeTicketRepository.GetChargeTicketInfo(objectContext, args.User, args.VisitId, ChargeTicketCategoryDetail.ChargeTicketType.SP, args.CurrentUserTokenType);
			var chargeTicketCategories = CreateSPChargeTicketCategoryDetails(objectContext, chargeTicketInfo, args.ChargeTicketConfig);
			return chargeTicketCategories;
		}
		public IEnumerable<ChargeTicketCategoryDetail> GetVisitCheckoutChargeTicket(ObjectContext objectContext, cyviRix.FrameworkBO.Interfaces.ChargeTicket.ChargeTicketServiceArguments.GetDetailsArgs args)
		{
			if (args.VisitId == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			// Also loads SP ticket info, but the categories are built with the checkout filter,
			// which keeps only active procedures flagged IsEM.
			var chargeTicketInfo = chargeTicketRepository.GetChargeTicketInfo(objectContext, args.User, args.VisitId, ChargeTicketCategoryDetail.ChargeTicketType.SP, args.CurrentUserTokenType);
			var chargeTicketCategories = CreateVisitCheckoutChargeTicketCategoryDetails(objectContext, chargeTicketInfo, args.ChargeTicketConfig);

			return chargeTicketCategories;
		}
		/// <summary>
		/// Output order is: patient list if configured, provider frequently-used list if
		/// configured, "All" only when a ticket was found, then the sorted real categories. The
		/// config and both of its sub-configs are dereferenced here, so they must be set.
		/// </summary>
		private IEnumerable<ChargeTicketCategoryDetail> CreateSPChargeTicketCategoryDetails(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
		{
			var spCategories = GetSPCategoryDetails(objectContext, chargeTicketInfo);
			var chargeTicketCategories = new List<ChargeTicketCategoryDetail>();
			if (chargeTicketConfig.PatientConfig.IsIncludePatientCategory)
			{
				chargeTicketCategories.Add(CreatePatientListCategory(objectContext, chargeTicketInfo, chargeTicketConfig));
			}

			if (chargeTicketConfig.ProviderConfig.IsIncludeProviderMfuCategory)
			{
				chargeTicketCategories.Add(CreateProviderMfuCategory(objectContext, chargeTicketInfo, chargeTicketConfig));
			}

			// With no ticket, spCategories is already empty, so no "All" entry is added and the
			// result can hold only the configured patient and provider lists.
			if (chargeTicketInfo.Id != Guid.Empty)
			{
				chargeTicketCategories.Add(CreateAllCategory(spCategories, chargeTicketInfo));
			}

			chargeTicketCategories.AddRange(spCategories);

			return chargeTicketCategories;
		}
		/// <summary>
		/// Same order as the SP builder, but items come from SO rows; the local named spCategories
		/// holds SO categories here.
		/// </summary>
		private IEnumerable<ChargeTicketCategoryDetail> CreateSOChargeTicketCategoryDetails(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
		{
			var spCategories = GetSOCategoryDetails(objectContext, chargeTicketInfo);
			var chargeTicketCategories = new List<ChargeTicketCategoryDetail>();
			if (chargeTicketConfig.PatientConfig.IsIncludePatientCategory)
			{
				chargeTicketCategories.Add(CreatePatientListCategory(objectContext, chargeTicketInfo, chargeTicketConfig));
			}

			if (chargeTicketConfig.ProviderConfig.IsIncludeProviderMfuCategory)
			{
				chargeTicketCategories.Add(CreateProviderMfuCategory(objectContext, chargeTicketInfo, chargeTicketConfig));
			}

			if (chargeTicketInfo.Id != Guid.Empty)
			{
				chargeTicketCategories.Add(CreateAllCategory(spCategories, chargeTicketInfo));
			}

			chargeTicketCategories.AddRange(spCategories);

			return chargeTicketCategories;
		}
		/// <summary>
		/// The checkout variant never adds the patient list. It keeps only categories with at least
		/// one item and marks them hidden. For example, categories with 2, 0 and 5 items leave two
		/// categories, both hidden, and "All" lists just those two ids.
		/// </summary>
		private IList<ChargeTicketCategoryDetail> CreateVisitCheckoutChargeTicketCategoryDetails(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
		{
			var spCategories = GetChargeTicketCategoryDetailsForVisitCheckout(objectContext, chargeTicketInfo);
			// The filter is materialized once, so the same category objects are marked hidden,
			// listed as children of "All" and appended to the output.
			var hasItemsInSpCategories = spCategories.Where(category => category.Items.Any())
				.Select(x => x).ToList();
			foreach (var ticketCategory in hasItemsInSpCategories)
			{
				ticketCategory.ChargeTicketCategory.IsHidden = true;
			}

			var chargeTicketCategories = new List<ChargeTicketCategoryDetail>();

			if (chargeTicketConfig.ProviderConfig.IsIncludeProviderMfuCategory)
			{
				chargeTicketCategories.Add(CreateProviderMfuCategory(objectContext, chargeTicketInfo, chargeTicketConfig));
			}

			if (chargeTicketInfo.Id != Guid.Empty)
			{
				chargeTicketCategories.Add(CreateAllCategory(hasItemsInSpCategories, chargeTicketInfo));
			}

			chargeTicketCategories.AddRange(hasItemsInSpCategories);

			return chargeTicketCategories;
		}
		/// <summary>
		/// Returns an empty list when no ticket was found. Otherwise every category gets its items
		/// filled in before the list is sorted by display order and name.
		/// </summary>
		private IList<ChargeTicketCategoryDetail> GetSPCategoryDetails(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo)
		{
			if (chargeTicketInfo.Id == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			var categoryDetails = chargeTicketRepository.GetCategoriesForChargeTicketSP(objectContext, chargeTicketInfo);
			foreach (var category in categoryDetails)
			{
				AddChargeTicketDetailsToSPCategory(objectContext, category);
			}

			var sortedCategories = SortChargeTicketCategories(categoryDetails);
			return sortedCategories;
		}
		/// <summary>
		/// Rows that yield null, such as inactive procedures or panels with no procedures, are left
		/// out. The rest are ordered by DisplayName, and that ordered list becomes category.Items.
		/// </summary>
		private void AddChargeTicketDetailsToSPCategory(ObjectContext objectContext, ChargeTicketCategoryDetail category)
		{
			var relChargeTicketSPsForCategory = chargeTicketRepository.GetRelChargeTicketSPRows(objectContext, category);
			var chargeTicketItems = new List<ChargeTicketDetailDto>();
			foreach (var relChargeTicketSP in relChargeTicketSPsForCategory)
			{
				var ctItem = CreateSPChargeTicketDetails(objectContext, relChargeTicketSP);
				if(ctItem != null)
				{
					chargeTicketItems.Add(ctItem);
				}
				
			}

			category.Items = chargeTicketItems.OrderBy(n => n.DisplayName).ToList();

			// Runs after Items is assigned, so it works on the final, sorted list of the category.
			chargeTicketRepository.AddProcedureTypeOfVaccines(objectContext, category.Items);
		}
		/// <summary>
		/// SO counterpart of GetSPCategoryDetails, with the same empty-ticket short cut and
		/// sorting.
		/// </summary>
		private IList<ChargeTicketCategoryDetail> GetSOCategoryDetails(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo)
		{
			if (chargeTicketInfo.Id == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			var categoryDetails = chargeTicketRepository.GetCategoriesForChargeTicketSO(objectContext, chargeTicketInfo);
			foreach (var category in categoryDetails)
			{
				AddChargeTicketDetailsToSOCategory(objectContext, category);
			}

			var sortedCategories = SortChargeTicketCategories(categoryDetails);
			return sortedCategories;
		}
		/// <summary>
		/// Same flow as the SP version, using SO rows and the SO item builder; the loop variable
		/// names say SP but hold SO rows.
		/// </summary>
		private void AddChargeTicketDetailsToSOCategory(ObjectContext objectContext, ChargeTicketCategoryDetail category)
		{
			var relChargeTicketSPsForCategory = chargeTicketRepository.GetRelChargeTicketSORows(objectContext, category);
			var chargeTicketItems = new List<ChargeTicketDetailDto>();
			foreach (var relChargeTicketSP in relChargeTicketSPsForCategory)
			{
				var ctItem = CreateSOChargeTicketDetails(objectContext, relChargeTicketSP);
				if (ctItem != null)
				{
					chargeTicketItems.Add(ctItem);
				}
			}

			category.Items = chargeTicketItems.OrderBy(n => n.DisplayName).ToList();
			chargeTicketRepository.AddProcedureTypeOfVaccines(objectContext, category.Items);
		}
		/// <summary>
		/// Uses the same SP categories as the SP ticket, but fills them with the checkout item
		/// filter.
		/// </summary>
		private IList<ChargeTicketCategoryDetail> GetChargeTicketCategoryDetailsForVisitCheckout(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo)
		{
			if (chargeTicketInfo.Id == Guid.Empty)
			{
				return new List<ChargeTicketCategoryDetail>();
			}

			var categoryDetails = chargeTicketRepository.GetCategoriesForChargeTicketSP(objectContext, chargeTicketInfo);
			foreach (var category in categoryDetails)
			{
				AddChargeTicketDetailsForVisitCheckout(objectContext, category);
			}

			var sortedCategories = SortChargeTicketCategories(categoryDetails);
			return sortedCategories;
		}
		private void AddChargeTicketDetailsForVisitCheckout(ObjectContext objectContext, ChargeTicketCategoryDetail category)
		{
			// Queries relation rows through the factory instead of the repository. The filter
			// keeps rows of this category whose procedure is active and flagged IsEM, with {0}
			// filled by the category id.
			var factory = new RelChargeTicketSPFactory(objectContext);
			var relChargeTicketSPsForCategory = factory.Find("RelChargeTicketCategorySPUid = {0} AND Procedure.Inactive=0 AND Procedure.IsEM=1", category.ChargeTicketCategory.Id);
			var chargeTicketItems = new List<ChargeTicketDetailDto>();
			foreach (var relChargeTicketSP in relChargeTicketSPsForCategory)
			{
				var ctItem = CreateSPChargeTicketDetails(objectContext, relChargeTicketSP);
				if (ctItem != null)
				{
					chargeTicketItems.Add(ctItem);
				}
			}

			category.Items = chargeTicketItems.OrderBy(n => n.DisplayName).ToList();
			chargeTicketRepository.AddProcedureTypeOfVaccines(objectContext, category.Items);
		}
		/// <summary>
		/// The "All" entry has Guid.Empty as Id, display order 0 and no Items; it only lists the
		/// ids of the categories passed in, in their given order.
		/// </summary>
		private ChargeTicketCategoryDetail CreateAllCategory(IList<ChargeTicketCategoryDetail> categories, ChargeTicketInfo chargeTicketInfo)
		{
			var childCategories = categories.Select(x => x.ChargeTicketCategory.Id).ToList();
			var categoryDetail = new ChargeTicketCategoryDetail
			{
				TicketType = chargeTicketInfo.TicketType,
				ChargeTicketId = chargeTicketInfo.Id,
				ChargeTicketCategory = new ChargeTicketCategoryDto
				{
					Id = Guid.Empty,
					DisplayOrder = 0,
					Name = "All"
				},
				ChildCategories = childCategories
			};

			return categoryDetail;
		}
		/// <summary>
		/// Uses the ticket's patient name with " List" appended when a name is present. With a null
		/// or empty name it falls back to "Frequently used orders", while the provider list is
		/// named "*Frequently used orders".
		/// </summary>
		private ChargeTicketCategoryDetail CreatePatientListCategory(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
		{
			var patientListDisplayName = !string.IsNullOrEmpty(chargeTicketInfo.PatientName) ? chargeTicketInfo.PatientName + " List" : "Frequently used orders";
			var procedures = chargeTicketRepository.GetPatientProcedures(objectContext, chargeTicketInfo, chargeTicketConfig);
			var categoryDetail = new ChargeTicketCategoryDetail
			{
				TicketType = chargeTicketInfo.TicketType,
				ChargeTicketId = chargeTicketInfo.Id,
				ChargeTicketCategory = new ChargeTicketCategoryDto
				{
					Id = SystemGuid.KDB_PATIENT_MFU,
					DisplayOrder = 0,
					Name = patientListDisplayName
				},
				Items = procedures
			};

			return categoryDetail;
		}
		/// <summary>
		/// The list key comes from the ticket type: SP gives "SP_DST" and any other type gives
		/// "SO_DST". These are the same keys AddVisitProcedure updates, so procedures added as
		/// performed feed the SP list. This category is flagged as the default selection.
		/// </summary>
		private ChargeTicketCategoryDetail CreateProviderMfuCategory(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
		{
			var mruType = chargeTicketInfo.TicketType == ChargeTicketCategoryDetail.ChargeTicketType.SP
							? "SP_DST"
							: "SO_DST";

			var procedures = chargeTicketRepository.GetProviderMfuProcedures(objectContext, mruType, chargeTicketInfo, chargeTicketConfig);
			var providerListDisplayName = "*Frequently used orders";
			var categoryDetail = new ChargeTicketCategoryDetail
			{
				TicketType = chargeTicketInfo.TicketType,
				ChargeTicketId = chargeTicketInfo.Id,
				ChargeTicketCategory = new ChargeTicketCategoryDto
				{
					Id = SystemGuid.KDB_MFU,
					DisplayOrder = 0,
					Name = providerListDisplayName,
					IsDefaultSelectedCategory = true
				},
				Items = new List<ChargeTicketDetailDto>()
			};

			// The placeholder empty list from the initializer is replaced by whatever the
			// repository returned.
			categoryDetail.Items = procedures;

			return categoryDetail;
		}
		/// <summary>
		/// Validation runs first; if it fails, the error is already recorded and the service is
		/// never called for this order.
		/// </summary>
		private void AddVisitProcedure(ObjectContext objectContext, AddVisitProcedureArgs args, IChargeTicketServiceOrderDto serviceOrder, ChargeTicketAddProcedureResult chargeTicketAddProcedureResult)
		{
			if (!HasAllRequiredFieldsForAddProcedure(serviceOrder, chargeTicketAddProcedureResult))
			{
				return;
			}

			var orderServiceDetailDto = orderServiceDetailMapper.Map(serviceOrder);

			var result = fndVisitProcedureService.AddVisitProcedure(objectContext, args.RestrictedVisitIds, args.User, args.CurrentUserSettings, args.VisitId, orderServiceDetailDto);

			AddProcedureResultToAddProcedureResult(serviceOrder, result, chargeTicketAddProcedureResult);
		}
		/// <summary>
		/// Same validation and mapping as the plain path, with the mapped detail, visit id and Dx
		/// wrapped together for the DST service.
		/// </summary>
		private void AddVisitProcedureWithDx(ObjectContext objectContext, AddVisitProcedureArgs args, IChargeTicketServiceOrderDto serviceOrder, ChargeTicketAddProcedureResult chargeTicketAddProcedureResult)
		{
			if (!HasAllRequiredFieldsForAddProcedure(serviceOrder, chargeTicketAddProcedureResult))
			{
				return;
			}

			var orderServiceDetailDto = orderServiceDetailMapper.Map(serviceOrder);
			var dstDpProcedureDxTextDto = new DstAddVisitProcedureDxDto
			{
				VisitId = args.VisitId,
				Dx = serviceOrder.Dx,
				OrderServiceDetail = orderServiceDetailDto
			};

			// A missing DstConfigId is passed as Guid.Empty, not as null.
			CommandResult<DstDxTextDto> result = dstService.AddVisitProcedure(objectContext, args.RestrictedVisitIds, args.User, args.CurrentUserSettings, args.DstConfigId.HasValue ? args.DstConfigId.Value : Guid.Empty, dstDpProcedureDxTextDto);

			AddProcedureWithDxResultToAddProcedureResult(serviceOrder, result, chargeTicketAddProcedureResult);
		}
		/// <summary>
		/// Checks run in a fixed order and stop at the first gap, so each order adds at most one
		/// error. For example, an order with both an empty ProcedureId and an empty Code only
		/// reports "Procedure Id is required".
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
		/// On success, IsPerformed decides the side: performed orders add an "SP " message and an
		/// SP id, others add an "SO " message and an SO id. On failure, a single error string is
		/// added.
		/// </summary>
		private void AddProcedureResultToAddProcedureResult(IChargeTicketServiceOrderDto serviceOrder, CommandResult<CreatedVisitProcedureResultDto> result, ChargeTicketAddProcedureResult chargeTicketAddProcedureResult)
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
					chargeTicketAddProcedureResult.SPsAddedMessages.Add("SP " + GetDescriptionFromServiceOrder(serviceOrder));
					chargeTicketAddProcedureResult.AddedSPIds.Add(serviceOrder.ProcedureId);
				}
				else
				{
					chargeTicketAddProcedureResult.SOsAddedMessages.Add("SO " + GetDescriptionFromServiceOrder(serviceOrder));
					chargeTicketAddProcedureResult.AddedSOIds.Add(serviceOrder.ProcedureId);
				}
			}
			else
			{
				// Messages that lack "Failed to add" are prefixed with the order's description.
				// For example, Code 99213, ShortDescription "Office visit", no Description and the
				// message "Visit locked" give "Failed to add procedure (99213) Office visit. Visit
				// locked".
				var existingMessages = result.GetValidationResultErrorMessages();
				if (!existingMessages.Contains("Failed to add"))
				{
					var customMessage = $"Failed to add procedure {GetDescriptionFromServiceOrder(serviceOrder)}. {existingMessages}";
					existingMessages = customMessage;
				}
				chargeTicketAddProcedureResult.Errors.Add(!string.IsNullOrEmpty(existingMessages) ? existingMessages : $"Add Procedure Failed!");
			}
		}
		/// <summary>
		/// Mirrors the plain result handler, and also raises ShouldRunDrugScreening, which only the
		/// DST result carries.
		/// </summary>
		private void AddProcedureWithDxResultToAddProcedureResult(IChargeTicketServiceOrderDto serviceOrder, CommandResult<DstDxTextDto> result, ChargeTicketAddProcedureResult chargeTicketAddProcedureResult)
		{
			if (result.IsSuccess)
			{
				// Flags are only ever raised here, never cleared, so one order that changed
				// immunizations or needs drug screening keeps the flag set for the whole batch.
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
					chargeTicketAddProcedureResult.SPsAddedMessages.Add("SP " + GetDescriptionFromServiceOrder(serviceOrder));
					chargeTicketAddProcedureResult.AddedSPIds.Add(serviceOrder.ProcedureId);
				}
				else
				{
					chargeTicketAddProcedureResult.SOsAddedMessages.Add("SO " + GetDescriptionFromServiceOrder(serviceOrder));
					chargeTicketAddProcedureResult.AddedSOIds.Add(serviceOrder.ProcedureId);
				}
			}
			else
			{
				// Builds the same prefixed error text as the plain path, so callers see one
				// message format from both add routes.
				var existingMessages = result.GetValidationResultErrorMessages();
				if (!existingMessages.Contains("Failed to add"))
				{
					var customMessage = $"Failed to add procedure {GetDescriptionFromServiceOrder(serviceOrder)}. {existingMessages}";
					existingMessages = customMessage;
				}
				chargeTicketAddProcedureResult.Errors.Add(!string.IsNullOrEmpty(existingMessages) ? existingMessages : $"Add Procedure Failed!");
			}
		}
		/// <summary>
		/// Prefers Description. Without it, an empty Code returns ShortDescription as is, an empty
		/// ShortDescription returns an empty string, and otherwise the result is "(Code)
		/// ShortDescription". On the add paths, validation has already required Code and
		/// ShortDescription, so the last form applies whenever Description is empty.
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
		/// Delete messages use Description directly rather than GetDescriptionFromServiceOrder, and
		/// a failure records only the first validation error.
		/// </summary>
		private void AddResultToDeleteProcedureResult(IChargeTicketServiceOrderDto serviceOrder, CommandResult<DeletedVisitProcedureResultDto> result, ChargeTicketDeleteProcedureResult chargeTicketDeleteProcedureResult)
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
					chargeTicketDeleteProcedureResult.SPsDeletedMessages.Add($"SP " + serviceOrder.Description);
				}
				else
				{
					chargeTicketDeleteProcedureResult.SOsDeletedMessages.Add($"SO " + serviceOrder.Description);
				}
			}
			else
			{
				chargeTicketDeleteProcedureResult.Errors.Add($"{result.ValidationResult.Errors[0]}");
			}
		}
		/// <summary>
		/// A non-empty ProcedurePanelUid makes a panel item named after the panel that holds its
		/// procedures, or null if the panel has none. Otherwise it makes a single-procedure item,
		/// or null when that procedure is inactive. Callers drop the nulls.
		/// </summary>
		private ChargeTicketDetailDto CreateSPChargeTicketDetails(ObjectContext objectContext, RelChargeTicketSP relChargeTicketSP)
		{
			if (relChargeTicketSP.ProcedurePanelUid != Guid.Empty)
			{
				var chargeTicketProcItemDtos = chargeTicketRepository.GetProceduresForPanel(objectContext, relChargeTicketSP.ProcedurePanelUid);
				if (chargeTicketProcItemDtos == null || !chargeTicketProcItemDtos.Any())
				{
					return null;
				}

				return new ChargeTicketDetailDto
				{
					DisplayName = relChargeTicketSP.Panel.Name,
					ProcedurePanelId = relChargeTicketSP.ProcedurePanelUid,
					Procedures = chargeTicketProcItemDtos,
					Color = GetChargeTicketColor(relChargeTicketSP.ColorNull)
				};
			}
			else
			{
				if (relChargeTicketSP.Procedure.Inactive)
				{
					return null;
				}

				var spProcItem = chargeTicketItemSPMapper.Map(relChargeTicketSP);
				// The repository builds the detail DTO from the mapped item; only the color is set
				// here.
				var chargeTicketDetailDto = chargeTicketRepository.CreateChargeTicketProcedureDetailFromProcItem(spProcItem);
				chargeTicketDetailDto.Color = GetChargeTicketColor(relChargeTicketSP.ColorNull);
				return chargeTicketDetailDto;
			}
		}
		/// <summary>
		/// SO counterpart of CreateSPChargeTicketDetails, with the same panel and inactive rules
		/// and the same null results.
		/// </summary>
		private ChargeTicketDetailDto CreateSOChargeTicketDetails(ObjectContext objectContext, RelChargeTicketSO relChargeTicketSO)
		{
			if (relChargeTicketSO.ProcedurePanelUid != Guid.Empty)
			{
				var chargeTicketProcItemDtos = chargeTicketRepository.GetProceduresForPanel(objectContext, relChargeTicketSO.ProcedurePanelUid);
				if (chargeTicketProcItemDtos == null || !chargeTicketProcItemDtos.Any())
				{
					return null;
				}

				return new ChargeTicketDetailDto
				{
					DisplayName = relChargeTicketSO.Panel.Name,
					ProcedurePanelId = relChargeTicketSO.ProcedurePanelUid,
					Procedures = chargeTicketProcItemDtos,
					Color = GetChargeTicketColor(relChargeTicketSO.ColorNull)
				};
			}
			else
			{
				if (relChargeTicketSO.Procedure.Inactive)
				{
					return null;
				}
				var soProcItem = chargeTicketItemSOMapper.Map(relChargeTicketSO);
				var chargeTicketDetailDto = chargeTicketRepository.CreateChargeTicketProcedureDetailFromProcItem(soProcItem);
				chargeTicketDetailDto.Color = GetChargeTicketColor(relChargeTicketSO.ColorNull);
				return chargeTicketDetailDto;
			}
		}
		/// <summary>
		/// Returns a new list ordered by DisplayOrder and then Name. For example, (2,"B"), (1,"Z")
		/// and (1,"A") become (1,"A"), (1,"Z") and (2,"B").
		/// </summary>
		private IList<ChargeTicketCategoryDetail> SortChargeTicketCategories(IList<ChargeTicketCategoryDetail> categories)
		{
			return categories.Select(c => c)
						.OrderBy(o => o.ChargeTicketCategory.DisplayOrder)
						.ThenBy(n => n.ChargeTicketCategory.Name).ToList();
		}
		/// <summary>
		/// A null stored color gives a null Color; any value is turned into an RGBA string by
		/// CustomColorConverter.
		/// </summary>
		private string GetChargeTicketColor(int? color)
		{
			if (!color.HasValue)
			{
				return null;
			}

			return CustomColorConverter.ConvertFromIntegerToRGBAString(color.Value);
		}
	}
}
