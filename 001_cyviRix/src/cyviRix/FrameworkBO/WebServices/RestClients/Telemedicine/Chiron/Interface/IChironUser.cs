/*
 * User calls: create and update take an outgoing user DTO, delete takes a user id, and GetUsers
 * returns a page, starting at 1, optionally for one user.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.Interface
{
    public interface IChironUser
    {
        ChironResponse<ChironUserDto_In> CreateUser(ChironUserDto_Out dto);

        ChironResponse<ChironUsersDto_In> GetUsers(string user_id = null, int page = 1);

        ChironResponse<ChironUserDto_In> UpdateUser(ChironUserDto_Out dto);

        ChironResponse<ChironUserDto_In> DeleteUser(string user_Id);
    }
}
