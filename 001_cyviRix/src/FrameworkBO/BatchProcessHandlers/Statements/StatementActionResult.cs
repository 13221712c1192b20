/*
 * Holds a result message and a success flag for a statement action.
 */
namespace FrameworkBO.BatchProcessHandlers.Statements
{
    public class StatementActionResult
    {
        public string ResultMessage { get; set; }
        public bool IsSuccess { get; set; }
    }
}
