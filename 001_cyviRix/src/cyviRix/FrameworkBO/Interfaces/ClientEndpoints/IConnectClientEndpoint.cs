using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Connect.Models;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Defines interface for client proxy to invoke granular commands to the chart connect
    /// server-side service.
    /// </summary>
    [WcfDependencyInjection]
    public interface IConnectClientEndpoint
    {
        /// <summary>
        /// Activate the Connect service.
        /// </summary>
        /// <returns>True if completed successfully, otherwise false.</returns>
        bool Activate();

        /// <summary>
        /// Deactivate the Connect service.
        /// </summary>
        /// <returns>True if completed successfully, otherwise false.</returns>
        bool Deactivate();

        /// <summary>
        /// Sends a scheduled appointment to chart connect.
        /// </summary>
        /// <param name="appointment">The appointment to send.</param>
        string SendAppointment(AppointmentForConnect appointment);

        /// <summary>
        /// Purge an appointment by id.
        /// </summary>
        /// <param name="appointmentId">The appointment id.</param>
        /// <returns>Chart connect's response.</returns>
        string PurgeAppointment(string appointmentId);

        /// <summary>
        /// Sends all appointment types to chart connect.
        /// </summary>
        bool SendAppointmentTypes();

        /// <summary>
        /// Sends all locations to chart connect.
        /// </summary>
        bool SendLocations();

        /// <summary>
        /// Sends all providers to chart connect.
        /// </summary>
        bool SendProviders();

        /// <summary>
        /// Gets the appointment status for the specified appointment.
        /// </summary>
        /// <param name="appointmentId">The appointment id.</param>
        /// <returns>The appointment status object.</returns>
        string GetAppointmentStatus(string appointmentId);

        /// <summary>
        /// Returns the ConnectProviderConfiguration.
        /// </summary>
        /// <returns>ConnectProviderConfiguration.</returns>
        ConnectProviderConfiguration GetConnectProviderConfiguration();
    }
}
