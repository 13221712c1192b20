/*
 * Holds a send result as three strings: state, description and message ID.
 */
namespace FrameworkBO.Util.DirectMail.Nitor
{
    public class DirectMailResponse
    {
        public string state { get; set; }
        public string description { get; set; }
        public string messageID { get; set; }
    }
}
