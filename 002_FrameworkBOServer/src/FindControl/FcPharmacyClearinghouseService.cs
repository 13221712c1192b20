/*
 * Backs the find control for pharmacy clearinghouses. Search adds a fixed negated key filter
 * before handing off to the base search, and GetItem maps an entity with the injected mapper.
 * Create and update validate, set DTO fields on the entity by property name and sync the provider
 * links. Update with an active DTO also deactivates every other active clearinghouse, flags a full
 * pharmacy list download for one system clearinghouse and sets the scheduled eRx monitor job to
 * run at once. The fax clearinghouse keeps its interface details and active flags whatever the DTO
 * says.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcPharmacyClearinghouseService : FindControlTypedBase<FcPharmacyClearinghouseDto>
    {
        /// <summary>
        /// Used only by GetItem; the write paths map by hand through MapToEntityItem.
        /// </summary>
        private readonly IAutoTypeMapper<ListPharmacyClearinghouse, FcPharmacyClearinghouseDto> _lpcMapper;
        public FcPharmacyClearinghouseService(
           FindControlBaseServiceDependencies dependencies,
           IAutoTypeMapper<ListPharmacyClearinghouse, FcPharmacyClearinghouseDto> lpcMapper
        ) : base(dependencies)
        {
            _lpcMapper = lpcMapper;
        }

        #region FC Methods
        /// <summary>
        /// The BusinessObject check comes first, so a find table without one fails with its name
        /// before searchDto is changed.
        /// </summary>
        public override CommandResult<FindControlResultDto> Search(ObjectContext objectContext, Guid userId,
            FindControlSearchDto searchDto)
        {
            var fct = FindControlBehavior;
            if (fct.BusinessObject == null)
            {
                return CommandResult.Failure<FindControlResultDto>($"Cannot find BusinessObject for find table {fct.Name}");
            }

            // Negate makes this a not-equal match, so the row with that system clearinghouse key
            // never appears in results.
            var filter = new FindControlSearchParameterItemDto
            {
                ColumnName = "PharmacyClearinghouseUid",
                Value = SystemGuid.PharmacyClearinghouseMedAvantUid.ToString(),
                Negate = true
            };
            // A missing parameter block is created with And so the filter narrows the search; a
            // block the caller sent keeps its own Type, and the filter joins its list under it.
            searchDto.AdditionalSearchParameters ??= new FindControlAdditionalSearchParametersDto
            {
                Type = FindControlAdditionalSearchParametersType.And,
                AdditionalSearchParameters = new List<FindControlSearchParameterItemDto>()
            };

            // A block sent with a null list gets a new list holding only the filter.
            if (searchDto.AdditionalSearchParameters.AdditionalSearchParameters != null)
            {
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Add(filter);
            }
            else
            {
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters =
                    new List<FindControlSearchParameterItemDto>() { filter };
            }

            return base.Search(objectContext, userId, searchDto);
        }

        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var factory = new ListPharmacyClearinghouseFactory(objectContext);
            var entityItem = factory.FindObject(itemPk);
            return JObject.FromObject(_lpcMapper.Map(entityItem));
        }

        /// <summary>
        /// Unlike GetItem, a missing entity is returned as a failure naming the key and find table.
        /// </summary>
        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcPharmacyClearinghouseDto modifyItemDto)
        {
            var fc = FindControlBehavior;
            var cfg = GetDefaultColumnsConfigDto();
            var validationResult =
                _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), fc, itemPk);
            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult);
            }

            var factory = new ListPharmacyClearinghouseFactory(objectContext);
            var entityItem = factory.FindObject(itemPk);
            if (entityItem == null)
            {
                return CommandResult.Failure<JObject>($"Cannot find item {itemPk} for find table {fc.Name}");
            }

            MapToEntityItem(entityItem, modifyItemDto);
            UpdatePharmacyClearinghouseProviders(objectContext, itemPk, modifyItemDto.Providers);

            // Has an effect only when itemPk is the system clearinghouse that method compares
            // against.
            SetSurescriptsFullPharmacyDownload(objectContext, itemPk);

            //small trick to disable all clearing houses in 1 hit.
            if (!modifyItemDto.Inactive)
            {
                // Matches every other clearinghouse still active; the item itself is excluded by
                // key. The test reads the DTO, not the entity, so it also runs for the fax
                // clearinghouse, whose Inactive MapToEntityItem does not set.
                IEntityObjectList<ListPharmacyClearinghouse> otherPCs =
                    factory.Find("Inactive = {0} AND PharmacyClearinghouseUid != {1}", false, itemPk);

                foreach (var eo in otherPCs)
                {
                    eo.Inactive = true;
                }
            }

            // Each update reactivates the eRx monitor schedule and sets it to run immediately; a
            // missing schedule row is skipped.
            var erxMonitorJob = new JobScheduleFactory(objectContext).FindObject(SystemGuid.JobScheduledERxMonitor);
            if (erxMonitorJob != null)
            {
                erxMonitorJob.Inactive = false;
                erxMonitorJob.RunImmediately = true;
            }

            return ConvertToSearchResultJObject(entityItem, cfg);
        }

        /// <summary>
        /// A new clearinghouse starts inactive unless the DTO says otherwise; its providers are set once it has a key.
        /// </summary>
        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcPharmacyClearinghouseDto modifyItemDto)
        {
            var cfg = GetDefaultColumnsConfigDto();
            var validationResult =
                _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), FindControlBehavior);
            if (!validationResult.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResult);
            }

            var entityItem = new ListPharmacyClearinghouseFactory(objectContext).CreateObject();
            MapToEntityItem(entityItem, modifyItemDto);
            // Creation neither deactivates other clearinghouses nor touches the monitor job, as
            // UpdateItem does.
            objectContext.SaveChanges();
            UpdatePharmacyClearinghouseProviders(objectContext, entityItem.PharmacyClearinghouseUid, modifyItemDto.Providers);

            return ConvertToSearchResultJObject(entityItem, cfg);
        }
        #endregion

        #region Entity Mapping
        /// <summary>
        /// Writes through SetProperty by name. Every item gets ExternalID, ClinicName, SenderID and
        /// Notes; interface details, InactivateFaxOnly and Inactive are written only when the key
        /// differs from the fax clearinghouse key, so that row keeps its stored values for them.
        /// </summary>
        private void MapToEntityItem(ListPharmacyClearinghouse lpc, FcPharmacyClearinghouseDto ph)
        {
            lpc.SetProperty(nameof(ListPharmacyClearinghouse.ExternalID), ph.ExternalID);
            lpc.SetProperty(nameof(ListPharmacyClearinghouse.ClinicName), ph.ClinicName);
            lpc.SetProperty(nameof(ListPharmacyClearinghouse.SenderID), ph.SenderID);
            lpc.SetProperty(nameof(ListPharmacyClearinghouse.Notes), ph.Notes);
            // UserDefined is raised to IsPartlyDefined only while it is 0; any other value stays
            // as stored.
            if (lpc.UserDefined == 0)
            {
                lpc.SetProperty(nameof(ListPharmacyClearinghouse.UserDefined), (int)UserDefined.IsPartlyDefined);
            }
            if (lpc.PharmacyClearinghouseUid != SystemGuid.PharmacyClearinghouseFaxUid)
            {
                SetInterfaceDetails(lpc, ph);
                lpc.SetProperty(nameof(ListPharmacyClearinghouse.InactivateFaxOnly), ph.InactivateFaxOnly);
                lpc.SetProperty(nameof(ListPharmacyClearinghouse.Inactive), ph.Inactive);
            }
        }

        /// <summary>
        /// A null InterfaceDetails leaves every interface field as stored. Otherwise TestMode is
        /// always written, and the production and QA blocks are each written only when their
        /// settings object is present: a DTO with only TestModeSettings updates the QA fields and
        /// keeps the production ones.
        /// </summary>
        private void SetInterfaceDetails(ListPharmacyClearinghouse lpc, FcPharmacyClearinghouseDto ph)
        {
            if (ph.InterfaceDetails == null)
            {
                return;
            }

            var id = ph.InterfaceDetails;
            lpc.SetProperty(nameof(ListPharmacyClearinghouse.TestMode), id.TestMode);

            if (ph.InterfaceDetails.ProductionModeSettings != null)
            {
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.ProductionGatewayUrl), id.ProductionModeSettings.GatewayUrl);
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.ProductionHTTPUserName), id.ProductionModeSettings.GatewayLoginID);
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.ProductionHTTPPassword), id.ProductionModeSettings.GatewayPassword);
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.ProductionMailboxUrl), id.ProductionModeSettings.MailboxUrl);
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.ProductionMailboxName), id.ProductionModeSettings.MailboxName);
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.ProductionMailboxPassword), id.ProductionModeSettings.MailboxPassword);
            }

            if (ph.InterfaceDetails.TestModeSettings != null)
            {
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.QAGatewayUrl), id.TestModeSettings.GatewayUrl);
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.QAHTTPUserName), id.TestModeSettings.GatewayLoginID);
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.QAHTTPPassword), id.TestModeSettings.GatewayPassword);
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.QAMailboxUrl), id.TestModeSettings.MailboxUrl);
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.QAMailboxName), id.TestModeSettings.MailboxName);
                lpc.SetProperty(
                    nameof(ListPharmacyClearinghouse.QAMailboxPassword), id.TestModeSettings.MailboxPassword);
            }
        }

        /// <summary>
        /// Returns at once for any other key; for the matching one it looks the entity up again by
        /// that key, does nothing if none exists and otherwise sets GetFullPharmacyList.
        /// </summary>
        private void SetSurescriptsFullPharmacyDownload(ObjectContext objectContext, Guid id)
        {
            if (id != SystemGuid.PharmacyClearinghouseSureScriptsUid)
            {
                return;
            }

            var sureScriptClearingHouse =
                new ListPharmacyClearinghouseFactory(objectContext).FindObject(SystemGuid
                    .PharmacyClearinghouseSureScriptsUid);
            if (sureScriptClearingHouse == null)
            {
                return;
            }

            sureScriptClearingHouse.GetFullPharmacyList = true;
        }

        /// <summary>
        /// Makes the stored provider links for targetId match selectedIds. Unselected links are
        /// deleted first, then each selected id with no link gets a new one: stored {A,B} with
        /// selection {B,C} deletes A, keeps B and creates C. An empty array deletes all links; a
        /// null one makes ToList throw ArgumentNullException.
        /// </summary>
        private void UpdatePharmacyClearinghouseProviders(ObjectContext objectContext, Guid targetId, Guid[] selectedIds)
        {
            var selectedIdList = selectedIds.ToList();

            var relProviderPharmacyClearinghouseFactory =
                new RelProviderPharmacyClearinghouseFactory(objectContext);

            var relatedToTheSelectedPCH =
                relProviderPharmacyClearinghouseFactory.Find("PharmacyClearinghouseUid = {0}", targetId);
            foreach (var eo in relatedToTheSelectedPCH)
            {
                if (!selectedIdList.Contains(eo.GetProperty<Guid>("ProviderUid")))
                {
                    eo.Delete();
                }
            }

            foreach (var itemId in selectedIdList)
            {
                // FindFirst searches the links fetched above; any link deleted there was not
                // selected, so it is never matched here.
                var existing = relatedToTheSelectedPCH.FindFirst("ProviderUid = {0}", itemId);
                if (existing == null)
                {
                    var rel = relProviderPharmacyClearinghouseFactory.CreateObject();
                    rel.SetProperty("PharmacyClearinghouseUid", targetId);
                    rel.SetProperty("ProviderUid", itemId);
                }
            }
        }
        #endregion
    }
}
