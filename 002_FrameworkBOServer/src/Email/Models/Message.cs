/*
 * Declares Message, an email model class that has no members.
 */
namespace FrameworkBO.Server.Email.Models
{
    public class Message
    {
        
    }
}
