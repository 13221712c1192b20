/*
 * Specialties are numbered 1 to 3, so a default zero matches none of them.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    /// <summary>
    /// Supported specialities
    /// </summary>
    public enum Specialty
    {
        Feet = 1,
        Hands = 2,
        Knees = 3
    }
}
