/*
 * Empty class with internal access by default; it does not derive from PollBaseResponse.
 */
namespace FrameworkBO.Server.InteliChart.Models.WebApi.PatientInteractions.PatientUpdates
{
    class PollIntakeEventsResponseDto
    {
    }
}
