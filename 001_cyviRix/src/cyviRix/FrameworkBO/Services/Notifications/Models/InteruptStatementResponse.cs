/*
 * Response carrying an Interupt flag and a Message text to go with it.
 */
namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    public class InteruptStatementResponse
    {
        public bool Interupt { get; set; }

        public string Message { get; set; }
    }

}
