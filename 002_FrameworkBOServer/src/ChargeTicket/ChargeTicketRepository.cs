/*
 * Builds charge-ticket data for a visit: it works out which provider's ticket applies, loads that
 * ticket's categories and rows, and turns patient procedures, a provider's MFU find-control list,
 * or a procedure panel into procedure detail entries. Most reads follow one pattern: run a named
 * FetchEntityList call with the key, then filter what the ObjectContext holds with GetLocalObjects
 * and a DynamicQualifier. Each procedure list is mapped through an injected IAutoTypeMapper,
 * sorted, and then has its vaccine type filled in per item through FndImmunizationHistoryUtil.
 * GetChargeTicketInfo sets the token type that the MFU read later passes to the find-control
 * factory.
 */
#region

using AppService.Core.Models.ChargeTicket;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.FND.History;
using AppService.Core.Models.Security;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces.ChargeTicket;
using FrameworkBO.Server.Interfaces.FindControl;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.ChargeTicket;
using cyviRix.FrameworkBO.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;

#endregion

namespace FrameworkBO.Server.ChargeTicket
{
    public class ChargeTicketRepository : IChargeTicketRepository
    {
        /// <summary>
        /// Maps SO category link rows for GetCategoriesForChargeTicketSO.
        /// </summary>
        private readonly IAutoTypeMapper<RelChargeTicketCategorySO, ChargeTicketCategoryDetail>
            chargeTicketCategorySOMapper;

        private readonly IAutoTypeMapper<
            RelChargeTicketCategorySP, ChargeTicketCategoryDetail> chargeTicketCategorySPMapper;

        /// <summary>
        /// Maps list procedures into sortable items. Both the single-procedure path and the patient
        /// path use it with no panel uid. The panel path sets a panel uid and a display order.
        /// </summary>
        private readonly IAutoTypeMapper<ProcedureWPanelUidMapperDto, SortableChargeTicketProcItemDto>
            chargeTicketListProcedureMapper;

        /// <summary>
        /// Maps find-control view rows from the provider MFU list straight to procedure items.
        /// </summary>
        private readonly IAutoTypeMapper<ViewFindProcedure_DST, IChargeTicketProcItemDto>
            chargeTicketVisitProcedureMapper;

        /// <summary>
        /// Resolves a find-control service from an id and a token type. The MFU read and the
        /// MFU/MRU update both return early when it yields null.
        /// </summary>
        private readonly IFindControlServiceFactory findControlServiceFactory;
        /// <summary>
        /// Supplies the per-procedure vaccine type that every list-building method attaches to its
        /// items.
        /// </summary>
        private readonly FndImmunizationHistoryUtil fndImmunizationHistoryUtil;

        public ChargeTicketRepository(IFindControlServiceFactory findControlServiceFactory,
            FndImmunizationHistoryUtil fndImmunizationHistoryUtil,
            IAutoTypeMapper<RelChargeTicketCategorySP, ChargeTicketCategoryDetail> chargeTicketCategorySpMapper,
            IAutoTypeMapper<RelChargeTicketCategorySO, ChargeTicketCategoryDetail> chargeTicketCategorySOMapper,
            IAutoTypeMapper<ViewFindProcedure_DST, IChargeTicketProcItemDto> chargeTicketVisitProcedureMapper,
            IAutoTypeMapper<ProcedureWPanelUidMapperDto, SortableChargeTicketProcItemDto>
                chargeTicketListProcedureMapper)
        {
            this.findControlServiceFactory = findControlServiceFactory;
            this.fndImmunizationHistoryUtil = fndImmunizationHistoryUtil;
            // The parameter is spelled with "Sp", unlike the field, so no name clash arises and
            // this assignment needs no "this.".
            chargeTicketCategorySPMapper = chargeTicketCategorySpMapper;
            this.chargeTicketCategorySOMapper = chargeTicketCategorySOMapper;
            this.chargeTicketVisitProcedureMapper = chargeTicketVisitProcedureMapper;
            this.chargeTicketListProcedureMapper = chargeTicketListProcedureMapper;
        }

