/*
 * Patient calls: create, update and delete each take an outgoing patient DTO and return the
 * incoming one. GetPatients returns a page, optionally filtered by practice or user, starting at
 * page 1.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.Interface
{
    public interface IChironPatient
    {
        ChironResponse<ChironPatientDto_In> CreatePatient(ChironPatientDto_Out dto);

        ChironResponse<ChironPatientDto_In> UpdatePatient(ChironPatientDto_Out dto);

        ChironResponse<ChironPatientDto_In> DeletePatient(ChironPatientDto_Out dto);

        ChironResponse<ChironPatientsDto_In> GetPatients( string practice_id = null, string user_id = null, int page = 1);
    }
}
