namespace cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch
{
    /// <summary>
    /// A statement document as it is handed out for printing (IStatementBatchProcessRepository.GetStatementDocumentForPrinting).
    /// </summary>
    public class StatementBatchContent
    {
    }
}