        /// <summary>
        /// Passes each detail's Procedures to the item overload, so that every procedure item in
        /// every detail gets a vaccine type.
        /// </summary>
        public void AddProcedureTypeOfVaccines(ObjectContext objectContext,
            IEnumerable<ChargeTicketDetailDto> chargeTicketDetails)
        {
            foreach (var chargeTicketDetail in chargeTicketDetails)
            {
                AddProcedureTypeOfVaccines(objectContext, chargeTicketDetail.Procedures);
            }
        }

        /// <summary>
        /// Does one lookup per item and overwrites ProcedureTypeofVaccine on the item objects in
        /// place, so callers see the change through the list they passed.
        /// </summary>
        public void AddProcedureTypeOfVaccines(ObjectContext objectContext, IEnumerable<IChargeTicketProcItemDto> procItems)
        {
            foreach (var item in procItems)
            {
                item.ProcedureTypeofVaccine = GetProcedureTypeOfVaccines(objectContext, item.ProcedureId);
            }
        }

        /// <summary>
        /// Wraps a single item in a detail with no panel (Guid.Empty), using the item's Description
        /// as its display name.
        /// </summary>
        public ChargeTicketDetailDto CreateChargeTicketProcedureDetailFromProcItem(IChargeTicketProcItemDto item)
        {
            return new ChargeTicketDetailDto
            {
                DisplayName = item.Description, ProcedurePanelId = Guid.Empty,
                Procedures = new List<IChargeTicketProcItemDto> {item}
            };
        }

        /// <summary>
        /// Chooses the provider in this order: the current user when they are a provider, then the
        /// visit's rendering provider, then the visit's provider. The last value may itself be
        /// Guid.Empty. It throws only when the user is not a provider and the visit cannot be
        /// found.
        /// </summary>
        public Guid DetermineProviderForAddVisitProcedures(ObjectContext objectContext, CurrentUserDto user, Guid visitUid)
        {
            if (UserPRM.IsProvider(objectContext, user.UserUid, out var provider))
            {
                return provider.PersonUid;
            }

            var visit = GetVisit(objectContext, visitUid);
            if (visit == null)
            {
                throw new ApplicationException("A valid visit is required when adding VisitProcedures");
            }

            if (visit.RenderingProviderUid != Guid.Empty)
            {
                return visit.RenderingProviderUid;
            }

            return visit.ProviderUid;
        }

        /// <summary>
        /// An empty ticket id returns an empty list before any fetch. Otherwise the result keeps
        /// only links whose ticket and procedure category are both active, ordered by category
        /// DisplayOrder; for example, orders 3, 1, 2 come back as 1, 2, 3.
        /// </summary>
        public IList<ChargeTicketCategoryDetail> GetCategoriesForChargeTicketSO(ObjectContext objectContext,
            ChargeTicketInfo chargeTicketInfo)
        {
            if (chargeTicketInfo.Id == Guid.Empty)
            {
                return new List<ChargeTicketCategoryDetail>();
            }

            // Loads the ticket's data by its uid into the context, so the local query below has
            // rows to filter.
            objectContext.FetchEntityList("LoadChargeTicketSO",
                "@ChargeTicketSOUid", chargeTicketInfo.Id);
            var fetchSpecification = new FetchSpecification(typeof(RelChargeTicketCategorySO));
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition("ChargeTicketSOUid", DynamicQualifier.ComparisonType.Equals, chargeTicketInfo.Id);
            qualifier.AppendCondition("ChargeTicketSO.Inactive", DynamicQualifier.ComparisonType.Equals, false);
            qualifier.AppendCondition("ProcedureCategory.Inactive", DynamicQualifier.ComparisonType.Equals, false);
            fetchSpecification.Qualifier = qualifier.Qualifer;

            // The "as" cast yields null when the result is not that list type. That case falls
            // through to an empty list.
            var list =
                objectContext.GetLocalObjects(fetchSpecification) as IEntityObjectList<RelChargeTicketCategorySO>;
            if (list == null)
            {
                return new List<ChargeTicketCategoryDetail>();
            }

            return list.Select(x => chargeTicketCategorySOMapper.Map(x)).OrderBy(x => x.ChargeTicketCategory.DisplayOrder)
                .ToList();
        }

