using System;

namespace AppService.Core.Models.ChargeTicket
{
    public interface IChargeTicketServiceOrderDto
    {
        string AddToHistoryGroupId { get; set; }
        string Code { get; set; }
        string Description { get; set; }
        object Dx { get; set; }
        bool IsEM { get; set; }
        bool IsPerformed { get; set; }
        bool IsStrikeoutLabOrder { get; set; }
        string LaboratoryId { get; set; }
        object Modifiers { get; set; }
        string NegationReasonId { get; set; }
        Guid Pk { get; set; }
        string ProcedureCategoryId { get; set; }
        Guid ProcedureId { get; set; }
        string ProcedurePanelId { get; set; }
        string ShortDescription { get; set; }
        string TypeOfVaccineId { get; set; }
    }
}
