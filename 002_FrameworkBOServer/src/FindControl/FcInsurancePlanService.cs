/*
 * Serves insurance plan items for a find control: it reads a plan into a DTO with its Chc plan and
 * zip uid attached, and it writes create and update requests back to the entities. Create and
 * update follow the same path. Each validates the DTO, gets or creates the InsurancePlan entity,
 * builds the OrderDefaults markup from preferred laboratory uids when they are sent, copies the
 * fields, saves, and then upserts the linked ChcInsurancePlan row. The reply is the ViewPayerPlan
 * row for the same key, not the entity, turned into a search-result JObject with the default
 * columns config. GetOrderDefaults wraps the attribute text from SaveDataToString in one Control
 * element.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Util;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;

namespace FrameworkBO.Server.FindControl
{
    public class FcInsurancePlanService : FindControlTypedBase<FcInsurancePlanDto>
    {
        /// <summary>
        /// Used only on reads, to turn the address zip name back into a zip uid.
        /// </summary>
        private readonly FcListZipService _fcListZipService;
        /// <summary>
        /// Maps a stored plan to the DTO; the Chc part and the zip uid are filled in afterwards by
        /// MapEntityItemToDto.
        /// </summary>
        private readonly IAutoTypeMapper<InsurancePlan, FcInsurancePlanDto> _insurancePlanDtoMapper;
        private readonly IAutoTypeMapper<ChcInsurancePlan, FcChcInsurancePlanDto> _chcInsurancePlanMapper;
        /// <summary>
        /// Maps in the opposite direction, onto an existing Chc entity, so the upsert in
        /// MapChcInsurancePlan can reuse a found row.
        /// </summary>
        private readonly IAutoTypeMapper<FcChcInsurancePlanDto, ChcInsurancePlan> _chcInsurancePlanDtoMapper;

        public FcInsurancePlanService(FindControlBaseServiceDependencies dependencies, FcListZipService fcListZipService, IAutoTypeMapper<InsurancePlan, FcInsurancePlanDto> insurancePlanDtoMapper, IAutoTypeMapper<ChcInsurancePlan, FcChcInsurancePlanDto> chcInsurancePlanMapper, IAutoTypeMapper<FcChcInsurancePlanDto, ChcInsurancePlan> chcInsurancePlanDtoMapper) : base(dependencies)
        {
            _fcListZipService = fcListZipService;
            _insurancePlanDtoMapper = insurancePlanDtoMapper;
            _chcInsurancePlanMapper = chcInsurancePlanMapper;
            _chcInsurancePlanDtoMapper = chcInsurancePlanDtoMapper;
        }

        /// <summary>
        /// The mapped DTO is returned as a JObject, which converts to the CommandResult return
        /// type.
        /// </summary>
        public override CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk)
        {
            var factory = new InsurancePlanFactory(objectContext);
            var insurancePlan = factory.FindObject(itemPk);
            return JObject.FromObject(MapEntityItemToDto(insurancePlan));
        }

        private FcInsurancePlanDto MapEntityItemToDto(InsurancePlan entityItem)
        {
            var result = _insurancePlanDtoMapper.Map(entityItem);
            // The Chc plan is reached through the entity's ChcInsurancePlanInsurancePlan
            // navigation and mapped by its own mapper into InsurancePlanChc.
            result.InsurancePlanChc = _chcInsurancePlanMapper.Map(entityItem.ChcInsurancePlanInsurancePlan);
            if (result.Address != null)
            {
                // The zip uid is not stored on the plan, so it is looked up by the entity's zip
                // text, and only when the mapped DTO carries an address.
                result.Address.ZipUid = _fcListZipService.GetZipUidByName(entityItem.Address.Zip);
            }

            return result;
        }

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, FcInsurancePlanDto modifyItemDto)
        {
            var findControlBehavior = FindControlBehavior;
            var defaultColumnsConfigDto = GetDefaultColumnsConfigDto();
            // Validation runs on the JObject form of the DTO with the item key, so a failure
            // returns before any entity is loaded or changed.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(modifyItemDto), findControlBehavior, itemPk);
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var factory = new InsurancePlanFactory(objectContext);
            var entityObject = factory.FindObject(itemPk);

            // OrderDefaults is rebuilt only when a laboratory list is sent; otherwise whatever
            // OrderDefaults the DTO holds is copied as it is.
            if (modifyItemDto.PreferredLaboratoriesUid != null)
            {
                modifyItemDto.OrderDefaults = GetOrderDefaults(objectContext, modifyItemDto);
            }
            MapInsurancePlan(modifyItemDto, entityObject);
            // The plan is saved before its Chc row is looked up or created by InsurancePlanUid in
            // the next step.
            objectContext.SaveChanges();
            MapChcInsurancePlan(objectContext, entityObject.InsurancePlanUid, modifyItemDto.InsurancePlanChc);

            var viewPayerPlanFactory = new ViewPayerPlanFactory(objectContext);
            // The reply row comes from the payer plan view, looked up by the saved plan's primary
            // key, rather than from the entity just written.
            var viewPayerPlan = viewPayerPlanFactory.FindObject(entityObject.GetPrimaryKeyValue<Guid>());

            return ConvertToSearchResultJObject(viewPayerPlan, defaultColumnsConfigDto);

        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, FcInsurancePlanDto createItemDto)
        {
            var findControlBehavior = FindControlBehavior;
            var defaultColumnsConfigDto = GetDefaultColumnsConfigDto();
            // An empty Guid stands as the item key because no stored item exists yet.
            var validationResults = _findControlValidationService.ValidateItemDto(objectContext, JObject.FromObject(createItemDto), findControlBehavior, new Guid());
            if (!validationResults.IsValid)
            {
                return CommandResult.Failure<JObject>(validationResults);
            }

            var factory = new InsurancePlanFactory(objectContext);
            // The new plan's InsurancePlanUid is read only after SaveChanges, when it is passed to
            // MapChcInsurancePlan.
            var entityObject = factory.CreateObject();
            if (createItemDto.PreferredLaboratoriesUid != null)
            {
                createItemDto.OrderDefaults = GetOrderDefaults(objectContext, createItemDto);
            }
            MapInsurancePlan(createItemDto, entityObject);
            objectContext.SaveChanges();
            MapChcInsurancePlan(objectContext, entityObject.InsurancePlanUid, createItemDto.InsurancePlanChc);

            var viewPayerPlanFactory = new ViewPayerPlanFactory(objectContext);
            var viewPayerPlan = viewPayerPlanFactory.FindObject(entityObject.GetPrimaryKeyValue<Guid>());

            return ConvertToSearchResultJObject(viewPayerPlan, defaultColumnsConfigDto);

        }

        /// <summary>
        /// Each DTO field is assigned by property name through SetPropertyIfDifferent, so a
        /// property is set only when its value differs. The address and the four phones are built
        /// by helper classes from the DTO part, the entity and the target property name.
        /// </summary>
        private void MapInsurancePlan(FcInsurancePlanDto insurancePlanDto, InsurancePlan entityObject)
        {
            entityObject.SetPropertyIfDifferent("InsuranceCarrierUid", insurancePlanDto.InsuranceCarrierUid);
            entityObject.SetPropertyIfDifferent("InsuranceCarrierUid", insurancePlanDto.InsuranceCarrierUid);
            entityObject.SetPropertyIfDifferent("Inactive", insurancePlanDto.Inactive);
            entityObject.SetPropertyIfDifferent("Name", insurancePlanDto.Name);
            entityObject.SetPropertyIfDifferent("ExternalID", insurancePlanDto.ExternalID);
            entityObject.SetPropertyIfDifferent("UseCarrierAddress", insurancePlanDto.UseCarrierAddress);
            entityObject.SetPropertyIfDifferent("Address", AddressUtil.MapToAddress(entityObject, insurancePlanDto.Address, "Address"));
            entityObject.SetPropertyIfDifferent("Phone", PhoneUtils.MapToPhone(entityObject, insurancePlanDto.Phone1, "Phone"));
            entityObject.SetPropertyIfDifferent("Phone2", PhoneUtils.MapToPhone(entityObject, insurancePlanDto.Phone2, "Phone2"));
            entityObject.SetPropertyIfDifferent("Phone3", PhoneUtils.MapToPhone(entityObject, insurancePlanDto.Phone3, "Phone3"));
            entityObject.SetPropertyIfDifferent("Phone4", PhoneUtils.MapToPhone(entityObject, insurancePlanDto.Phone4, "Phone4"));
            entityObject.SetPropertyIfDifferent("Notes", insurancePlanDto.Notes);
            entityObject.SetPropertyIfDifferent("UseInsuranceCarrierAccountType", insurancePlanDto.UseInsuranceCarrierAccountType);
            entityObject.SetPropertyIfDifferent("AccountTypeUid", insurancePlanDto.AccountTypeUid);
            entityObject.SetPropertyIfDifferent("UseCarrierFeeSchedule", insurancePlanDto.UseCarrierFeeSchedule);
            entityObject.SetPropertyIfDifferent("UseProviderFeeSchedule", insurancePlanDto.UseProviderFeeSchedule);
            entityObject.SetPropertyIfDifferent("FeeScheduleUid", insurancePlanDto.FeeScheduleUid);
            entityObject.SetPropertyIfDifferent("UseCarrierAmountAllowedFeeSchedule", insurancePlanDto.UseCarrierAmountAllowedFeeSchedule);
            entityObject.SetPropertyIfDifferent("AmountAllowedFeeScheduleUid", insurancePlanDto.AmountAllowedFeeScheduleUid);
            entityObject.SetPropertyIfDifferent("UseCarrierPaperClaimFormat", insurancePlanDto.UseCarrierPaperClaimFormat);
            entityObject.SetPropertyIfDifferent("PaperClaimFormatUid", insurancePlanDto.PaperClaimFormatUid);
            entityObject.SetPropertyIfDifferent("UseCarrierElectronicClaimFormat", insurancePlanDto.UseCarrierElectronicClaimFormat);
            entityObject.SetPropertyIfDifferent("ElectronicClaimFormatUid", insurancePlanDto.ElectronicClaimFormatUid);
            entityObject.SetPropertyIfDifferent("UseCarrierPaperClaimDefaultOption", insurancePlanDto.UseCarrierPaperClaimDefaultOption);
            entityObject.SetPropertyIfDifferent("PaperClaimDefaultOptionUid", insurancePlanDto.PaperClaimDefaultOptionUid);
            entityObject.SetPropertyIfDifferent("UseCarrierMemberIDFormat", insurancePlanDto.UseCarrierMemberIDFormat);
            entityObject.SetPropertyIfDifferent("MemberIDFormat", insurancePlanDto.MemberIDFormat);
            entityObject.SetPropertyIfDifferent("UseCarrierGroupIDFormat", insurancePlanDto.UseCarrierGroupIDFormat);
            entityObject.SetPropertyIfDifferent("GroupIDFormat", insurancePlanDto.GroupIDFormat);
            entityObject.SetPropertyIfDifferent("ReimbursementRuleUid", insurancePlanDto.ReimbursementRuleUid);
            entityObject.SetPropertyIfDifferent("UseCarrierAutoWriteoffCreditType", insurancePlanDto.UseCarrierAutoWriteoffCreditType);
            entityObject.SetPropertyIfDifferent("AutoWriteoffCreditTypeUid", insurancePlanDto.AutoWriteoffCreditTypeUid);
            entityObject.SetPropertyIfDifferent("UserCarrierReferralRequired", insurancePlanDto.UserCarrierReferralRequired);
            entityObject.SetPropertyIfDifferent("ReferralRequired", insurancePlanDto.ReferralRequired);
            entityObject.SetPropertyIfDifferent("UseCarrierNoNetwork", insurancePlanDto.UseCarrierNoNetwork);
            entityObject.SetPropertyIfDifferent("NoNetwork", insurancePlanDto.NoNetwork);
            entityObject.SetPropertyIfDifferent("PayerTypologySourceUid", insurancePlanDto.PayerTypologySourceUid);
            entityObject.SetPropertyIfDifferent("OrderDefaults", insurancePlanDto.OrderDefaults);
        }

        /// <summary>
        /// A null Chc DTO returns at once and leaves any stored Chc row as it is. Otherwise the
        /// first row for the plan uid is updated, or a new one is created for that uid, and it is
        /// saved here separately from the plan.
        /// </summary>
        private void MapChcInsurancePlan(ObjectContext context, Guid insurancePlanUid, FcChcInsurancePlanDto chcInsurancePlan)
        {
            if (chcInsurancePlan == null)
            {
                return;
            }

            var factory = new ChcInsurancePlanFactory(context);
            // The doubled braces in the interpolated string give a literal {0} placeholder, which
            // the factory fills with insurancePlanUid.
            var entity = factory.FindFirst($"InsurancePlanUid = {{0}}", insurancePlanUid);
            if (entity == null)
            {
                entity = factory.CreateObject(insurancePlanUid);
            }

            _chcInsurancePlanDtoMapper.Map(chcInsurancePlan, entity);
            context.SaveChanges();
        }

        /// <summary>
        /// Example: data such as Guid="a" Value="Lab" ... Label="Preferred Laboratories" becomes
        /// &lt;Control Name="findTextControlPreferredLaboratories" ControlType="FindTextControl"
        /// Guid="a" ... /&gt;. Data that is blank after trimming yields an empty string, and that
        /// empty string becomes the plan's OrderDefaults.
        /// </summary>
        private string GetOrderDefaults(ObjectContext context, FcInsurancePlanDto insurancePlanDto)
        {
            StringBuilder orderDefaults = new StringBuilder();
            string findControlType = "FindTextControl";
            string controlName = "findTextControlPreferredLaboratories";
            string controlData = SaveDataToString(context, insurancePlanDto);

            if (!string.IsNullOrEmpty(controlData.Trim()))
            {
                orderDefaults.AppendFormat("<Control Name=\"{0}\" ControlType=\"{1}\" {2}", controlName, findControlType, controlData);
                // The last character is read from the untrimmed data; "/>" closes the element
                // unless that character is already ">".
                if (controlData.Substring(controlData.Length - 1, 1) != ">")
                {
                    orderDefaults.Append("/>");
                }
            }

            return orderDefaults.ToString();
        }


        /// <summary>
        /// Builds the attribute text for the preferred laboratories control. Each list attribute
        /// holds one entry per laboratory found, in the order of the DTO's uids, joined by ';'.
        /// </summary>
        private string SaveDataToString(ObjectContext context, FcInsurancePlanDto insurancePlanDto)
        {
            var listLaboratoryFactory = new ListLaboratoryFactory(context);
            string strControlData = "";
            string strLabel = "Preferred Laboratories";
            string strIDList = null;
            string strLabelList = null;
            string strTagsList = null;
            string strForeignKeyIndexList = string.Empty;
            string strExternalIDList = string.Empty;
            string strForeignKeyUidList = string.Empty;
            string LaboratoryListTableUid = "91716d23-9fed-4e35-8169-2ff1b4360c96";

            // The loop reads PreferredLaboratoriesUid directly; both callers reach this method
            // only when that list is not null.
            foreach (Guid uid in insurancePlanDto.PreferredLaboratoriesUid)
            {
                // Uids that match no laboratory are skipped, since Name and ExternalID are read
                // from the result below.
                var laboratory = listLaboratoryFactory.FindFirst("LaboratoryUid = {0}", uid);
                if (laboratory == null)
                {
                    continue;
                }
                // strIDList stays null until the first laboratory is added, so every entry except
                // the first gets a ';' before it.
                if (!string.IsNullOrEmpty(strIDList))
                {
                    strIDList += ";";
                    strLabelList += ";";
                    strTagsList += ";";
                    strForeignKeyIndexList += ";";
                    strExternalIDList += ";";
                    strForeignKeyUidList += ";";
                }
                // Example with labs A (ExternalID E1) and B (E2): Guid="A;B",
                // ForeignKeyIndex="0;0", ExternalID="E1;E2".
                strIDList += laboratory?.LaboratoryUid;
                // Names are XML-escaped because they end up inside attribute values of the Control
                // element.
                strLabelList += XmlLib.Escape(laboratory.Name);
                strTagsList += XmlLib.Escape("");
                strForeignKeyIndexList += "0";
                strExternalIDList += laboratory.ExternalID;
            };
            // When no uid matches a laboratory, the lists are empty, but every attribute is still
            // written with an empty value.
            strControlData = $"Guid=\"{strIDList}\" Value=\"{strLabelList}\" " +
                $"Tag=\"{strTagsList}\" ForeignKeyIndex=\"{strForeignKeyIndexList}\" ForeignKeyUid=\"{strForeignKeyUidList}\" FindTableUid=\"{LaboratoryListTableUid}\" " +
                $"ExternalID=\"{strExternalIDList}\" ";

            if (strLabel != null)
            {
                strControlData += $"Label=\"{XmlLib.Escape(strLabel)}\" ";
            }

            return strControlData;
        }
    }
}
