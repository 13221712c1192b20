/*
 * Gathers fixed sub-type strings for usage metrics: two for a success or failure outcome and five
 * for token, time, page and document counts.
 */
namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Sub-type names written with a usage metric type (UpdateGenericUsageMetric / IUsageMetricService.UpdateUsageMetric).
    /// </summary>
    public static class UsageMetricConstants
    {
        /// <summary>
        /// As const values they are built into calling assemblies, which keep the old text until
        /// they are rebuilt.
        /// </summary>
        public const string RWT_Success_SubType = "Success";
        public const string RWT_Failure_SubType = "Failure";
        public const string IndexAI_Input_Tokens_SubType = "Input Tokens";
        public const string IndexAI_Output_Tokens_SubType = "Output Tokens";
        public const string IndexAI_Processing_Time_SubType = "Processing Time";
        public const string IndexAI_Number_Of_Pages_SubType = "Number of Pages";
        public const string IndexAI_Number_Of_Documents_SubType = "Number of Documents";
    }
}
