/*
 * Token fields read from the PointClickCare auth endpoint's JSON reply.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.PointClickCare.DTO
{
    public class PCCTokenDto
    {
        public string access_token;
        public string expires_in;
    }
}
