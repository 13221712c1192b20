/*
 * Concrete procedure item of a charge ticket panel, implementing every IChargeTicketProcItemDto
 * member as an auto-property, so a member added to the interface must be added here too.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.History;

namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketOrderServiceDetailDto : IChargeTicketProcItemDto
    {
        public string AddToHistoryGroupId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public int DisplayOrder { get; set; }
        public string HistoryGroupName { get; set; }
        public bool IsEM { get; set; }
        /// <summary>
        /// Lab and Qty are typed object, so their runtime type is whatever the producer stores.
        /// </summary>
        public object Lab { get; set; }
        public string LaboratoryId { get; set; }
        public int MedId { get; set; }
        public List<ChargeTicketModifierDto> Modifiers { get; set; }
        public string Notes { get; set; }
        public Guid ProcedureId { get; set; }
        public Guid ProcedurePanelId { get; set; }
        public ProcedureTypeofVaccineDto ProcedureTypeofVaccine { get; set; }
        public object Qty { get; set; }
        public string ShortDescription { get; set; }
    }
}
