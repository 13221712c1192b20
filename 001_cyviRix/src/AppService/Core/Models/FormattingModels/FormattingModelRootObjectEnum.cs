/*
 * Two root kinds: AccountResponsibleParty = 0 and Patient = 1.
 */
namespace AppService.Core.Models.FormattingModels
{
    public enum FormattingModelRootObjectEnum
    {
        AccountResponsibleParty,
        Patient
    }
}
