/*
 * Turns a bool into the display text "Yes" or "No".
 */
namespace FrameworkBO.Server.Util
{
    public static class FindControlTextUtil
    {
        public static string GetValueInYesNoFormat(bool columnValue)
        {
            return columnValue ? "Yes" : "No";
        }
    }
}
