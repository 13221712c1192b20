/*
 * Carries the outcome of an authentication attempt: whether it succeeded, error text and details,
 * and a flag saying whether a later retry may work.
 */
namespace cyviRix.FrameworkBO.InteliChart.Models
{
    public class IcAuthenticationResult
    {
        public bool IsAuthenticated { get; set; }


        public string ErrorMessage { get; set; }


        public bool TryAgainLater { get; set; }


        public string ErrorDetails { get; set; }
    }
}
