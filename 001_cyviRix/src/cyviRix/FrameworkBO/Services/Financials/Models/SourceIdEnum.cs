/*
 * Three implicit values: HCC is 0, CSC is 1 and SC is 2.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public enum SourceIdEnum
    {
        HCC, CSC
        , SC
    }
}
