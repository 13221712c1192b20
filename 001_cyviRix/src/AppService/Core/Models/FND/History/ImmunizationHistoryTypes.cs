/*
 * Kinds of immunization history record; Administered is the default, value zero.
 */
namespace AppService.Core.Models.FND.History
{
    public enum ImmunizationHistoryTypes
    {
        Administered,
        Historical,
        Manual,
        None
    }
}
