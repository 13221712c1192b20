/*
 * Three implicit values: CLM is 0, CSI is 1 and STMT is 2.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public enum FileTypeEnum
    {
        CLM, CSI, STMT
    }
}
