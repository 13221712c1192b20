namespace cyviRix.FrameworkBO.InteliChart.Models;

/// <summary>
/// Interface Model for Authentication User and Person
/// </summary>
public class IcPortalMessageSendAuthenticationResponse
{
    /// <summary>
    /// If user was successfully or not
    /// </summary>
    public bool IsUserAuthenticated { get; set; }

    /// <summary>
    /// If Person was successfully or not
    /// </summary>
    public bool IsPatientAuthenticated { get; set; }

    /// <summary>
    /// Description for why there is an error.
    /// </summary>
    public string ErrorMessage { get; set; }

    /// <summary>
    /// This is flag to determine if the service would try again after waiting a while.
    /// </summary>
    public bool TryAgainLater { get; set; }

    /// <summary>
    /// Detail of what was the error.
    /// </summary>
    public string ErrorDetails { get; set; }
}