        /// <summary>
        /// Mirrors the SO method for SP tickets. Only the fetch name, the parameter name and the
        /// entity and mapper types differ.
        /// </summary>
        public IList<ChargeTicketCategoryDetail> GetCategoriesForChargeTicketSP(ObjectContext objectContext,
            ChargeTicketInfo chargeTicketInfo)
        {
            if (chargeTicketInfo.Id == Guid.Empty)
            {
                return new List<ChargeTicketCategoryDetail>();
            }

            objectContext.FetchEntityList("LoadChargeTicketSP",
                "@ChargeTicketSPUid", chargeTicketInfo.Id);
            var fetchSpecification = new FetchSpecification(typeof(RelChargeTicketCategorySP));
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition("ChargeTicketSPUid", DynamicQualifier.ComparisonType.Equals, chargeTicketInfo.Id);
            qualifier.AppendCondition("ChargeTicketSP.Inactive", DynamicQualifier.ComparisonType.Equals, false);
            qualifier.AppendCondition("ProcedureCategory.Inactive", DynamicQualifier.ComparisonType.Equals, false);
            fetchSpecification.Qualifier = qualifier.Qualifer;

            var list =
                objectContext.GetLocalObjects(fetchSpecification) as IEntityObjectList<RelChargeTicketCategorySP>;
            if (list == null)
            {
                return new List<ChargeTicketCategoryDetail>();
            }

            return list.Select(x => chargeTicketCategorySPMapper.Map(x)).OrderBy(x => x.ChargeTicketCategory.DisplayOrder)
                .ToList();
        }

        /// <summary>
        /// A provider user gets their own ticket. Anyone else gets the ticket of the visit's
        /// provider. Token type and patient fields are set in both cases, even when the visit path
        /// returns a bare ChargeTicketInfo whose Id is empty.
        /// </summary>
        public ChargeTicketInfo GetChargeTicketInfo(ObjectContext objectContext, CurrentUserDto user, Guid visitUid,
            ChargeTicketCategoryDetail.ChargeTicketType chargeTicketType, TokenType currentUserTokenType)
        {
            ChargeTicketInfo result;

            if (UserPRM.IsProvider(objectContext, user.UserUid, out var provider))
            {
                result = PopulateChargeTicketInfoForProvider(objectContext, provider.PersonUid, chargeTicketType);
            }
            else
            {
                result = GetChargeTicketInfoFromVisit(objectContext, visitUid, chargeTicketType);
            }

            // Stored here because GetMfuProceduresFromFindControl reads it from the info to
            // resolve the find-control service.
            result.CurrentUserTokenType = currentUserTokenType;

            (Guid PatientId, string PatientName) = GetPatientInfo(objectContext, visitUid);

            result.PatientName = PatientName;
            result.PatientId = PatientId;

            return result;
        }

        /// <summary>
        /// Returns null for an empty uid or for a procedure the context does not hold after the
        /// fetch. Otherwise it returns a one-item detail with no panel.
        /// </summary>
        public ChargeTicketDetailDto GetChargeTicketProcedureDetail(ObjectContext objectContext, Guid procedureUid)
        {
            if (procedureUid == Guid.Empty)
            {
                return null;
            }

            objectContext.FetchEntityList("LoadChargeTicketDetailForProcedure",
                "@ProcedureUid", procedureUid);
            var fetchSpecification = new FetchSpecification(typeof(RelChargeTicketCategorySP));
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition("ProcedureUid", DynamicQualifier.ComparisonType.Equals, procedureUid);
            fetchSpecification.Qualifier = qualifier.Qualifer;

            // Looks up the procedure by uid among the objects the fetch above placed in the
            // context.
            var procedure = objectContext.GetLocalObject<ListProcedure>(procedureUid);
            if (procedure == null)
            {
                return null;
            }

            var mapDto = new ProcedureWPanelUidMapperDto {Procedure = procedure};

            // No panel uid or display order is set on mapDto, so the mapped item carries whatever
            // defaults the mapper gives for them.
            var result = chargeTicketListProcedureMapper.Map(mapDto);
            result.Item.ProcedureTypeofVaccine = GetProcedureTypeOfVaccines(objectContext, procedureUid);
            return CreateChargeTicketProcedureDetailFromProcItem(result.Item);
        }

