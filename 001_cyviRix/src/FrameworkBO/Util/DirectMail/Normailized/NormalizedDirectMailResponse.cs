/*
 * Reports whether a Direct mail operation succeeded, with a message.
 */
namespace FrameworkBO.Util.DirectMail.Normailized
{
    public class NormalizedDirectMailResponse
    {

        public string ResponseMessage { get; set; }
        public bool Success { get; set; }
    }
}
