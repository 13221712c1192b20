/*
 * A flags enum in which every member is a distinct power of two, so values combine with bitwise
 * OR. For example, Provider | View gives 4 + 512 = 516, and None is 0.
 */
using System;

namespace AppService.Core.Models.Security
{
    [Flags]
    public enum TokenType
    {
        None = 0,
        User = 1,
        Administrator = 2,
        Provider = 4,
        PrmUser = 8,
        FacilityPortalUser = 16,
        DralanoNowUser = 32,
        PatientPortal = 64,
        JobService = 128,
        PublicPoolToken = 256,
        View = 512,
        Add = 1024,
        Edit = 2048
    }
}
