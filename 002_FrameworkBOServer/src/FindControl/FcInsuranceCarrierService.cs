/*
 * Backs a find-control screen for insurance carriers, where each carrier record is edited together
 * with its corporation. GetItem loads a carrier and its two map-item lists and returns them as one
 * DTO. CreateItem and UpdateItem both follow the same order: validate the incoming DTO, copy its
 * fields onto the carrier and its corporation, build the order-defaults markup, save, then
 * reconcile child rows, and finally reload the carrier through the view factory for the
 * search-result row. Child rows are the provider exclusions and the map items under two map
 * sources, each rebuilt by matching incoming entries against the stored rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Util;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl {

	public class FcInsuranceCarrierService : FindControlTypedBase<FcInsuranceCarrierDto> {
		/// <summary>
		/// Supplies the carrier-to-DTO mapping that GetItem uses; the two-list and zip parts are
		/// filled in afterwards by MapEntityItemToDto.
		/// </summary>
		private readonly IAutoTypeMapper<InsuranceCarrier, FcInsuranceCarrierDto> _insuranceCarrierMapper;
		/// <summary>
		/// Resolves a stored zip value to its uid when a carrier is read back.
		/// </summary>
		private readonly FcListZipService _fcListZipService;

		public FcInsuranceCarrierService(
			FindControlBaseServiceDependencies dependencies,
			FcListZipService fcListZipService,
			IAutoTypeMapper<InsuranceCarrier, FcInsuranceCarrierDto> insCarrierMapper) : base(dependencies) {
			_insuranceCarrierMapper = insCarrierMapper;
			_fcListZipService = fcListZipService;
		}

		/// <summary>
		/// The ClaimsMapping source feeds ProcedureCodeMapping and the InsurancePayerIDMapping
		/// source feeds ServiceSiteMapping; the same pairing is used when writing in CreateItem and
		/// UpdateItem. The JObject is returned directly and becomes the command result.
		/// </summary>
		public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk) {

			var entityObject = new InsuranceCarrierFactory(objectContext).FindObject(itemPk);
			var entityObjectProcedureCodeMapping = GetMapItems(objectContext, itemPk,
				SystemGuid.MapSource_ClaimsMapping);
			var entityObjectServiceSiteMapping =
				GetMapItems(objectContext, itemPk, SystemGuid.MapSource_InsurancePayerIDMapping);

			var jObj =
				JObject.FromObject(MapEntityItemToDto(entityObject, entityObjectProcedureCodeMapping,
					entityObjectServiceSiteMapping));
			return jObj;
		}

		/// <summary>
		/// Unlike CreateItem, validation is given itemPk. A carrier that is not found returns a
		/// failure before anything is written.
		/// </summary>
		public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk,
			FcInsuranceCarrierDto modifyItemDto) {

			ListFindControlBehavior findControlBehavior = FindControlBehavior;
			FindControlColumnsConfigDto columnsConfig = GetDefaultColumnsConfigDto();

			var validationResults = _findControlValidationService.ValidateItemDto(objectContext,
					JObject.FromObject(modifyItemDto), findControlBehavior, itemPk: itemPk);

			if (!validationResults.IsValid) {
				return CommandResult.Failure<JObject>(validationResults);
			}

			var entityObject = new InsuranceCarrierFactory(objectContext).FindObject(itemPk);

			if (entityObject == null) {
				return CommandResult.Failure<JObject>("No item was found");
			}

			// The corporation gets its own pass because the DTO carries it as a nested object with
			// a separate mapping.
			MapToEntityItem(entityObject, modifyItemDto);
			MapToEntityItem(entityObject.GetProperty<Corporation>("Corporation"), modifyItemDto.Corporation);
			entityObject.SetPropertyIfDifferent("OrderDefaults",
				GetOrderDefaults(objectContext, modifyItemDto.PreferredLaboratoriesUid));

			// Carrier, corporation and order-defaults changes are saved here; the map-item and
			// exclusion reconciliation below comes after this call.
			objectContext.SaveChanges();

			UpdateMapItems(objectContext, SystemGuid.MapSource_ClaimsMapping, entityObject.GetPrimaryKeyValue<Guid>(),
				entityObject.Corporation.Name, modifyItemDto.ProcedureCodeMapping);
			UpdateMapItems(objectContext, SystemGuid.MapSource_InsurancePayerIDMapping,
				entityObject.GetPrimaryKeyValue<Guid>(),
				entityObject.Corporation.Name, modifyItemDto.ServiceSiteMapping);
			UpdateListRelInsuranceCarrierProviderExclusion(objectContext, entityObject.GetPrimaryKeyValue<Guid>(),
				modifyItemDto.RelInsuranceCarrierProviderExclusion);

			// The result row is read back through the view factory rather than built from the
			// entity, so it has the shape that ConvertToSearchResultJObject expects for the
			// configured columns.
			var updatedItem = new ViewInsuranceCarrierFactory(objectContext).FindObject(entityObject.GetPrimaryKeyValue<Guid>());

			return ConvertToSearchResultJObject(updatedItem, columnsConfig);
		}

		/// <summary>
		/// Same flow as UpdateItem but starting from a new carrier object. Here exclusions are
		/// created before the map items, whereas UpdateItem reconciles the map items first.
		/// </summary>
		public override CommandResult<JObject> CreateItem(ObjectContext objectContext,
			FcInsuranceCarrierDto modifyItemDto) {

			ListFindControlBehavior findControlBehavior = FindControlBehavior;
			FindControlColumnsConfigDto columnsConfig = GetDefaultColumnsConfigDto();

			var validationResults = _findControlValidationService.ValidateItemDto(objectContext,
					JObject.FromObject(modifyItemDto), findControlBehavior);

			if (!validationResults.IsValid) {
				return CommandResult.Failure<JObject>(validationResults);
			}

			var factory = new InsuranceCarrierFactory(objectContext);
			var entityObject = factory.CreateObject();
			MapToEntityItem(entityObject, modifyItemDto);
			MapToEntityItem(entityObject.GetProperty<Corporation>("Corporation"), modifyItemDto.Corporation);
			entityObject.SetPropertyIfDifferent("OrderDefaults",
				GetOrderDefaults(objectContext, modifyItemDto.PreferredLaboratoriesUid));

			objectContext.SaveChanges();

			// Uses the primary key of the just-saved carrier as the owner of the exclusion rows
			// and as the map-from item of the map items below.
			CreateListRelInsuranceCarrierProviderExclusion(objectContext, entityObject.GetPrimaryKeyValue<Guid>(),
				modifyItemDto.RelInsuranceCarrierProviderExclusion);

			CreateMapItems(objectContext, SystemGuid.MapSource_ClaimsMapping, entityObject.GetPrimaryKeyValue<Guid>(),
				entityObject.Corporation.Name, modifyItemDto.ProcedureCodeMapping);
			CreateMapItems(objectContext, SystemGuid.MapSource_InsurancePayerIDMapping, entityObject.GetPrimaryKeyValue<Guid>(),
				entityObject.Corporation.Name, modifyItemDto.ServiceSiteMapping);

			var updatedItem = new ViewInsuranceCarrierFactory(objectContext).FindObject(entityObject.GetPrimaryKeyValue<Guid>());

			return ConvertToSearchResultJObject(updatedItem, columnsConfig);
		}

        /// <summary>
        /// Each assignment goes through SetPropertyIfDifferent, so properties whose values already
        /// match are not set. ICD10Date alone is wrapped in a NeoDate before being compared and
        /// set.
        /// </summary>
        private void MapToEntityItem(InsuranceCarrier entityItemIns, FcInsuranceCarrierDto modifyItemDto) {
			entityItemIns.SetPropertyIfDifferent("ExternalID", modifyItemDto.ExternalID);
			entityItemIns.SetPropertyIfDifferent("AcceptAssignment", modifyItemDto.AcceptAssignment);
			entityItemIns.SetPropertyIfDifferent("AcceptAssignmentLabOnly", modifyItemDto.AcceptAssignmentLabOnly);
			entityItemIns.SetPropertyIfDifferent("AccountTypeUid", modifyItemDto.AccountTypeUid);
			entityItemIns.SetPropertyIfDifferent("AlternateInsurancePlanUid", modifyItemDto.AlternateInsurancePlanUid);
			entityItemIns.SetPropertyIfDifferent("AmountAllowedFeeScheduleUid", modifyItemDto.AmountAllowedFeeScheduleUid);
			entityItemIns.SetPropertyIfDifferent("AutoWriteoffCreditTypeUid", modifyItemDto.AutoWriteoffCreditTypeUid);
			entityItemIns.SetPropertyIfDifferent("ClaimStatusPayerUid", modifyItemDto.ClaimStatusPayerUid);
			entityItemIns.SetPropertyIfDifferent("CodeValidationCarrierMapUid", modifyItemDto.CodeValidationCarrierMapUid);
			entityItemIns.SetPropertyIfDifferent("DemographicsClearingHouseUid", modifyItemDto.DemographicsClearingHouseUid);
			entityItemIns.SetPropertyIfDifferent("ElectronicClaimFormatUid", modifyItemDto.ElectronicClaimFormatUid);
			entityItemIns.SetPropertyIfDifferent("ElectronicPayerUid", modifyItemDto.ElectronicPayerUid);
			entityItemIns.SetPropertyIfDifferent("Eligibility_ListClaimFormatUid", modifyItemDto.Eligibility_ListClaimFormatUid);
			entityItemIns.SetPropertyIfDifferent("EligibilityClearingHouseUid", modifyItemDto.EligibilityClearingHouseUid);
			entityItemIns.SetPropertyIfDifferent("EligibilityPayerUid", modifyItemDto.EligibilityPayerUid);
			entityItemIns.SetPropertyIfDifferent("EligibleCCM_CPO", modifyItemDto.EligibleCCM_CPO);
			entityItemIns.SetPropertyIfDifferent("EM2021Date", modifyItemDto.EM2021Date);
			entityItemIns.SetPropertyIfDifferent("EnglishFormattingTemplateUid", modifyItemDto.EnglishFormattingTemplateUid);
			entityItemIns.SetPropertyIfDifferent("EnrollmentClearingHouseUid", modifyItemDto.EnrollmentClearingHouseUid);
			entityItemIns.SetPropertyIfDifferent("ERAPayerID", modifyItemDto.ERAPayerID);
			entityItemIns.SetPropertyIfDifferent("FeeScheduleUid", modifyItemDto.FeeScheduleUid);
			entityItemIns.SetPropertyIfDifferent("GroupIDFormat", modifyItemDto.GroupIDFormat);
			entityItemIns.SetPropertyIfDifferent("ICD10Date", new NeoDate(modifyItemDto.ICD10Date));
			entityItemIns.SetPropertyIfDifferent("Inactive", modifyItemDto.Inactive);
			entityItemIns.SetPropertyIfDifferent("IsEPrescribingIncentive", modifyItemDto.IsEPrescribingIncentive);
			entityItemIns.SetPropertyIfDifferent("MapToPayerTypeCode", modifyItemDto.MapToPayerTypeCode);
			entityItemIns.SetPropertyIfDifferent("MemberIDFormat", modifyItemDto.MemberIDFormat);
			entityItemIns.SetPropertyIfDifferent("NoNetwork", modifyItemDto.NoNetwork);
			entityItemIns.SetPropertyIfDifferent("Notes", modifyItemDto.Notes);
			entityItemIns.SetPropertyIfDifferent("PaperClaimDefaultOptionUid", modifyItemDto.PaperClaimDefaultOptionUid);
			entityItemIns.SetPropertyIfDifferent("PaperClaimFormatUid", modifyItemDto.PaperClaimFormatUid);
			entityItemIns.SetPropertyIfDifferent("PQRIGroupUid", modifyItemDto.PQRIGroupUid);
			entityItemIns.SetPropertyIfDifferent("PrmRuleGroupUid", modifyItemDto.PrmRuleGroupUid);
			entityItemIns.SetPropertyIfDifferent("ReferralRequired", modifyItemDto.ReferralRequired);
			entityItemIns.SetPropertyIfDifferent("ReimbursementRuleUid", modifyItemDto.ReimbursementRuleUid);
			entityItemIns.SetPropertyIfDifferent("RequiresABNChecking", modifyItemDto.RequiresABNChecking);
			entityItemIns.SetPropertyIfDifferent("ScrubProfileUid", modifyItemDto.ScrubProfileUid);
			entityItemIns.SetPropertyIfDifferent("SpanishFormattingTemplateUid", modifyItemDto.SpanishFormattingTemplateUid);
			entityItemIns.SetPropertyIfDifferent("UseProviderFeeSchedule", modifyItemDto.UseProviderFeeSchedule);
		}

		/// <summary>
		/// Address and the four phones are built by helper utilities that receive the corporation
		/// and the property name, rather than being copied raw. The DTO's Notes lands in CorpNotes.
		/// </summary>
		private void MapToEntityItem(Corporation entityObjectCorp, FcCorporationDto itemDto) {
			entityObjectCorp.SetPropertyIfDifferent("ExternalID", itemDto.ExternalID);
			entityObjectCorp.SetPropertyIfDifferent("Name", itemDto.Name);
			entityObjectCorp.SetPropertyIfDifferent("Address", AddressUtil.MapToAddress(entityObjectCorp, itemDto.Address, "Address"));
			entityObjectCorp.SetPropertyIfDifferent("PrimaryContact", itemDto.PrimaryContact);
			entityObjectCorp.SetPropertyIfDifferent("SecondaryContact", itemDto.SecondaryContact);
			entityObjectCorp.SetPropertyIfDifferent("Email1", itemDto.Email1);
			entityObjectCorp.SetPropertyIfDifferent("Email2", itemDto.Email2);
			entityObjectCorp.SetPropertyIfDifferent("CorpNotes", itemDto.Notes);
			entityObjectCorp.SetPropertyIfDifferent("Inactive", itemDto.Inactive);
			entityObjectCorp.SetPropertyIfDifferent("Phone1", PhoneUtils.MapToPhone(entityObjectCorp, itemDto.Phone1, "Phone1"));
			entityObjectCorp.SetPropertyIfDifferent("Phone2", PhoneUtils.MapToPhone(entityObjectCorp, itemDto.Phone2, "Phone2"));
			entityObjectCorp.SetPropertyIfDifferent("Phone3", PhoneUtils.MapToPhone(entityObjectCorp, itemDto.Phone3, "Phone3"));
			entityObjectCorp.SetPropertyIfDifferent("Phone4", PhoneUtils.MapToPhone(entityObjectCorp, itemDto.Phone4, "Phone4"));
		}
		/// <summary>
		/// A null sequence yields an empty list, so GetItem always returns non-null mapping lists
		/// even when GetMapItems found no active map source.
		/// </summary>
		private IList<FcMapItemDto> MapMapItemToFcMapItemDto(IEnumerable<MapItem> entityObjectMapItem) {
			var fcMapItemDtos = new List<FcMapItemDto>();
			foreach (var mapItem in entityObjectMapItem ?? Enumerable.Empty<MapItem>()) {
				var fcMapItemDto = new FcMapItemDto {
					MapItemUid = mapItem.MapItemUid,
					FindTableToItemUid = mapItem.FindTableToItemUid,
					MapItemToName = mapItem.MapItemToName,
					SubstitutionText = mapItem.SubstitutionText,
					DisplayOrder = mapItem.DisplayOrder
				};
				fcMapItemDtos.Add(fcMapItemDto);
			}

			return fcMapItemDtos;

		}

		/// <summary>
		/// The zip uid is looked up only when the corporation has an address; otherwise the mapped
		/// DTO's ZipUid is left as the mapper produced it.
		/// </summary>
		private FcInsuranceCarrierDto MapEntityItemToDto(InsuranceCarrier entityObject,
			IEnumerable<MapItem> entityProcedureCodeMapping, IEnumerable<MapItem> entityServiceSiteMapping) {
			var itemDto = _insuranceCarrierMapper.Map(entityObject);
			itemDto.ProcedureCodeMapping = MapMapItemToFcMapItemDto(entityProcedureCodeMapping);
			itemDto.ServiceSiteMapping = MapMapItemToFcMapItemDto(entityServiceSiteMapping);

			if (entityObject.Corporation.Address != null) {
				itemDto.Corporation.Address.ZipUid = _fcListZipService.GetZipUidByName(entityObject.Corporation.Address.Zip);
			}

			return itemDto;
		}

		/// <summary>
		/// A null or empty list creates nothing and returns null. Empty provider uids become null
		/// entries in the list because CreateRelInsuranceCarrierProviderExclusion returns null for
		/// them.
		/// </summary>
		private IList<RelInsuranceCarrierProviderExclusion> CreateListRelInsuranceCarrierProviderExclusion(ObjectContext objectContext, Guid itemPk,
	IList<Guid> providerUids) {
			if (providerUids == null || providerUids.Count == 0)
				return null;

			var entityObjects = new EntityObjectList<RelInsuranceCarrierProviderExclusion>();

			foreach (var providerUid in providerUids) {
				entityObjects.Add(CreateRelInsuranceCarrierProviderExclusion(objectContext, itemPk, providerUid));
			}

			return entityObjects;
		}

		/// <summary>
		/// Reconciles stored exclusions against the requested provider uids. Example: stored {A, B}
		/// with input {B, C} keeps B's existing row, creates a row for C and deletes A. A null or
		/// empty input deletes every stored exclusion for the carrier.
		/// </summary>
		private IList<RelInsuranceCarrierProviderExclusion> UpdateListRelInsuranceCarrierProviderExclusion(ObjectContext objectContext, Guid itemPk,
			IList<Guid> providerUids) {
			var existingRelInsuranceCarrierProviderExclusions = GetRelInsuranceCarrierProviderExclusion(objectContext, itemPk);
			if (providerUids == null || providerUids.Count == 0) {
				if (existingRelInsuranceCarrierProviderExclusions != null && existingRelInsuranceCarrierProviderExclusions.Count() != 0) {
					foreach (var existingRelInsuranceCarrierProviderExclusion in existingRelInsuranceCarrierProviderExclusions) {
						existingRelInsuranceCarrierProviderExclusion.Delete();
					}
				}
				return null;
			}

			var entityObjects = new EntityObjectList<RelInsuranceCarrierProviderExclusion>();

			foreach (var providerUid in providerUids) {
				// Matching is only against rows that were already stored. A uid repeated in the
				// input therefore reuses the same stored row twice, or creates two new rows if it
				// was not stored before.
				var updateRelItem = existingRelInsuranceCarrierProviderExclusions.FirstOrDefault(p => p.ProviderUid == providerUid);
				if (updateRelItem == null) {
					updateRelItem = CreateRelInsuranceCarrierProviderExclusion(objectContext, itemPk, providerUid);
				}
				// Null appears here only when a new row was refused for Guid.Empty, so such
				// entries are dropped from the result.
				if (updateRelItem != null) {
					entityObjects.Add(updateRelItem);
				}
			}

			// Any stored row whose provider is not in the kept list is deleted, which covers
			// providers removed in the DTO.
			foreach (var item in existingRelInsuranceCarrierProviderExclusions) {
				if (entityObjects.FirstOrDefault(p => p.ProviderUid == item.ProviderUid) == null) {
					item.Delete();
				}
			}
			return entityObjects;
		}

		/// <summary>
		/// Guid.Empty is refused with null. The carrier key is written into CorporationUid, which
		/// is also the column that GetRelInsuranceCarrierProviderExclusion filters on.
		/// </summary>
		private RelInsuranceCarrierProviderExclusion CreateRelInsuranceCarrierProviderExclusion(ObjectContext objectContext, Guid itemPk,
			Guid providerUid) {
			if (providerUid == Guid.Empty)
				return null;

			var entityObject = new RelInsuranceCarrierProviderExclusionFactory(objectContext).CreateObject();
			entityObject.CorporationUid = itemPk;
			entityObject.ProviderUid = providerUid;
			return entityObject;
		}

		private IEntityObjectList<RelInsuranceCarrierProviderExclusion> GetRelInsuranceCarrierProviderExclusion(ObjectContext objectContext, Guid itemPk) {
			var factory = new RelInsuranceCarrierProviderExclusionFactory(objectContext);
			return factory.Find("CorporationUid = {0}", itemPk);
		}

		/// <summary>
		/// Returns null when the map source is missing or inactive. Otherwise it returns only
		/// active items whose from-item is this carrier.
		/// </summary>
		private IEntityObjectList<MapItem> GetMapItems(ObjectContext objectContext, Guid itemPk, Guid mapSourceUid) {
			var mapSource = new MapSourceFactory(objectContext).FindFirst("MapSourceUid = {0} and Inactive = 0", new object[] { mapSourceUid });
			if (mapSource == null) {
				return null;
			}

			var factory = new MapItemFactory(objectContext);
			return factory.Find("MapSourceUid = {0} and FindTableFromItemUid = {1} and Inactive = 0", new object[] { mapSource.MapSourceUid, itemPk });
		}

		/// <summary>
		/// Null or empty input, or a map source that is missing or inactive, creates nothing and
		/// returns null. Entries are not filtered here, unlike in UpdateMapItems, which skips
		/// entries with an empty FindTableToItemUid.
		/// </summary>
		private IEntityObjectList<MapItem> CreateMapItems(ObjectContext objectContext, Guid mapSourceUid, Guid itemPk, string mapItemFromName, IEnumerable<FcMapItemDto> fcMapItemDtos) {
			if (fcMapItemDtos == null || fcMapItemDtos.Count() == 0) {
				return null;
			}

			var mapSource = new MapSourceFactory(objectContext).FindFirst("MapSourceUid = {0} and Inactive = 0", new object[] { mapSourceUid });
			if (mapSource == null) {
				return null;
			}

			var entityObjects = new EntityObjectList<MapItem>();
			foreach (var fcMapItemDto in fcMapItemDtos) {
				var mapItem = CreateMapItem(objectContext, mapSourceUid, itemPk, mapItemFromName, fcMapItemDto, mapSource);
				entityObjects.Add(mapItem);
			}

			return entityObjects;
		}

		/// <summary>
		/// Copies both the MapSource reference and its uid, and stamps the carrier key and the
		/// corporation name as the from side of the mapping.
		/// </summary>
		private MapItem CreateMapItem (ObjectContext objectContext, Guid mapSourceUid, Guid itemPk, string mapItemFromName, FcMapItemDto fcMapItemDto, MapSource mapSource) {
			if (mapSource == null) {
				return null;
			}

			var mapItem = new MapItemFactory(objectContext).CreateObject();
			mapItem.MapSource = mapSource;
			mapItem.MapSourceUid = mapSource.MapSourceUid;
			mapItem.SubstitutionText = fcMapItemDto.SubstitutionText;
			mapItem.FindTableToItemUid = fcMapItemDto.FindTableToItemUid;
			mapItem.FindTableFromItemUid = itemPk;
			mapItem.MapItemFromName = mapItemFromName;
			mapItem.MapItemToName = fcMapItemDto.MapItemToName;
			mapItem.DisplayOrder = fcMapItemDto.DisplayOrder;

			return mapItem;
		}

		/// <summary>
		/// Reconciles the stored active items of one map source for this carrier with the DTO list.
		/// An inactive or missing source leaves everything untouched and returns null. A null or
		/// empty list deletes all stored items.
		/// </summary>
		private IEntityObjectList<MapItem> UpdateMapItems(ObjectContext objectContext, Guid mapSourceUid, Guid itemPk, string mapItemFromName, IEnumerable<FcMapItemDto> fcMapItemDtos) {
			var sourceFactory = new MapSourceFactory(objectContext);
			var mapSource = sourceFactory.FindFirst("MapSourceUid = {0} and Inactive = 0", new object[] { mapSourceUid });
			if (mapSource == null) {
				return null;
			}

			var factory = new MapItemFactory(objectContext);
			var entityObjects = new EntityObjectList<MapItem>();
			var existingEntityObjects = GetMapItems(objectContext, itemPk, mapSourceUid);
			if (fcMapItemDtos == null || fcMapItemDtos.Count() == 0) {
				if (existingEntityObjects != null && existingEntityObjects.Count() != 0) {
					foreach (var existingEntityObject in existingEntityObjects) {
						existingEntityObject.Delete();
					}
				}

				return null;
			}

			foreach (var fcMapItemDto in fcMapItemDtos) {
				// Entries without a target item are ignored. Because they are not added to
				// entityObjects, a stored item sent back with an empty target is deleted by the
				// loop below.
				if (fcMapItemDto.FindTableToItemUid == Guid.Empty) {
					continue;
				}

				MapItem mapItem;
				// A DTO without MapItemUid is new. Otherwise the stored item is looked up by its
				// uid and source, and every field is overwritten, as CreateMapItem does for new
				// ones.
				if (fcMapItemDto.MapItemUid == Guid.Empty) {
					mapItem = CreateMapItem (objectContext, mapSourceUid, itemPk, mapItemFromName, fcMapItemDto, mapSource);
				}
				else {
					mapItem = factory.FindObject(fcMapItemDto.MapItemUid, mapSource.MapSourceUid);
					mapItem.MapSource = mapSource;
					mapItem.MapSourceUid = mapSource.MapSourceUid;
					mapItem.SubstitutionText = fcMapItemDto.SubstitutionText;
					mapItem.FindTableToItemUid = fcMapItemDto.FindTableToItemUid;
					mapItem.FindTableFromItemUid = itemPk;
					mapItem.MapItemFromName = mapItemFromName;
					mapItem.MapItemToName = fcMapItemDto.MapItemToName;
					mapItem.DisplayOrder = fcMapItemDto.DisplayOrder;
				}
				entityObjects.Add(mapItem);
			}
			// Example: stored items {1, 2} and DTOs with MapItemUid 2 and Guid.Empty keep item 2,
			// add a new item and delete item 1, since new items cannot match any stored uid.
			foreach (var item in existingEntityObjects) {
				if (entityObjects.FirstOrDefault(p => p.MapItemUid == item.MapItemUid) == null) {
					item.Delete();
				}
			}
			return entityObjects;
		}

		/// <summary>
		/// Builds the markup stored in the carrier's OrderDefaults for the preferred-laboratories
		/// find control. An empty or null uid list yields an empty string.
		/// </summary>
		private string GetOrderDefaults(
			ObjectContext context,
			IList<Guid> preferredLaboratoriesUid) {
			var sbOrderDefaults = new StringBuilder();


			var controlType = "FindTextControl";
			var controlName = "findTextControlPreferredLaboratories";

			var values = SaveDataToString(context, preferredLaboratoriesUid);
			// Once any uid was given, SaveDataToString always appends a Label attribute ending in
			// a space, so the markup is written even when none of the uids matched a laboratory.
			if (!string.IsNullOrEmpty(values.Trim())) {
				sbOrderDefaults.AppendFormat("<Control Name=\"{0}\" ControlType=\"{1}\" {2}", controlName, controlType,
					values);
				// The attribute text ends with a space, so the self-closing "/>" is appended,
				// giving something like <Control Name="findTextControlPreferredLaboratories"
				// ControlType="FindTextControl" Guid="…" … Label="Preferred Laboratories" />.
				if (values.Substring(values.Length - 1, 1) != ">") {
					sbOrderDefaults.Append("/>");
				}
			}

			return sbOrderDefaults.ToString();
		}

		/// <summary>
		/// Builds parallel semicolon-separated lists, one entry per matched laboratory, and formats
		/// them as XML attributes for GetOrderDefaults.
		/// </summary>
		private string SaveDataToString(ObjectContext context, IList<Guid> preferredLaboratoriesUid) {
			if (preferredLaboratoriesUid == null || preferredLaboratoriesUid.Count == 0) {
				return string.Empty;
			}

			var listLabFac = new ListLaboratoryFactory(context);
			var strValues = "";
			var label = "Preferred Laboratories";
			// These start as null and rely on C# string concatenation treating null as empty, so
			// the first match produces no leading separator.
			var values = (string)null;
			var tags = (string)null;
			var foregnKeyIndex = (string)null;
			var sortValues = string.Empty;
			var externalId = string.Empty;
			var foreignKeyUid = string.Empty;
			var findTableUId = "91716d23-9fed-4e35-8169-2ff1b4360c96";

			foreach (var uid in preferredLaboratoriesUid) {
				var record = listLabFac.FindFirst("LaboratoryUid = {0}", uid);
				// Uids that match no laboratory are skipped, as in the insurance plan's list.
				if (record == null) {
					continue;
				}
				// The separator check uses values, which is non-empty after the first match. Every
				// list therefore gains a separator in the same step and stays aligned by position.
				if (!string.IsNullOrEmpty(values)) {
					values += ";";
					tags += ";";
					foregnKeyIndex += ";";
					sortValues += ";";
					externalId += ";";
					foreignKeyUid += ";";
				}

				values += record != null ? record.LaboratoryUid.ToString() : null;
				// Laboratory names are escaped because they are placed inside double-quoted XML
				// attributes.
				tags += cyviRix.Framework.Xml.XmlLib.Escape(record.Name);
				foregnKeyIndex += cyviRix.Framework.Xml.XmlLib.Escape("");
				// Every matched laboratory contributes the entry "0", so three matches give
				// "0;0;0".
				sortValues += "0";
				externalId += record.ExternalID;
			}

			// Placeholders follow the argument order, not the attribute order: Guid receives the
			// laboratory uids, Value the escaped names, Tag the foreignKeyIndex entries and
			// ForeignKeyIndex the "0" entries. ForeignKeyUid receives only separators, for example
			// ";;" for three matches. If no uid matched, every list attribute is empty.
			strValues = string.Format(
				"Guid=\"{0}\" Value=\"{1}\" Tag=\"{2}\" ForeignKeyIndex=\"{3}\" ForeignKeyUid=\"{6}\" FindTableUid=\"{4}\" ExternalID=\"{5}\" ",
				values, tags, foregnKeyIndex, sortValues, findTableUId, externalId, foreignKeyUid);

			if (label != null) {
				strValues += string.Format("Label=\"{0}\" ", cyviRix.Framework.Xml.XmlLib.Escape(label));
			}

			return strValues;
		}
	}
}
