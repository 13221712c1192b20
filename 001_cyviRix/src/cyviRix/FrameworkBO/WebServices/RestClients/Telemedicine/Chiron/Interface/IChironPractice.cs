/*
 * Practice calls: a paged, optionally filtered list; create and update from an outgoing DTO; and
 * delete by practice id, with each result wrapped in a response object.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.Interface
{
    public interface IChironPractice
    {
        ChironResponse<ChironPracticesDto_In> GetPractices(string practice_id = null, int page = 1);

        ChironResponse<ChironPracticeDto_In> CreatePractice(ChironPracticeDto_Out dto);
        ChironResponse<ChironPracticeDto_In> UpdatePractice(ChironPracticeDto_Out dto);

        ChironResponse<ChironPracticeDto_In> DeletePractice(string practice_Id);
    }
}
