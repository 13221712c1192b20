/*
 * Adds nothing to the credential properties; it is the same shape under another type name.
 */
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class EmedixPRECredentialsDto : EmedixPRECredentials
    {
    }
}
