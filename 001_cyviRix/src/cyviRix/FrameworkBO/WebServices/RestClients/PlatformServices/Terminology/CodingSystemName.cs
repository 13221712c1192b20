/*
 * Coding systems numbered from 1: ICD10, ICD9, then SNOMED.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    public enum CodingSystemName
    {
        ICD10 = 1,
        ICD9 = 2,
        SNOMED = 3
    }
}
