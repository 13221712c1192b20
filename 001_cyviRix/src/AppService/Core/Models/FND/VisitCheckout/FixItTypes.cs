/*
 * Categories of problem a CompleteNoteValidationDto can report; CanCloseAddins is the default,
 * value zero.
 */
namespace AppService.Core.Models.FND.VisitCheckout
{
    public enum FixItTypes
    {
        CanCloseAddins,
        DpnRequiredComplete,
        ImmunizationRequiredFields,
        Orders,
        Prescriptions,
        Procedure,
        ProcedureBillingTime,
        SpCdsm,
        VoiceTranscription
    }
}
