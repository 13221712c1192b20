/*
 * Appointment calls: create and update take an outgoing DTO and delete takes an appointment id,
 * each returning a response wrapping the incoming appointment DTO. The list call filters by
 * practice and appointment id.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.Interface
{
    public interface IChironAppointment
    {
        ChironResponse<ChironAppointmentDto_In> CreateAppointment(ChironAppointmentDto_Out dto);

        ChironResponse<ChironAppointmentDto_In> DeleteAppointment(string appointment_Id);

        ChironResponse<ChironAppointmentDto_In> UpdateAppointment(ChironAppointmentDto_Out dto);

        ChironResponse<ChironAppointmentsDto_In> GetAppointments(string practice_Id, string appointment_Id);
    }
}
