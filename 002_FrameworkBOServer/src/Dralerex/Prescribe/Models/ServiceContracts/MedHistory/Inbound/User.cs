/*
 * A person's first and last name, used here for a prescriber agent.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory.Inbound
{
    public class User
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
