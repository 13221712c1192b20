/*
 * Lists person identity failures with explicit numbers 420 to 428, so each code keeps its value
 * even if members are reordered.
 */
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Identity
{
    public enum PersonIdentityServiceErrorCodes
    {
        NotFound = 420,
        MissingFirstName = 421,
        MissingLastName = 422,
        MissingFullName = 423,
        MissingEmail = 424,
        MissingDOB = 425,
        AlreadyRegistered = 426,
        EmailAlreadyUsed = 427,
        SaveConfirmationFailed = 428
    }
}
