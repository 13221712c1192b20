/*
 * Gender values whose EnumMember attributes make them serialize as the single letters U, F and M
 * instead of their names.
 */
using System.Runtime.Serialization;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    public enum Gender
    {
        [EnumMember(Value = "U")]
        Unspecified = 0,

        [EnumMember(Value = "F")]
        Female = 1,

        [EnumMember(Value = "M")]
        Male = 2
    }
}
