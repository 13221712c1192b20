/*
 * Describes one ordered procedure or service line on a visit: code and descriptions, quantity and
 * display order, four modifier ids with matching name slots, linked lab, negation reason,
 * diagnosis associations, DPN entries, user-defined templates, and status flags. The same type is
 * the element type of the EMProcedures list in FndCheckoutBillingPanelDto and is held by
 * DstAddVisitProcedureDxDto.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.FndVisitProcedure;

namespace AppService.Core.Models.FND.DST
{
    public class OrderServiceDetailDto
    {
        /// <summary>
        /// Nullable, so an unset ABN stays distinct from false.
        /// </summary>
        public bool? ABN { get; set; }
        public Guid AddToHistoryGroupUid { get; set; }
        public string AucCdsmStatus { get; set; }
        public bool CanSendOrder { get; set; }
        public string Code { get; set; }
        public object Demographics { get; set; }
        public string Description { get; set; }
        public int DisplayOrder { get; set; }
        public Guid DpnGroupUid { get; set; }
        public List<DPNDto> DpnList { get; set; }
        public object Include { get; set; }
        public bool IsDPNPresent { get; set; }
        public bool IsEM { get; set; }
        public bool IsImmunizationProcedureComplete { get; set; }
        public bool IsPerformed { get; set; }
        public bool IsStrikeoutLabOrder { get; set; }
        public object Lab { get; set; }
        public Guid LaboratoryUid { get; set; }
        /// <summary>
        /// The four ModifierName slots are numbered like ProcedureModifier1Uid through
        /// ProcedureModifier4Uid; they are typed object, so no value shape is fixed here.
        /// </summary>
        public object ModifierName1 { get; set; }
        public object ModifierName2 { get; set; }
        public object ModifierName3 { get; set; }
        public object ModifierName4 { get; set; }
        public object Modifiers { get; set; }
        public object Negation { get; set; }
        public Guid NegationReasonUid { get; set; }
        public string Notes { get; set; }
        public Guid Pk { get; set; }
        public string ProcedureCategoryId { get; set; }
        /// <summary>
        /// These Guid ids are not nullable, so an absent modifier, panel, template or lab reads as
        /// Guid.Empty.
        /// </summary>
        public Guid ProcedureModifier1Uid { get; set; }
        public Guid ProcedureModifier2Uid { get; set; }
        public Guid ProcedureModifier3Uid { get; set; }
        public Guid ProcedureModifier4Uid { get; set; }
        public Guid ProcedurePanelUid { get; set; }
        public Guid ProcedureUid { get; set; }
        public int Qty { get; set; }
        public string ShortDescription { get; set; }
        /// <summary>
        /// Unlike the other ids, TypeOfVaccineId is nullable, so no vaccine type is null rather
        /// than Guid.Empty.
        /// </summary>
        public Guid? TypeOfVaccineId { get; set; }
        public List<UserDefinedTemplateDto> UserDefinedTemplateList { get; set; }
        public Guid UserDefinedTemplateUid { get; set; }
        public List<VisitProcedureDXAssociationDto> VisitProcedureDXAssociation { get; set; }
    }
}
