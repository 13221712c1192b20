/*
 * Group kinds a menu entry can depend on, numbered 0 to 12 in declared order, so adding or
 * reordering members shifts any number used as a filter key.
 */
namespace AppService.Core.Models.AppointmentQueue
{
    public enum ActionMenuGroupTypes
    {
        EncounterDependent,
        ExistingCallParticipant,
        HasAnyUnfinalizedPatientCharges,
        HasHealthFinancePanelOpen,
        NoteDependent,
        ShowAppointmentDependent,
        ShowChargeCaptureDependent,
        ShowChargeDependentItems,
        ShowChargeTicketDependent,
        ShowControlPanelDependent,
        ShowEncounterWithChargesDependent,
        ShowPatientCheckoutDependent,
        ShowWaitingListDependent
    }
}
