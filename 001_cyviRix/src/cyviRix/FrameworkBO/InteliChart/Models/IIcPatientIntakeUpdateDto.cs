namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// An update a patient sent in from the portal during intake (insurance card, appointment status, intake
    /// event); logged as it came when it can't be applied.
    /// </summary>
    public interface IIcPatientIntakeUpdateDto
    {
    }
}
