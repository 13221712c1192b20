/*
 * Wraps one piece of message body text in a content field.
 */
namespace FrameworkBO.Util.DirectMail.Nitor
{
    public class ResponseBodyContent
    {
        public string content { get; set; }
    }
}
