/*
 * Carries the outcome of saving a practice person on demand: success, error text, error details
 * and a retry-later flag.
 */
namespace cyviRix.FrameworkBO.InteliChart.Models
{
    public class IcSaveIndividualPracticePersonOnDemandResult
    {
        public bool IsSuccess { get; set; }


        public string ErrorMessage { get; set; }


        public bool TryAgainLater { get; set; }


        public string ErrorDetails { get; set; }
    }
}
