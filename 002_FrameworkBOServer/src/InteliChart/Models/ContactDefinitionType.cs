/*
 * EmergencyContact is 0, so an unassigned field reads as EmergencyContact.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public enum ContactDefinitionType
    {
        EmergencyContact = 0,
        PrimaryContact = 1
    }
}
