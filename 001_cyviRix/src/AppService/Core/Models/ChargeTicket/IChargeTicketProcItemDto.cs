/*
 * Contract that lets ChargeTicketDetailDto hold procedure items of any implementing type: codes
 * and descriptions, display order, an IsEM flag, lab and history group links, modifiers, notes,
 * quantity, procedure and panel Guids, and vaccine type.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.History;

namespace AppService.Core.Models.ChargeTicket
{
    public interface IChargeTicketProcItemDto
    {
        string AddToHistoryGroupId { get; set; }
        string Code { get; set; }
        string Description { get; set; }
        int DisplayOrder { get; set; }
        string HistoryGroupName { get; set; }
        bool IsEM { get; set; }
        object Lab { get; set; }
        string LaboratoryId { get; set; }
        int MedId { get; set; }
        List<ChargeTicketModifierDto> Modifiers { get; set; }
        string Notes { get; set; }
        Guid ProcedureId { get; set; }
        Guid ProcedurePanelId { get; set; }
        ProcedureTypeofVaccineDto ProcedureTypeofVaccine { get; set; }
        object Qty { get; set; }
        string ShortDescription { get; set; }
    }
}