        /// <summary>
        /// Fetches the patient's procedures, with the performed flag from the ticket info and the
        /// E/M inclusion flag from the patient config. It then sorts by display name and adds
        /// vaccine types.
        /// </summary>
        public IList<ChargeTicketDetailDto> GetPatientProcedures(ObjectContext objectContext,
            ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
        {
            var procedures = (IList<ListProcedure>)(object)objectContext.FetchEntityList("LoadPatientProceduresForChargeTicket",
                "@PatientUid", chargeTicketInfo.PatientId,
                "@IsPerformed", chargeTicketInfo.IsPerformed,
                "@includeEM", chargeTicketConfig.PatientConfig.IsIncludeEMProcedures);
            // A null or empty fetch result returns an empty list, so no mapping or vaccine lookups
            // run.
            if (procedures == null || procedures.Any() == false)
            {
                return new List<ChargeTicketDetailDto>();
            }

            var result = ConvertProceduresToSortedChargeTicketItemsForPatientMfu(chargeTicketConfig, procedures);
            // Vaccine types are added after sorting. Sorting uses only DisplayName, so the order
            // is not affected.
            AddProcedureTypeOfVaccines(objectContext, result);
            return result;
        }

        /// <summary>
        /// Returns null, not an empty list, when the panel has no active links, so callers must
        /// check for null. Links whose procedure is inactive are dropped. Any Inactive value other
        /// than true counts as active.
        /// </summary>
        public List<IChargeTicketProcItemDto> GetProceduresForPanel(ObjectContext objectContext, Guid procedurePanelUid)
        {
            var procedurePanelProcedures = GetRelProcedurePanelProcedures(objectContext, procedurePanelUid);
            if (procedurePanelProcedures == null || procedurePanelProcedures.Any() == false)
            {
                return null;
            }

            var resultSortable = new List<SortableChargeTicketProcItemDto>();
            foreach (var mapping in procedurePanelProcedures.Where(item => item.Procedure.Inactive != true).Select(item =>
                MapProcedureWithPanelUid(item, procedurePanelUid)))
            {
                // Writes the panel uid onto the item itself, so each returned procedure records
                // which panel it came from.
                mapping.Item.ProcedurePanelId = procedurePanelUid;
                resultSortable.Add(mapping);
            }

            // Sorts by the link's DisplayOrder, then by description. For example, (2,"B"),
            // (1,"C"), (1,"A") become A, C, B before only the items are returned.
            return resultSortable.OrderBy(s => s.DisplayOrder)
                .ThenBy(s => s.Item.Description)
                .Select(s => s.Item)
                .ToList();
        }

        /// <summary>
        /// Delegates to the immunization utility. The other methods call it once per item.
        /// </summary>
        public ProcedureTypeofVaccineDto GetProcedureTypeOfVaccines(ObjectContext objectContext, Guid procedureUid)
        {
            return fndImmunizationHistoryUtil.GetProcedureTypeofVaccines(objectContext, procedureUid);
        }

        /// <summary>
        /// Reads the provider's MFU list through the find control, sorts it by display name and
        /// adds vaccine types. A null list gives an empty result.
        /// </summary>
        public IList<ChargeTicketDetailDto> GetProviderMfuProcedures(ObjectContext objectContext, string findControlId,
            ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
        {
            var result = GetMfuProceduresFromFindControl(objectContext, findControlId, chargeTicketInfo, chargeTicketConfig);
            if (result == null)
            {
                return new List<ChargeTicketDetailDto>();
            }

            // Loads the vaccine-type links, with their TypeofVaccine span, for all returned
            // procedures in one server query. The result is discarded, so the query only loads the
            // context before the per-item lookups in AddProcedureTypeOfVaccines.
            var qualifier = new DynamicQualifier();
            qualifier.AppendInCondition("ProcedureUid", result.Select(x => x.ProcedureUid).ToArray());

            var query = new FetchSpecification<RelProcedureTypeofVaccine>
            {
                Qualifier = qualifier.Qualifer,
                Spans = new[] {"TypeofVaccine"}
            };
            objectContext.GetObjects(query, false, GetObjectsRules.ForceServerQuery, -1);

            var responseResult = ConvertProceduresToSortedChargeTicketItemsForProviderMfu(chargeTicketConfig, result);
            AddProcedureTypeOfVaccines(objectContext, responseResult);
            return responseResult;
        }

        /// <summary>
        /// Does nothing when the provider is empty, when there are no ids, or when the find-control
        /// service cannot be resolved.
        /// </summary>
        public void UpdateMfuMruListForUser(ObjectContext objectContext, Guid providerUid, string findControlId,
            IList<Guid> procedureIds, TokenType currentUserTokenType)
        {
            if (providerUid == Guid.Empty || procedureIds.Any() == false)
            {
                return;
            }

            var findControlService = findControlServiceFactory.Get(objectContext, findControlId, currentUserTokenType);
            if (findControlService == null)
            {
                return;
            }

            // Removes repeated ids before the update; for example, [a, b, a] becomes [a, b].
            var distinctList = procedureIds.Select(x => x).Distinct();
            findControlService.Update_MFU_MRU_List(objectContext, providerUid, distinctList);
        }

        /// <summary>
        /// Returns the active SP rows of one category, matched on the category's Id. It runs no
        /// fetch of its own, so it sees only what the context already holds. The cast gives null
        /// when the result is not that list type.
        /// </summary>
        public IEntityObjectList<RelChargeTicketSP> GetRelChargeTicketSPRows(ObjectContext objectContext,
            ChargeTicketCategoryDetail category)
        {
            var fetchSpecification = new FetchSpecification(typeof(RelChargeTicketSP));
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition("RelChargeTicketCategorySPUid", DynamicQualifier.ComparisonType.Equals,
                category.ChargeTicketCategory.Id);
            qualifier.AppendCondition("Inactive", DynamicQualifier.ComparisonType.Equals, false);
            fetchSpecification.Qualifier = qualifier.Qualifer;

            return objectContext.GetLocalObjects(fetchSpecification) as IEntityObjectList<RelChargeTicketSP>;
        }

        /// <summary>
        /// SO counterpart of GetRelChargeTicketSPRows, with the same context-only read and
        /// null-on-cast behaviour.
        /// </summary>
        public IEntityObjectList<RelChargeTicketSO> GetRelChargeTicketSORows(ObjectContext objectContext,
            ChargeTicketCategoryDetail category)
        {
            var fetchSpecification = new FetchSpecification(typeof(RelChargeTicketSO));
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition("RelChargeTicketCategorySOUid", DynamicQualifier.ComparisonType.Equals,
                category.ChargeTicketCategory.Id);
            qualifier.AppendCondition("Inactive", DynamicQualifier.ComparisonType.Equals, false);
            fetchSpecification.Qualifier = qualifier.Qualifer;

            return objectContext.GetLocalObjects(fetchSpecification) as IEntityObjectList<RelChargeTicketSO>;
        }

        /// <summary>
        /// Prefers the rendering provider over the visit's provider. Unlike
        /// DetermineProviderForAddVisitProcedures, it returns an empty ChargeTicketInfo instead of
        /// throwing when the visit is missing or neither provider is set.
        /// </summary>
        private ChargeTicketInfo GetChargeTicketInfoFromVisit(ObjectContext objectContext, Guid visitUid,
            ChargeTicketCategoryDetail.ChargeTicketType chargeTicketType)
        {
            var visit = GetVisit(objectContext, visitUid);
            if (visit == null)
            {
                return new ChargeTicketInfo();
            }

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

        /// <summary>
        /// TicketType is always set. Id stays Guid.Empty when the provider is not found or has no
        /// clinic center, and an empty Id makes both category getters return empty lists.
        /// </summary>
        private ChargeTicketInfo PopulateChargeTicketInfoForProvider(ObjectContext objectContext, Guid providerUid,
            ChargeTicketCategoryDetail.ChargeTicketType chargeTicketType)
        {
            var chargeTicketInfo = new ChargeTicketInfo {TicketType = chargeTicketType};
            var provider = GetProvider(objectContext, providerUid);
            if (provider == null)
            {
                return chargeTicketInfo;
            }

            chargeTicketInfo.ProviderId = provider.PersonUid;
            chargeTicketInfo.ProviderName = provider.Person.FullName;
            if (provider.ClinicCenter != null)
            {
                // The SP type takes the clinic center's SP ticket. Every other type takes its SO
                // ticket.
                chargeTicketInfo.Id = chargeTicketType == ChargeTicketCategoryDetail.ChargeTicketType.SP
                    ? provider.ClinicCenter.ChargeTicketSPUid
                    : provider.ClinicCenter.ChargeTicketSOUid;
            }

            return chargeTicketInfo;
        }

        /// <summary>
        /// Builds a search with empty text that hides inactive entries. It adds an IsEM = "1"
        /// column filter only when the provider config asks for E/M procedures only.
        /// </summary>
        private FindControlSearchDto BuildFindControlSearchParametersForProviderMfu(
            ChargeTicketConfig chargeTicketConfig)
        {
            var result = new FindControlSearchDto
            {
                SearchText = "",
                AdditionalSearchParameters = new FindControlAdditionalSearchParametersDto
                {
                    AdditionalSearchParameters = new List<FindControlSearchParameterItemDto>()
                },
                ShowInactive = false
            };

            if (chargeTicketConfig.ProviderConfig.IsIncludeOnlyEMProcedures)
            {
                var emProcParams = new FindControlSearchParameterItemDto {ColumnName = "IsEM", Value = "1"};
                result.AdditionalSearchParameters.AdditionalSearchParameters.Add(emProcParams);
            }

            return result;
        }

        /// <summary>
        /// Turns each view row into a one-item detail and sorts by display name in the direction
        /// the provider config gives; for example, "Flu", "Ace" ascending gives Ace, Flu.
        /// </summary>
        private IList<ChargeTicketDetailDto> ConvertProceduresToSortedChargeTicketItemsForProviderMfu(
            ChargeTicketConfig chargeTicketConfig, IEnumerable<ViewFindProcedure_DST> result)
        {
            if (chargeTicketConfig.ProviderConfig.SortAscending)
            {
                return result.Select(CreateProcedureDetailFromVisitProcedure).OrderBy(x => x.DisplayName).ToList();
            }

            return result.Select(CreateProcedureDetailFromVisitProcedure).OrderByDescending(x => x.DisplayName).ToList();
        }

        /// <summary>
        /// Same as the provider sort, but it takes the direction from the patient config and maps
        /// list procedures.
        /// </summary>
        private IList<ChargeTicketDetailDto> ConvertProceduresToSortedChargeTicketItemsForPatientMfu(
            ChargeTicketConfig chargeTicketConfig, IEnumerable<ListProcedure> procedures)
        {
            if (chargeTicketConfig.PatientConfig.SortAscending)
            {
                return procedures.Select(CreateProcedureDetailFromProcedure).OrderBy(x => x.DisplayName).ToList();
            }

            return procedures.Select(CreateProcedureDetailFromProcedure).OrderByDescending(x => x.DisplayName).ToList();
        }

        /// <summary>
        /// Unlike CreateChargeTicketProcedureDetailFromProcItem, it maps the procedure first, with
        /// no panel uid or display order, and unwraps the sortable item.
        /// </summary>
        private ChargeTicketDetailDto CreateProcedureDetailFromProcedure(ListProcedure procedure)
        {
            var mapDto = new ProcedureWPanelUidMapperDto {Procedure = procedure};

            var sortableItem = chargeTicketListProcedureMapper.Map(mapDto);
            return new ChargeTicketDetailDto
            {
                DisplayName = sortableItem.Item.Description, ProcedurePanelId = Guid.Empty,
                Procedures = new List<IChargeTicketProcItemDto> {sortableItem.Item}
            };
        }

        /// <summary>
        /// The mapper returns the procedure item directly, so its Description becomes the detail's
        /// display name.
        /// </summary>
        private ChargeTicketDetailDto CreateProcedureDetailFromVisitProcedure(ViewFindProcedure_DST visitProcedure)
        {
            var result = chargeTicketVisitProcedureMapper.Map(visitProcedure);
            return new ChargeTicketDetailDto
            {
                DisplayName = result.Description, ProcedurePanelId = Guid.Empty,
                Procedures = new List<IChargeTicketProcItemDto> {result}
            };
        }

        /// <summary>
        /// Carries the link's DisplayOrder, cast to int, and the panel uid into the mapper, so
        /// GetProceduresForPanel can sort on the sortable wrapper.
        /// </summary>
        private SortableChargeTicketProcItemDto MapProcedureWithPanelUid(RelProcedurePanelProcedure rppp,
            Guid procedurePanelUid)
        {
            var dto = new ProcedureWPanelUidMapperDto
            {
                DisplayOrder = (int)rppp.DisplayOrder,
                ProcedurePanelUid = procedurePanelUid,
                Procedure = rppp.Procedure
            };
            return chargeTicketListProcedureMapper.Map(dto);
        }

        /// <summary>
        /// Returns an empty list, not null, when the service cannot be resolved. Otherwise it
        /// requests the MFU list for the ticket info's provider, passing 50 and the search built
        /// from the config.
        /// </summary>
        private IEntityObjectList<ViewFindProcedure_DST> GetMfuProceduresFromFindControl(ObjectContext objectContext,
            string findControlId, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig)
        {
            var findControlService = findControlServiceFactory.Get(
                objectContext, findControlId, chargeTicketInfo.CurrentUserTokenType);
            if (findControlService == null)
            {
                return EntityObjectList<ViewFindProcedure_DST>.CreateEmptyList();
            }

            var searchDto = BuildFindControlSearchParametersForProviderMfu(chargeTicketConfig);
            return findControlService.GetMFUListAsEntityObjects<ViewFindProcedure_DST>(objectContext,
                chargeTicketInfo.ProviderId, 50, searchDto);
        }

        /// <summary>
        /// Returns Guid.Empty and an empty name when the visit is not found.
        /// </summary>
        private (Guid PatientId, string PatientName) GetPatientInfo(ObjectContext objectContext, Guid visitUid)
        {
            var visit = GetVisit(objectContext, visitUid);
            return visit != null
                ? (visit.Patient.PersonUid, visit.Patient.Person.FullName)
                : (Guid.Empty, string.Empty);
        }

        /// <summary>
        /// Builds a new factory over the given context for each call. Callers treat a null result
        /// as not found.
        /// </summary>
        private Provider GetProvider(ObjectContext objectContext, Guid providerUid)
        {
            var providerFactory = new ProviderFactory(objectContext);
            return providerFactory.FindObject(providerUid);
        }

        /// <summary>
        /// Same lookup pattern as GetProvider. Every caller checks for a null visit.
        /// </summary>
        private Visit GetVisit(ObjectContext objectContext, Guid visitUid)
        {
            var visitFactory = new VisitFactory(objectContext);
            return visitFactory.FindObject(visitUid);
        }

        /// <summary>
        /// Returns the panel's active links from the context only. The "as" cast gives null when
        /// the result is not that list type.
        /// </summary>
        private IEntityObjectList<RelProcedurePanelProcedure> GetRelProcedurePanelProcedures(ObjectContext objectContext,
            Guid procedurePanelUid)
        {
            var fetchSpecification = new FetchSpecification(typeof(RelProcedurePanelProcedure));
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition("ProcedurePanelUid", DynamicQualifier.ComparisonType.Equals, procedurePanelUid);
            qualifier.AppendCondition("Inactive", DynamicQualifier.ComparisonType.Equals, false);
            fetchSpecification.Qualifier = qualifier.Qualifer;

            return objectContext.GetLocalObjects(fetchSpecification) as IEntityObjectList<RelProcedurePanelProcedure>;
        }
    }
}
