/*
 * Holds one regex character class listing the characters treated as illegal in report names.
 */
namespace cyviRix.FrameworkBO.Reports
{
    public static class ReportsNameUtility
    {
        public const string illegalCharsRegex = @"[|/:*?<>#&,.$*@;+=&/\\]";
    }
}
