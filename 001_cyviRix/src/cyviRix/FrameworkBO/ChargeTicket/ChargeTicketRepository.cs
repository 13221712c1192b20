/*
 * Loads charge-ticket data through an object context and turns it into lists of
 * ChargeTicketDetailDto for display. It covers ticket categories, a panel's procedures, a
 * patient's procedures, a provider's most-frequently-used procedures from a find control, and
 * single procedures. The category queries first run a named FetchEntityList load and then read the
 * rows back with GetLocalObjects, so the load must come before the local read. The provider is
 * chosen from the current user if that user is a provider, otherwise from the visit's rendering
 * provider, then from the visit's provider. Procedure lists are mapped by the injected mappers,
 * wrapped one per detail, sorted by display name and then given vaccine type data.
 */
using AppService.Core.Models.ChargeTicket;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.FND.History;
using AppService.Core.Models.Security;
using AppService.Frameworks.Core.Mappers;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.FND;
using Neo.Framework;

namespace cyviRix.FrameworkBO.ChargeTicket
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Interfaces;
    using Interfaces.ChargeTicket;
    using Neo.Core;
    using Neo.Core.Qualifiers;
    using Prm.BusinessObject;

    /// <summary>
    /// Data access for charge tickets
    /// </summary>
    public class ChargeTicketRepository : IChargeTicketRepository
    {
        /// <summary>
        /// Resolves a find control service from a control id and a token type. It is used both to
        /// read MFU lists and to update MFU/MRU lists.
        /// </summary>
        private readonly IFindControlServiceFactory findControlServiceFactory;

        /// <summary>
        /// The SO and SP category relation rows both map to ChargeTicketCategoryDetail, so the two
        /// category queries return the same shape.
        /// </summary>
        private readonly IAutoTypeMapper<RelChargeTicketCategorySO, ChargeTicketCategoryDetail> chargeTicketCategorySOMapper;
        private readonly IAutoTypeMapper<RelChargeTicketCategorySP, ChargeTicketCategoryDetail> chargeTicketCategorySPMapper;
        /// <summary>
        /// Maps a ListProcedure wrapper, with an optional display order and panel uid, to a
        /// sortable item whose Item is the procedure DTO. The panel, patient and single-procedure
        /// paths all share it.
        /// </summary>
        private readonly IAutoTypeMapper<ProcedureWPanelUidMapperDto, SortableChargeTicketProcItemDto> chargeTicketListProcedureMapper;
        /// <summary>
        /// Maps find-control view rows directly to procedure items. It is used only on the provider
        /// MFU path.
        /// </summary>
        private readonly IAutoTypeMapper<ViewFindProcedure_DST, IChargeTicketProcItemDto> chargeTicketVisitProcedureMapper;

        /// <summary>
        /// Supplies vaccine type data for a procedure uid.
        /// </summary>
        private readonly FndImmunizationHistoryUtil fndImmunizationHistoryUtil;

        /// <summary>
        /// The parameters arrive in a different order from the field declarations, with the SP
        /// category mapper before the SO one. Keep each assignment paired by its generic type.
        /// </summary>
        public ChargeTicketRepository(IFindControlServiceFactory findControlServiceFactory, FndImmunizationHistoryUtil fndImmunizationHistoryUtil, IAutoTypeMapper<RelChargeTicketCategorySP, ChargeTicketCategoryDetail> chargeTicketCategorySpMapper, IAutoTypeMapper<RelChargeTicketCategorySO, ChargeTicketCategoryDetail> chargeTicketCategorySOMapper, IAutoTypeMapper<ViewFindProcedure_DST, IChargeTicketProcItemDto> chargeTicketVisitProcedureMapper, IAutoTypeMapper<ProcedureWPanelUidMapperDto, SortableChargeTicketProcItemDto> chargeTicketListProcedureMapper)
        {
            this.findControlServiceFactory = findControlServiceFactory;
            this.fndImmunizationHistoryUtil = fndImmunizationHistoryUtil;
            this.chargeTicketCategorySPMapper = chargeTicketCategorySpMapper;
            this.chargeTicketCategorySOMapper = chargeTicketCategorySOMapper;
            this.chargeTicketVisitProcedureMapper = chargeTicketVisitProcedureMapper;
            this.chargeTicketListProcedureMapper = chargeTicketListProcedureMapper;
        }

        public void AddProcedureTypeOfVaccines(ObjectContext objectContext, IEnumerable<ChargeTicketDetailDto> chargeTicketDetails)
        {
            // Each detail can hold several procedures, and each procedure gets its own vaccine
            // lookup through the per-item overload.
            foreach (ChargeTicketDetailDto chargeTicketDetailDto in chargeTicketDetails)
            {
                AddProcedureTypeOfVaccines(objectContext, chargeTicketDetailDto.Procedures);
            }
        }

        /// <summary>
        /// Sets the vaccine type data on each of the procedures.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="procItems"></param>
        public void AddProcedureTypeOfVaccines(ObjectContext objectContext, IEnumerable<IChargeTicketProcItemDto> procItems)
        {
            foreach (IChargeTicketProcItemDto procItem in procItems)
            {
                // Overwrites ProcedureTypeofVaccine in place. The caller's detail lists see the
                // change because they hold the same item references.
                procItem.ProcedureTypeofVaccine = GetProcedureTypeOfVaccines(objectContext, procItem.ProcedureId);
            }
        }

        public ChargeTicketDetailDto CreateChargeTicketProcedureDetailFromProcItem(IChargeTicketProcItemDto item)
        {
            // A Guid.Empty panel id marks the detail as a standalone procedure rather than a
            // panel. The item's description becomes the display name.
            var chargeTicketProcedureDetail = new ChargeTicketDetailDto
            {
                DisplayName = item.Description,
                ProcedurePanelId = Guid.Empty,
                Procedures = new List<IChargeTicketProcItemDto> { item }
            };
            return chargeTicketProcedureDetail;
        }

        /// <summary>
        /// Determine provider for the procedures. This is used for Provider-type users and also for ProviderRegistrar non-provider users.
        /// We need to preserve ProviderRegistrar functionality that allows the user to add procedures for visits that belong to another provider.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="user"></param>
        /// <param name="visitUid"></param>
        /// <returns></returns>
        public Guid DetermineProviderForAddVisitProcedures(ObjectContext objectContext, CurrentUserDto user, Guid visitUid)
        {
            Provider provider;

            // A provider user always gets their own PersonUid, whatever provider the visit has.
            if (UserPRM.IsProvider(objectContext, user.UserUid, out provider))
            {
                return provider.PersonUid;
            }

            // A non-provider user takes the provider from the visit. A missing visit throws
            // ApplicationException instead of returning Guid.Empty.
            var visit = GetVisit(objectContext, visitUid);
            if (visit == null)
            {
                throw new ApplicationException("A valid visit is required when adding VisitProcedures");
            }

            // The rendering provider wins when it is set. For example, rendering = Guid.Empty and
            // provider = P gives P. Both empty gives Guid.Empty.
            return visit.RenderingProviderUid != Guid.Empty ? visit.RenderingProviderUid : visit.ProviderUid;
        }

        public IList<ChargeTicketCategoryDetail> GetCategoriesForChargeTicketSO(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo)
        {
            // Id stays Guid.Empty when the provider was not found or has no clinic center. In that
            // case an empty list is returned without touching the database.
            if (chargeTicketInfo.Id == Guid.Empty)
            {
                return new List<ChargeTicketCategoryDetail>();
            }

            // The return value is discarded. This load only fills the context, and GetLocalObjects
            // below reads nothing but what is already there, so this call must come first.
            objectContext.FetchEntityList("LoadChargeTicketSO", "@ChargeTicketSOUid", chargeTicketInfo.Id);

            var fetchSpec = new FetchSpecification(typeof(RelChargeTicketCategorySO));
            var whereQualifier = new DynamicQualifier();
            whereQualifier.AppendCondition("ChargeTicketSOUid", DynamicQualifier.ComparisonType.Equal, chargeTicketInfo.Id);
            // Together with the next condition, this keeps only categories whose ticket and
            // procedure category are both active (Inactive = 0).
            whereQualifier.AppendCondition("ChargeTicketSO.Inactive", DynamicQualifier.ComparisonType.Equal, 0);
            whereQualifier.AppendCondition("ProcedureCategory.Inactive", DynamicQualifier.ComparisonType.Equal, 0);
            fetchSpec.Qualifier = whereQualifier.Qualifer;
            // The as-cast gives null if the context returns another list type, and that case is
            // treated as having no categories.
            var entityObjectList = objectContext.GetLocalObjects(fetchSpec) as IEntityObjectList<RelChargeTicketCategorySO>;
            if (entityObjectList == null)
            {
                return new List<ChargeTicketCategoryDetail>();
            }

            // Maps each row and sorts by the category's DisplayOrder ascending. For example,
            // orders 3, 1, 2 come out as 1, 2, 3.
            IList<ChargeTicketCategoryDetail> items = entityObjectList.Select(x => chargeTicketCategorySOMapper.Map(x)).OrderBy(x => x.ChargeTicketCategory.DisplayOrder).ToList();
            return items;
        }

        /// <summary>
        /// Same steps as the SO version, using the performed-ticket (SP) load and tables.
        /// </summary>
        public IList<ChargeTicketCategoryDetail> GetCategoriesForChargeTicketSP(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo)
        {
            if (chargeTicketInfo.Id == Guid.Empty)
            {
                return new List<ChargeTicketCategoryDetail>();
            }

            objectContext.FetchEntityList("LoadChargeTicketSP", "@ChargeTicketSPUid", chargeTicketInfo.Id);

            var fetchSpec = new FetchSpecification(typeof(RelChargeTicketCategorySP));
            var whereQualifier = new DynamicQualifier();
            whereQualifier.AppendCondition("ChargeTicketSPUid", DynamicQualifier.ComparisonType.Equal, chargeTicketInfo.Id);
            whereQualifier.AppendCondition("ChargeTicketSP.Inactive", DynamicQualifier.ComparisonType.Equal, 0);
            whereQualifier.AppendCondition("ProcedureCategory.Inactive", DynamicQualifier.ComparisonType.Equal, 0);
            fetchSpec.Qualifier = whereQualifier.Qualifer;
            var entityObjectList = objectContext.GetLocalObjects(fetchSpec) as IEntityObjectList<RelChargeTicketCategorySP>;
            if (entityObjectList == null)
            {
                return new List<ChargeTicketCategoryDetail>();
            }

            IList<ChargeTicketCategoryDetail> items = entityObjectList.Select(x => chargeTicketCategorySPMapper.Map(x)).OrderBy(x => x.ChargeTicketCategory.DisplayOrder).ToList();
            return items;
        }

        public ChargeTicketInfo GetChargeTicketInfo(ObjectContext objectContext, CurrentUserDto user, Guid visitUid, ChargeTicketCategoryDetail.ChargeTicketType chargeTicketType, TokenType currentUserTokenType)
        {
            ChargeTicketInfo iqChargeTicketInfo;
            // A provider user's ticket comes from their own clinic center. Other users' tickets
            // come from the visit's provider.
            if (UserPRM.IsProvider(objectContext, user.UserUid, out var provider))
            {
                iqChargeTicketInfo = PopulateChargeTicketInfoForProvider(objectContext, provider.PersonUid, chargeTicketType);
            }
            else
            {
                iqChargeTicketInfo = GetChargeTicketInfoFromVisit(objectContext, visitUid, chargeTicketType);
            }

            // GetMfuProceduresFromFindControl later reads this token type from the info, so it
            // must be set before that call.
            iqChargeTicketInfo.CurrentUserTokenType = currentUserTokenType;

            // The patient always comes from the visit, even when the ticket came from the user's
            // own provider record. With no visit, the id is Guid.Empty and the name is empty.
            var (patientId, patientName) = GetPatientInfo(objectContext, visitUid);
            iqChargeTicketInfo.PatientName = patientName;
            iqChargeTicketInfo.PatientId = patientId;

            return iqChargeTicketInfo;
        }

        public ChargeTicketDetailDto GetChargeTicketProcedureDetail(ObjectContext objectContext, Guid procedureUid)
        {
            // Returns null here rather than an empty detail, so callers must handle null.
            if (procedureUid == Guid.Empty)
            {
                return null;
            }

            // Loads the procedure and its related data into the context; the GetLocalObject call
            // below reads from the context.
            objectContext.FetchEntityList("LoadChargeTicketDetailForProcedure", "@ProcedureUid", procedureUid);

            var fetchSpec = new FetchSpecification(typeof(RelChargeTicketCategorySP));
            var whereQualifier = new DynamicQualifier();
            whereQualifier.AppendCondition("ProcedureUid", DynamicQualifier.ComparisonType.Equal, procedureUid);
            fetchSpec.Qualifier = whereQualifier.Qualifer;

            // A procedure that is not in the context also gives null.
            var procedure = objectContext.GetLocalObject<ListProcedure>(procedureUid);
            if (procedure == null)
            {
                return null;
            }

            // No DisplayOrder or panel uid is given, so the mapped item is not tied to any panel.
            var itemToMap = new ProcedureWPanelUidMapperDto
            {
                Procedure = procedure
            };

            var item = chargeTicketListProcedureMapper.Map(itemToMap);
            // The vaccine type is set before wrapping, because the detail holds this same item.
            item.Item.ProcedureTypeofVaccine = GetProcedureTypeOfVaccines(objectContext, procedureUid);
            var itemWithDisplayOrder = CreateChargeTicketProcedureDetailFromProcItem(item.Item);
            return itemWithDisplayOrder;
        }

        public IList<ChargeTicketDetailDto> GetPatientProcedures(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
        {
            // The IsPerformed and include-EM flags narrow the load. This is a direct cast, so a
            // result of another type throws rather than becoming null.
            var procedures = (IList<ListProcedure>)objectContext.FetchEntityList("LoadPatientProceduresForChargeTicket", "@PatientUid", chargeTicketInfo.PatientId, "@IsPerformed", chargeTicketInfo.IsPerformed, "@includeEM", chargeTicketConfig.PatientConfig.IsIncludeEMProcedures);
            if (procedures == null || !procedures.Any())
            {
                return new List<ChargeTicketDetailDto>();
            }

            // Each procedure becomes its own detail, sorted by display name as the patient config
            // directs.
            var resultChargeTicketDetails = ConvertProceduresToSortedChargeTicketItemsForPatientMfu(chargeTicketConfig, procedures);

            // Vaccine data is fetched for each procedure after sorting. This does not change the
            // order.
            AddProcedureTypeOfVaccines(objectContext, resultChargeTicketDetails);

            return resultChargeTicketDetails;
        }

        public List<IChargeTicketProcItemDto> GetProceduresForPanel(ObjectContext objectContext, Guid procedurePanelUid)
        {
            var rppList = GetRelProcedurePanelProcedures(objectContext, procedurePanelUid);

            // Returns null rather than an empty list when the panel has no active relation rows.
            if (rppList == null || !rppList.Any())
            {
                return null;
            }

            var wrappersList = new List<SortableChargeTicketProcItemDto>();
            // The relation rows are already limited to Inactive = 0; this also drops rows whose
            // procedure itself is inactive. If every procedure is inactive, the result is an empty
            // list, not null.
            foreach (var item in rppList.Where(item => item.Procedure.Inactive == false).Select(item => MapProcedureWithPanelUid(item, procedurePanelUid)))
            {
                // The panel id stays on each item so that saving keeps the link to the panel.
                item.Item.ProcedurePanelId = procedurePanelUid;
                wrappersList.Add(item);
            }

            // Sorts by the panel's display order, then by description. For example, (2, "B"), (1,
            // "Z"), (1, "A") gives A, Z, B. Only the inner items are returned.
            var orderedItems = wrappersList.OrderBy(s => s.DisplayOrder).ThenBy(s => s.Item.Description).Select(s => s.Item).ToList();
            return orderedItems;
        }

        public ProcedureTypeofVaccineDto GetProcedureTypeOfVaccines(ObjectContext objectContext, Guid procedureUid)
        {
            return fndImmunizationHistoryUtil.GetProcedureTypeofVaccines(objectContext, procedureUid);
        }

        public IList<ChargeTicketDetailDto> GetProviderMfuProcedures(ObjectContext objectContext, string findControlId, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
        {
            // A missing find control service yields an empty list, which continues through the
            // steps below. Only a null from the service stops here.
            var result = GetMfuProceduresFromFindControl(objectContext, findControlId, chargeTicketInfo, chargeTicketConfig);

            if (result == null)
            {
                return new List<ChargeTicketDetailDto>();
            }

            // Builds an IN condition over every returned procedure uid, so a single query covers
            // all of them.
            var whereQualifier = new DynamicQualifier();
            whereQualifier.AppendInCondition("ProcedureUid", result.Select(x => x.ProcedureUid).ToArray());
            // The result is discarded. The query only loads the vaccine relation rows and their
            // TypeofVaccine into the context, ahead of the per-procedure vaccine lookups below.
            objectContext.GetObjects(new FetchSpecification<RelProcedureTypeofVaccine>
            {
                Qualifier = whereQualifier.Qualifer,
                Spans = new[]
                {
                    "TypeofVaccine"
                }
            });

            // Sort direction comes from the provider config rather than the patient config.
            var resultChargeTicketDetails = ConvertProceduresToSortedChargeTicketItemsForProviderMfu(chargeTicketConfig, result);

            AddProcedureTypeOfVaccines(objectContext, resultChargeTicketDetails);

            return resultChargeTicketDetails;
        }

        /// <summary>
        /// Update MFU/MRU List
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="providerUid"></param>
        /// <param name="findControlId"></param>
        /// <param name="procedureIds"></param>
        /// <param name="currentUserTokenType"></param>
        public void UpdateMfuMruListForUser(ObjectContext objectContext, Guid providerUid, string findControlId, IList<Guid> procedureIds, TokenType currentUserTokenType)
        {
            // A missing provider or an empty id list makes this a silent no-op. A null list throws
            // when Any is called.
            if (providerUid == Guid.Empty || !procedureIds.Any())
            {
                return;
            }

            // An unknown find control also returns silently, without any error.
            var itemData = findControlServiceFactory.Get(objectContext, findControlId, currentUserTokenType);
            if (itemData == null)
            {
                return;
            }

            // Removes duplicate ids, so [A, B, A] becomes [A, B]. The sequence is lazy and is only
            // enumerated when the service reads it.
            var procedureIdsClean = procedureIds.Select(x => x).Distinct();

            itemData.Update_MFU_MRU_List(objectContext, providerUid, procedureIdsClean);
        }

        public IEntityObjectList<RelChargeTicketSP> GetRelChargeTicketSPRows(ObjectContext objectContext, ChargeTicketCategoryDetail category)
        {
            // Reads only rows already in the context; nothing is loaded here. The category
            // detail's ChargeTicketCategory.Id is matched against RelChargeTicketCategorySPUid,
            // and only active rows are kept.
            var fetchSpecification = new FetchSpecification(typeof(RelChargeTicketSP));
            var q = new DynamicQualifier();
            q.AppendCondition("RelChargeTicketCategorySPUid", DynamicQualifier.ComparisonType.Equal, category.ChargeTicketCategory.Id);
            q.AppendCondition("Inactive", DynamicQualifier.ComparisonType.Equal, 0);
            fetchSpecification.Qualifier = q.Qualifer;
            return objectContext.GetLocalObjects(fetchSpecification) as IEntityObjectList<RelChargeTicketSP>;
        }

        public IEntityObjectList<RelChargeTicketSO> GetRelChargeTicketSORows(ObjectContext objectContext, ChargeTicketCategoryDetail category)
        {
            // SO counterpart of the SP row query. It reads only from the context and keeps only
            // active rows.
            var fetchSpecification = new FetchSpecification(typeof(RelChargeTicketSO));
            var q = new DynamicQualifier();
            q.AppendCondition("RelChargeTicketCategorySOUid", DynamicQualifier.ComparisonType.Equal, category.ChargeTicketCategory.Id);
            q.AppendCondition("Inactive", DynamicQualifier.ComparisonType.Equal, 0);
            fetchSpecification.Qualifier = q.Qualifer;
            return objectContext.GetLocalObjects(fetchSpecification) as IEntityObjectList<RelChargeTicketSO>;
        }

        private ChargeTicketInfo GetChargeTicketInfoFromVisit(ObjectContext objectContext, Guid visitUid, ChargeTicketCategoryDetail.ChargeTicketType chargeTicketType)
        {
            // With no visit, or a visit with no provider set, this returns a blank info. Its Id is
            // Guid.Empty and TicketType is left at its default, not the requested type.
            var visit = GetVisit(objectContext, visitUid);
            if (visit == null)
            {
                return new ChargeTicketInfo();
            }

            // Same precedence as DetermineProviderForAddVisitProcedures: the rendering provider
            // comes first, then the visit's provider.
            if (visit.RenderingProviderUid != Guid.Empty)
            {
                return PopulateChargeTicketInfoForProvider(objectContext, visit.RenderingProviderUid, chargeTicketType);
            }

            if (visit.ProviderUid != Guid.Empty)
            {
                return PopulateChargeTicketInfoForProvider(objectContext, visit.ProviderUid, chargeTicketType);
            }

            return new ChargeTicketInfo();
        }

        private ChargeTicketInfo PopulateChargeTicketInfoForProvider(ObjectContext objectContext, Guid providerUid, ChargeTicketCategoryDetail.ChargeTicketType chargeTicketType)
        {
            // TicketType is set first, so even an unknown provider returns an info carrying the
            // requested type.
            var chargeTicketInfo = new ChargeTicketInfo
            {
                TicketType = chargeTicketType
            };

            var provider = GetProvider(objectContext, providerUid);
            // An unknown provider leaves ProviderId, ProviderName and Id empty.
            if (provider == null)
            {
                return chargeTicketInfo;
            }

            chargeTicketInfo.ProviderId = provider.PersonUid;
            chargeTicketInfo.ProviderName = provider.Person.FullName;

            // With no clinic center, Id stays Guid.Empty, and the category queries then return
            // empty lists.
            if (provider.ClinicCenter != null)
            {
                // Performed selects the clinic center's SP ticket; any other type selects the SO
                // ticket.
                chargeTicketInfo.Id = chargeTicketType == ChargeTicketCategoryDetail.ChargeTicketType.Performed ? provider.ClinicCenter.ChargeTicketSPUid : provider.ClinicCenter.ChargeTicketSOUid;
            }

            return chargeTicketInfo;
        }

        private FindControlSearchDto BuildFindControlSearchParametersForProviderMfu(ChargeTicketConfig chargeTicketConfig)
        {
            // Search text is empty and Inactive = 0 is always applied. Values are passed as
            // strings.
            var searchParams = new FindControlSearchDto
            {
                SearchText = "",
                AdditionalSearchParameters = new FindControlAdditionalSearchParametersDto
                {
                    AdditionalSearchParameters = new List<FindControlSearchParameterItemDto>
                    {
                        new FindControlSearchParameterItemDto { ColumnName = "Inactive", Value = "0" }
                    }
                }
            };

            // IsEM = 1 is added only when the provider config asks for E/M procedures alone.
            if (chargeTicketConfig.ProviderConfig.IsIncludeOnlyEMProcedures)
            {
                var procedureType = new FindControlSearchParameterItemDto
                {
                    ColumnName = "IsEM",
                    Value = "1"
                };

                searchParams.AdditionalSearchParameters.AdditionalSearchParameters.Add(procedureType);
            }

            return searchParams;
        }

        private IList<ChargeTicketDetailDto> ConvertProceduresToSortedChargeTicketItemsForProviderMfu(ChargeTicketConfig chargeTicketConfig, IEnumerable<ViewFindProcedure_DST> result)
        {
            // Sorts by DisplayName, ascending or descending depending on the provider config.
            // Equal names keep their input order, because OrderBy is stable.
            if (chargeTicketConfig.ProviderConfig.SortAscending)
            {
                IList<ChargeTicketDetailDto> items = result.Select(CreateProcedureDetailFromVisitProcedure).OrderBy(x => x.DisplayName).ToList();
                return items;
            }

            IList<ChargeTicketDetailDto> itemsSortedDescending = result.Select(CreateProcedureDetailFromVisitProcedure).OrderByDescending(x => x.DisplayName).ToList();

            return itemsSortedDescending;
        }

        private IList<ChargeTicketDetailDto> ConvertProceduresToSortedChargeTicketItemsForPatientMfu(ChargeTicketConfig chargeTicketConfig, IEnumerable<ListProcedure> procedures)
        {
            // Same sorting as the provider version, but controlled by the patient config.
            if (chargeTicketConfig.PatientConfig.SortAscending)
            {
                IList<ChargeTicketDetailDto> items = procedures.Select(CreateProcedureDetailFromProcedure).OrderBy(x => x.DisplayName).ToList();
                return items;
            }

            IList<ChargeTicketDetailDto> itemsSortedDescending = procedures.Select(CreateProcedureDetailFromProcedure).OrderByDescending(x => x.DisplayName).ToList();

            return itemsSortedDescending;
        }

        private ChargeTicketDetailDto CreateProcedureDetailFromProcedure(ListProcedure procedure)
        {
            // The procedure is wrapped with no display order or panel, so it maps as a standalone
            // item.
            var itemToMap = new ProcedureWPanelUidMapperDto
            {
                Procedure = procedure
            };

            var item = chargeTicketListProcedureMapper.Map(itemToMap);

            // Each procedure becomes its own detail with panel id Guid.Empty and its description
            // as the display name.
            var detail = new ChargeTicketDetailDto
            {
                DisplayName = item.Item.Description,
                ProcedurePanelId = Guid.Empty,
                Procedures = new List<IChargeTicketProcItemDto> { item.Item }
            };

            return detail;
        }

        private ChargeTicketDetailDto CreateProcedureDetailFromVisitProcedure(ViewFindProcedure_DST visitProcedure)
        {
            // View rows map directly to items without the sortable wrapper.
            var item = chargeTicketVisitProcedureMapper.Map(visitProcedure);

            var detail = new ChargeTicketDetailDto
            {
                DisplayName = item.Description,
                ProcedurePanelId = Guid.Empty,
                Procedures = new List<IChargeTicketProcItemDto> { item }
            };

            return detail;
        }

        /// <summary>
        /// Procedures that are part of procedure panels need to be mapped slightly differently to preserve teh ProcedurePanelId that we need upon persist
        /// </summary>
        /// <param name="rppp"></param>
        /// <param name="procedurePanelUid"></param>
        private SortableChargeTicketProcItemDto MapProcedureWithPanelUid(RelProcedurePanelProcedure rppp, Guid procedurePanelUid)
        {
            // Passes the panel's DisplayOrder for sorting in GetProceduresForPanel, along with the
            // panel uid to keep on the item.
            var itemToMap = new ProcedureWPanelUidMapperDto
            {
                DisplayOrder = rppp.DisplayOrder,
                ProcedurePanelUid = procedurePanelUid,
                Procedure = rppp.Procedure
            };

            var item = chargeTicketListProcedureMapper.Map(itemToMap);
            return item;
        }

        private IEntityObjectList<ViewFindProcedure_DST> GetMfuProceduresFromFindControl(ObjectContext objectContext, string findControlId, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
        {
            // The token type comes from the info, which GetChargeTicketInfo fills in.
            var iqFindControlService = findControlServiceFactory.Get(objectContext, findControlId, chargeTicketInfo.CurrentUserTokenType);
            if (iqFindControlService == null)
            {
                // Returns an empty list rather than null, so GetProviderMfuProcedures continues
                // with no procedures.
                return EntityObjectList<ViewFindProcedure_DST>.CreateEmptyList();
            }

            var searchParameters = BuildFindControlSearchParametersForProviderMfu(chargeTicketConfig);

            // Returns up to 50 MFU entries for the info's ProviderId, filtered by the parameters
            // built above.
            var result = iqFindControlService.GetMFUListAsEntityObjects<ViewFindProcedure_DST>(objectContext, chargeTicketInfo.ProviderId, 50, searchParameters);
            return result;
        }

        private (Guid PatientId, string PatientName) GetPatientInfo(ObjectContext objectContext, Guid visitUid)
        {
            var visit = GetVisit(objectContext, visitUid);
            // With no visit, returns (Guid.Empty, empty string), so callers still get a value.
            return visit != null ? (visit.Patient.PersonUid, visit.Patient.Person.FullName) : (Guid.Empty, string.Empty);
        }

        private Provider GetProvider(ObjectContext objectContext, Guid providerUid)
        {
            // A new factory is created on each call over the given context. Lookups stay in that
            // context.
            var providerFactory = new ProviderFactory(objectContext);
            return providerFactory.FindObject(providerUid);
        }

        private Visit GetVisit(ObjectContext objectContext, Guid visitUid)
        {
            var visitFactory = new VisitFactory(objectContext);
            // Used by provider selection, ticket lookup and patient lookup. A single call can
            // therefore look up the same visit more than once.
            return visitFactory.FindObject(visitUid);
        }

        private IEntityObjectList<RelProcedurePanelProcedure> GetRelProcedurePanelProcedures(ObjectContext objectContext, Guid procedurePanelUid)
        {
            // Reads only the active relation rows already in the context for this panel.
            var fetchSpec = new FetchSpecification(typeof(RelProcedurePanelProcedure));
            var whereQualifier = new DynamicQualifier();
            whereQualifier.AppendCondition("ProcedurePanelUid", DynamicQualifier.ComparisonType.Equal, procedurePanelUid);
            whereQualifier.AppendCondition("Inactive", DynamicQualifier.ComparisonType.Equal, 0);
            fetchSpec.Qualifier = whereQualifier.Qualifer;
            return objectContext.GetLocalObjects(fetchSpec) as IEntityObjectList<RelProcedurePanelProcedure>;
        }
    }
}
