/*
 * Raises a job error notification from a description and error text, directed by the given
 * InteliChartJobNotification.
 */
namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public interface IPremiumPatientPortalJobErrorNotification
    {
        void ErrorNotification(string description, string errorText, InteliChartJobNotification jobNotification);
    }
}
