namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    /// <summary>
    /// The run's totals, shared by the job runners: Reset at the start of a run, then each identified document's
    /// own counters are added by Update.
    /// </summary>
    public static class AidlDocumentStats
    {
        public static AidlDocumentStatsDto Stats { get; private set; } = new AidlDocumentStatsDto();

        public static void Reset()
        {
            Stats = new AidlDocumentStatsDto();
        }

        /// <summary>
        /// A null context (identification threw) adds nothing; a document that was not linked counts as a linking
        /// failure, one that was linked as a created approval message.
        /// </summary>
        public static void Update(AidlDocumentContext documentContext)
        {
            if (documentContext == null)
            {
                return;
            }

            var stats = Stats;
            var doc = documentContext.DocumentStats ?? new AidlDocumentStatsDto();
            stats.DocumentsProcessed++;
            if (documentContext.LinkingFailed) stats.LinkingFailures++;
            else stats.MessagesCreated++;
            if (documentContext.ConfidenceLevelTooLow) stats.ConfidenceLevelTooLow++;
            stats.AttachmentGroupCreationFailed += doc.AttachmentGroupCreationFailed;
            stats.NoCategory += doc.NoCategory;
            stats.NoPatient += doc.NoPatient;
            stats.NoRecipientFromAI += doc.NoRecipientFromAI;
            stats.NoRecipientAtAll += doc.NoRecipientAtAll;
            stats.NoSummary += doc.NoSummary;
            stats.ProcessingTime += doc.ProcessingTime;
            stats.PageCount += doc.PageCount;
            stats.TokenStats.TotalTokens += doc.TokenStats?.TotalTokens ?? 0;
            stats.TokenStats.PromptTokens += doc.TokenStats?.PromptTokens ?? 0;
            stats.TokenStats.CompletionTokens += doc.TokenStats?.CompletionTokens ?? 0;
        }
    }
}
