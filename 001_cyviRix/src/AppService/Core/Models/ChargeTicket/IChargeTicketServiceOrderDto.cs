/*
 * Contract for a service order on a charge ticket: Pk and procedure Guid, codes and descriptions,
 * a Dx value, modifiers, lab and history group links, negation reason, optional vaccine type, and
 * IsEM, performed and strikeout flags; here ProcedurePanelId is a string.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.ChargeTicket
{
    public interface IChargeTicketServiceOrderDto
    {
        string AddToHistoryGroupId { get; set; }
        string Code { get; set; }
        string Description { get; set; }
        cyviRix.Prm.BusinessObject.DxDto Dx { get; set; }
        bool IsEM { get; set; }
        bool IsPerformed { get; set; }
        bool IsStrikeoutLabOrder { get; set; }
        string LaboratoryId { get; set; }
        List<ChargeTicketModifierDto> Modifiers { get; set; }
        string NegationReasonId { get; set; }
        Guid Pk { get; set; }
        string ProcedureCategoryId { get; set; }
        Guid ProcedureId { get; set; }
        string ProcedurePanelId { get; set; }
        string ShortDescription { get; set; }
        Guid? TypeOfVaccineId { get; set; }
    }
}
