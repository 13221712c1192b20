/*
 * Lists the kinds of GA basis. UNK_Basis is -1, so a default GABasis value of 0 is LMP_Basis
 * rather than UNK_Basis.
 */
namespace cyviRix.FrameworkBO.Services.Pregnancy
{
    public enum GABasis
    {
        UNK_Basis = -1,
        LMP_Basis = 0,
        INITIALEXAM_Basis = 1,
        INITIALUS_Basis = 2,
        US1_Basis = 3,
        US2_Basis = 4,
        US3_Basis = 5
    }
}
