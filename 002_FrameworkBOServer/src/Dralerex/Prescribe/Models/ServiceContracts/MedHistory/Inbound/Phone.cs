/*
 * One received phone number together with its phone type.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory.Inbound
{
    public class Phone
    {
        public string Number { get; set; }
        public PhoneType Type { get; set; }
    }
}
